/*
 * Renders a remove icon that opens a centered Blazorise confirmation modal naming the person given
 * in FullName. The Modal is captured into ModalRef during rendering, and the icon, close button
 * and cancel button use it to show or hide the dialog. Only the confirm button reports to the
 * parent: it invokes OnOkClicked with true and then hides the modal. Dismissing sends nothing, so
 * the parent hears only about confirmed deletions.
 */
using Blazorise;
using ErthOnline.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace ErthOnline.Shared
{
    public class DeletePersonDialog : ComponentBase
    {
        /// <summary>
        /// Always invoked with true, so a cancel shows up as no call at all rather than as false.
        /// </summary>
        [Parameter] public EventCallback<bool> OnOkClicked { get; set; }
        /// <summary>
        /// Used only as display text in the body.
        /// </summary>
        [Parameter] public string FullName { get; set; }

        /// <summary>
        /// Filled by the reference capture at the end of BuildRenderTree, so every handler needs a
        /// completed render before it can use it.
        /// </summary>
        Modal ModalRef;

        /// <summary>
        /// Sequence numbers are fixed per call site so the renderer can diff this tree across
        /// renders, and the nested body and footer fragments continue the numbering instead of
        /// reusing it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "src", "/images/removeIcon.png");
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
                        header.AddAttribute(16, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(17, "حذف خویشاوند")));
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
                        body.OpenElement(24, "p");
                        body.AddMarkupContent(25, "آیا از حذف ");
                        // AddContent writes FullName as encoded text between the two markup
                        // pieces, so characters in a name are shown literally and not parsed as
                        // HTML.
                        body.AddContent(26, FullName);
                        body.AddMarkupContent(27, " اطمینان دارید؟");
                        body.CloseElement();
                    }));
                    content.CloseComponent();
                    content.AddMarkupContent(28, "\n        ");

                    content.OpenComponent<ModalFooter>(29);
                    content.AddAttribute(30, "ChildContent", (RenderFragment)(footer =>
                    {
                        footer.OpenComponent<Button>(31);
                        footer.AddAttribute(32, "Color", Color.Secondary);
                        footer.AddAttribute(33, "Clicked", EventCallback.Factory.Create(this, HideModal));
                        footer.AddAttribute(34, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(35, "انصراف")));
                        footer.CloseComponent();
                        footer.AddMarkupContent(36, "\n            ");
                        footer.OpenComponent<Button>(37);
                        footer.AddAttribute(38, "Color", Color.Primary);
                        // The confirm button has no disabled condition, so it can be pressed
                        // whatever FullName holds.
                        footer.AddAttribute(39, "Clicked", EventCallback.Factory.Create(this, BtnOkClicked));
                        footer.AddAttribute(40, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(41, "بله")));
                        footer.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                modal.CloseComponent();
            }));
            // The reference capture must follow the Modal's attributes and precede its
            // CloseComponent.
            builder.AddComponentReferenceCapture(42, value => ModalRef = (Modal)value);
            builder.CloseComponent();
        }

        private void ShowModal() => ModalRef.Show();

        private void HideModal() => ModalRef.Hide();

        /// <summary>
        /// The parent's handler runs to completion while the dialog is still open, and if it
        /// throws, Hide is skipped and the dialog stays shown.
        /// </summary>
        private async Task BtnOkClicked()
        {
            await OnOkClicked.InvokeAsync(true);
            ModalRef.Hide();
        }

    }
}
