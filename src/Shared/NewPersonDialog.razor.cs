/*
 * Code-behind for a Blazorise modal that gathers a new person's name, gender, AbiOmmi value and
 * alive flag, then builds a Person and passes it to the parent through OnOkClicked. Each change
 * handler stores its value and then recomputes BtnOkDisabled, so the OK button's state only
 * updates when input arrives through those handlers. The Tabagheh parameter decides whether
 * AbiOmmi is required.
 */
using Blazorise;
using ErthOnline.Models;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace ErthOnline.Shared
{
    public partial class NewPersonDialog
    {
        [Parameter]
        public EventCallback<Person> OnOkClicked { get; set; }
        public string FullName { get; set; }
        public Gender GenderValue { get; set; } = Gender.Unknown;
        public bool IsAlive { get; set; }
        [Parameter]
        public AbiOmmi AbiOmmiValue { get; set; } = AbiOmmi.Unknown;
        [Parameter]
        public bool DisabledAbiOmmi { get; set; }
        [Parameter]
        public Tabagheh Tabagheh { get; set; }
        private Modal ModalRef;
        /// <summary>
        /// Starts true, so OK stays disabled until a handler finds the input valid.
        /// </summary>
        public bool BtnOkDisabled { get; set; } = true;

        private void ShowModal()
        {
            ModalRef.Show();
        }

        private void HideModal()
        {
            ModalRef.Hide();
        }

        private async Task BtnOkClicked()
        {
            var newPerson = new Person
            {
                FullName = FullName ?? "",
                Gender=GenderValue,
                AbiOmmi=AbiOmmiValue,
                IsAlive=IsAlive
            };
            // The callback is awaited before hiding, so if it throws, the modal stays open.
            await OnOkClicked.InvokeAsync(newPerson);
            ModalRef.Hide();
        }

        private void OnGenderValueChanged(Gender gender)
        {
            GenderValue = gender;
            EnableDisableOkButton();
        }
        private void OnAbiOmmiValueChanged(AbiOmmi abiOmmi)
        {
            AbiOmmiValue = abiOmmi;
            EnableDisableOkButton();
        }
        private void OnFullNameChanged(string fullName)
        {
            FullName = fullName;
            EnableDisableOkButton();
        }
        private void EnableDisableOkButton()
        {
            // For this value AbiOmmi is not checked, so a set gender plus a non-empty name enables
            // OK even when AbiOmmi is Unknown.
            if (Tabagheh == Tabagheh.Tabagheh1Children)
            {
                BtnOkDisabled = 
                    GenderValue == Gender.Unknown || string.IsNullOrEmpty(FullName);
                return;
            }
            BtnOkDisabled = 
                GenderValue == Gender.Unknown || string.IsNullOrEmpty(FullName) || AbiOmmiValue == AbiOmmi.Unknown;
        }
    }
}
