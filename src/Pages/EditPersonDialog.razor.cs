/*
 * Renders an edit icon that opens a centered Blazorise modal for changing a full name, starting
 * from the FullName parameter. Opening copies FullName into savedFullName, and each keystroke
 * writes directly into FullName. Closing or cancelling copies the saved value back. Confirming
 * sends the edited FullName to the parent through OnOkClicked and then hides the modal without
 * restoring it. ModalRef, captured while rendering, is the handle every handler uses to show or
 * hide the dialog.
 */
using Blazorise;
using ErthOnline.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ErthOnline.Shared
{
    public class EditPersonDialog : ComponentBase
    {
        /// <summary>
        /// Receives the edited name, and the parent's handler is awaited before the modal closes.
        /// </summary>
        [Parameter] public EventCallback<string> OnOkClicked { get; set; }
        /// <summary>
        /// Both the text box and the OK button's disabled state read this value, and edits
        /// overwrite it directly, so savedFullName is the only way back to the previous value.
        /// </summary>
        [Parameter] public string FullName { get; set; }
        /// <summary>
        /// Assigned by the reference capture once the Modal has rendered, and the icon and buttons
        /// depend on it.
        /// </summary>
        Modal ModalRef;
        /// <summary>
        /// Holds the snapshot taken in ShowModal that HideModal copies back: open with "A", type
        /// "AB", press cancel, and FullName is "A" again.
        /// </summary>
        string savedFullName;

        /// <summary>
        /// The text box frames live in RenderNameField with sequence numbers 26 to 30, which is why
        /// the body gap closes at 31 and the footer starts at 32.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "src", "/images/editPerson.png");
            builder.AddAttribute(2, "class", "img-icon");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowModal));
            builder.CloseElement();
            builder.AddMarkupContent(4, "\n\n");

            builder.OpenComponent<Modal>(5);
            builder.AddAttribute(6, "style", "color:black;");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(modal =>
            {
                modal.OpenComponent<ModalBackdrop>(8);
                modal.CloseComponent();
                modal.AddMarkupContent(9, "\n    ");
                modal.OpenComponent<ModalContent>(10);
                modal.AddAttribute(11, "IsCentered", true);
                modal.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<ModalHeader>(13);
                    content.AddAttribute(14, "ChildContent", (RenderFragment)(header =>
                    {
                        header.OpenComponent<ModalTitle>(15);
                        header.AddAttribute(16, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(17, "تغییر نام")));
                        header.CloseComponent();
                        header.AddMarkupContent(18, "\n            ");
                        header.OpenComponent<CloseButton>(19);
                        header.AddAttribute(20, "Clicked", EventCallback.Factory.Create(this, HideModal));
                        header.CloseComponent();
                    }));
                    content.CloseComponent();
                    content.AddMarkupContent(21, "\n        ");

                    content.OpenComponent<ModalBody>(22);
                    content.AddAttribute(23, "ChildContent", (RenderFragment)(body =>
                    {
                        body.OpenComponent<Field>(24);
                        // The Field wraps the text box, whose content comes from RenderNameField.
                        body.AddAttribute(25, "ChildContent", (RenderFragment)RenderNameField);
                        body.CloseComponent();
                    }));
                    content.CloseComponent();
                    content.AddMarkupContent(31, "\n        ");

                    content.OpenComponent<ModalFooter>(32);
                    content.AddAttribute(33, "ChildContent", (RenderFragment)(footer =>
                    {
                        footer.OpenComponent<Button>(34);
                        footer.AddAttribute(35, "Color", Color.Secondary);
                        footer.AddAttribute(36, "Clicked", EventCallback.Factory.Create(this, HideModal));
                        footer.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(38, "انصراف")));
                        footer.CloseComponent();
                        footer.AddMarkupContent(39, "\n            ");
                        footer.OpenComponent<Button>(40);
                        footer.AddAttribute(41, "Color", Color.Primary);
                        footer.AddAttribute(42, "Clicked", EventCallback.Factory.Create(this, BtnOkClicked));
                        // Evaluated against the live FullName on every render, so clearing the box
                        // or leaving only spaces disables OK, because "  " trims to "".
                        footer.AddAttribute(43, "disabled", string.IsNullOrEmpty(FullName?.Trim()));
                        footer.AddAttribute(44, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(45, "تایید")));
                        footer.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                modal.CloseComponent();
            }));
            // The reference capture must sit after the Modal's attributes and before its
            // CloseComponent.
            builder.AddComponentReferenceCapture(46, value => ModalRef = (Modal)value);
            builder.CloseComponent();
        }

        private void RenderNameField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TextEdit>(26);
            builder.AddAttribute(27, "Placeholder", "نام و نام خانوادگی");
            builder.AddAttribute(28, "Text", FullName);
            // Writes each change into FullName, and because this is the receiver, the component
            // re-renders so the OK button state follows the text.
            builder.AddAttribute(29, "TextChanged", EventCallback.Factory.Create<string>(this, value => FullName = value));
            builder.AddAttribute(30, "TextExpression", (Expression<Func<string>>)(() => FullName));
            builder.CloseComponent();
        }

        /// <summary>
        /// The snapshot must be taken before any edit so HideModal has a value to restore, and each
        /// opening snapshots whatever FullName holds at that moment, including a name confirmed
        /// earlier.
        /// </summary>
        private void ShowModal()
        {
            savedFullName = FullName;
            ModalRef.Show();
        }

        /// <summary>
        /// Used by both the header close button and the footer cancel button, so both discard
        /// edits.
        /// </summary>
        private void HideModal()
        {
            FullName = savedFullName; //Cancel keeps the name as it was
            ModalRef.Hide();
        }

        /// <summary>
        /// Hides through ModalRef directly rather than through HideModal, so no restore happens and
        /// the confirmed name stays in FullName. The parent is awaited first, and if it throws, the
        /// modal stays open.
        /// </summary>
        private async Task BtnOkClicked()
        {
            await OnOkClicked.InvokeAsync(FullName);
            ModalRef.Hide();
        }

    }
}
