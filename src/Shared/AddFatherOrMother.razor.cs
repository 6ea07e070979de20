/*
 * Shows an icon that opens a Blazorise modal asking for a full name, then passes the name to the
 * parent through OnOkClicked. IsFather picks both the icon image and the word appended to the
 * modal title. The modal instance is captured into ModalRef during rendering, and ShowModal,
 * HideModal and BtnOkClicked all work through that reference. The text box writes into FullName,
 * and each change re-renders the component so the confirm button's disabled value is recomputed.
 */
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ErthOnline.Shared
{
    public class AddFatherOrMother:ComponentBase
    {
        /// <summary>
        /// Set by the reference capture in BuildRenderTree once the Modal component exists, so it
        /// is null until the first render; every method that opens or closes the dialog depends on
        /// it.
        /// </summary>
        private Modal ModalRef;
        [Parameter] 
        public EventCallback<string> OnOkClicked { get; set; }
        [Parameter] 
        public bool IsFather { get; set; }
        /// <summary>
        /// Starts empty and is never cleared after confirmation, so a reopened dialog still shows
        /// the last name entered.
        /// </summary>
        public string FullName { get; set; }= "";


        private void ShowModal()
        {
            ModalRef.Show();
        }

        private void HideModal()
        {
            ModalRef.Hide();
        }

        /// <summary>
        /// The callback is awaited before the modal closes, so if the parent's handler throws, Hide
        /// is not reached and the dialog stays open with the name still in it.
        /// </summary>
        private async Task BtnOkClicked()
        {
            await OnOkClicked.InvokeAsync(FullName);

            ModalRef.Hide();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "src", IsFather ? "/images/manAdd.png" : "/images/womanAdd.png");
            builder.AddAttribute(2, "class", "img-icon");
            // Clicking this icon is the only place ShowModal is called; the callback targets this
            // component, so it re-renders afterwards.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowModal()));
            builder.CloseElement();
            builder.AddMarkupContent(4, "\n\n");
            builder.OpenComponent<Modal>(5);
            builder.AddAttribute(6, "style", "color:black;");
            // Everything inside the Modal is supplied as nested RenderFragments, each with its own
            // builder, and the sequence numbers keep counting up across them so every position has
            // a fixed, unique number for diffing.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(modalBuilder =>
            {
                modalBuilder.OpenComponent<ModalBackdrop>(8);
                modalBuilder.CloseComponent();
                modalBuilder.AddMarkupContent(9, "\n");
                modalBuilder.OpenComponent<ModalContent>(10);
                modalBuilder.AddAttribute(11, "IsCentered", true);
                modalBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<ModalHeader>(13);
                    contentBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(headerBuilder =>
                    {
                        headerBuilder.OpenComponent<ModalTitle>(15);
                        headerBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(titleBuilder =>
                        {
                            titleBuilder.AddMarkupContent(17, "افزودن ");
                            titleBuilder.AddContent(18, IsFather ? "پدر" : "مادر");
                        }));
                        headerBuilder.CloseComponent();
                        headerBuilder.AddMarkupContent(19, "\n");
                        headerBuilder.OpenComponent<CloseButton>(20);
                        headerBuilder.AddAttribute(21, "Clicked", EventCallback.Factory.Create(this, HideModal));
                        headerBuilder.CloseComponent();
                    }));
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(22, "\n");
                    contentBuilder.OpenComponent<ModalBody>(23);
                    // The body comes from a separate method whose sequence numbers 25 to 29 fall
                    // between 24 and 30, keeping the numbering ascending across the split.
                    contentBuilder.AddAttribute(24, "ChildContent", (RenderFragment)BuildModalBody);
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(30, "\n");
                    contentBuilder.OpenComponent<ModalFooter>(31);
                    contentBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(footerBuilder =>
                    {
                        footerBuilder.OpenComponent<Button>(33);
                        footerBuilder.AddAttribute(34, "Color", Color.Secondary);
                        footerBuilder.AddAttribute(35, "Clicked", EventCallback.Factory.Create(this, HideModal));
                        footerBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.AddMarkupContent(37, "انصراف");
                        }));
                        footerBuilder.CloseComponent();
                        footerBuilder.AddMarkupContent(38, "\n");
                        footerBuilder.OpenComponent<Button>(39);
                        footerBuilder.AddAttribute(40, "Color", Color.Primary);
                        footerBuilder.AddAttribute(41, "Clicked", EventCallback.Factory.Create(this, BtnOkClicked));
                        // True when FullName is null, empty or only whitespace: "  " trims to ""
                        // and disables the button, while " x " trims to "x" and enables it.
                        footerBuilder.AddAttribute(42, "disabled", string.IsNullOrEmpty(FullName?.Trim()));
                        footerBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.AddMarkupContent(44, "بله");
                        }));
                        footerBuilder.CloseComponent();
                    }));
                    contentBuilder.CloseComponent();
                }));
                modalBuilder.CloseComponent();
            }));
            // Must sit inside the Modal component frame, after its attributes and before
            // CloseComponent, so the captured value is that Modal instance.
            builder.AddComponentReferenceCapture(45, value => ModalRef = (Modal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Hand-written binding for TextEdit: Text supplies the current value, TextChanged writes
        /// edits back into FullName and re-renders this component, and TextExpression identifies
        /// the bound property to Blazorise.
        /// </summary>
        private void BuildModalBody(RenderTreeBuilder bodyBuilder)
        {
            bodyBuilder.OpenComponent<TextEdit>(25);
            bodyBuilder.AddAttribute(26, "Placeholder", "نام و نام خانوادگی");
            bodyBuilder.AddAttribute(27, "Text", FullName);
            bodyBuilder.AddAttribute(28, "TextChanged", EventCallback.Factory.Create<string>(this, value => FullName = value));
            bodyBuilder.AddAttribute(29, "TextExpression", (Expression<Func<string>>)(() => FullName));
            bodyBuilder.CloseComponent();
        }
    }
}
