/*
 * Code-behind for a Blazorise modal that, on OK, passes its single view model to the parent's
 * callback and then closes.
 */
using System.Threading.Tasks;
using Blazorise;
using ErthOnline.Models;
using Microsoft.AspNetCore.Components;

namespace ErthOnline.Shared
{
    public partial class NewProjectDialog
    {
        private Modal ModalRef;

        /// <summary>
        /// The same instance is passed on every OK and is never replaced here.
        /// </summary>
        private NewMovarethVM _person = new NewMovarethVM();

        [Parameter]
        public EventCallback<NewMovarethVM> OnOkClicked { get; set; }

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
            // The callback is awaited first, so the modal stays open until the parent's handler
            // finishes.
            await OnOkClicked.InvokeAsync(_person);
            ModalRef.Hide();
        }
    }
}
