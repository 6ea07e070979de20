/*
 * Renders an add icon that opens a centered Blazorise modal where the user types a full name and
 * confirms it. The render tree captures the Modal into ModalRef, and the icon, close, cancel and
 * OK handlers all show or hide the dialog through that reference. Each text change is written into
 * FullName, and FullName also decides whether the OK button is disabled. Confirming passes
 * FullName to the parent through OnOkClicked and then hides the modal, while close and cancel only
 * hide it. IsMale picks the second word of the title.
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
    public class AddHamsar : ComponentBase
    {
        /// <summary>
        /// Receives the typed name when OK is pressed, and is awaited before the modal hides.
        /// </summary>
        [Parameter] public EventCallback<string> OnOkClicked { get; set; }
        [Parameter] public bool IsMale { get; set; }
        /// <summary>
        /// Starts as an empty string so the OK button is disabled on the first open, and is
        /// overwritten by RenderNameField's change callback on every edit.
        /// </summary>
        public string FullName { get; set; } = "";
        /// <summary>
        /// Set by the reference capture in BuildRenderTree once the Modal has rendered, so
        /// ShowModal, HideModal and BtnOkClicked rely on a completed render.
        /// </summary>
        Modal ModalRef;

        /// <summary>
        /// Each sequence number is a fixed constant that the renderer uses to match frames between
        /// renders, so numbers must stay literal and unique per call site when this tree is edited.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "src", "/images/addIcon.png");
            builder.AddAttribute(2, "class", "img-icon");
            // An EventCallback created with this as receiver re-renders this component after the
            // handler runs.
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
                        header.AddAttribute(16, "ChildContent", (RenderFragment)(title =>
                        {
                            title.AddMarkupContent(17, "افزودن ");
                            // Evaluated on every render, so a changed IsMale parameter updates the
                            // title: true selects the first word and false the second.
                            title.AddContent(18, IsMale ? "زوجه" : "زوج");
                        }));
                        header.CloseComponent();
                        header.AddMarkupContent(19, "\n            ");
                        header.OpenComponent<CloseButton>(20);
                        header.AddAttribute(21, "Clicked", EventCallback.Factory.Create(this, HideModal));
                        header.CloseComponent();
                    }));
                    content.CloseComponent();
                    content.AddMarkupContent(22, "\n        ");

                    content.OpenComponent<ModalBody>(23);
                    // The body comes from RenderNameField, whose frames use sequence numbers 25 to
                    // 29, which is why the numbering here resumes at 30.
                    content.AddAttribute(24, "ChildContent", (RenderFragment)RenderNameField);
                    content.CloseComponent();
                    content.AddMarkupContent(30, "\n        ");

                    content.OpenComponent<ModalFooter>(31);
                    content.AddAttribute(32, "ChildContent", (RenderFragment)(footer =>
                    {
                        footer.OpenComponent<Button>(33);
                        footer.AddAttribute(34, "Color", Color.Secondary);
                        footer.AddAttribute(35, "Clicked", EventCallback.Factory.Create(this, HideModal));
                        footer.AddAttribute(36, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(37, "انصراف")));
                        footer.CloseComponent();
                        footer.AddMarkupContent(38, "\n            ");
                        footer.OpenComponent<Button>(39);
                        footer.AddAttribute(40, "Color", Color.Primary);
                        footer.AddAttribute(41, "Clicked", EventCallback.Factory.Create(this, BtnOkClicked));
                        // Recomputed on each render from the current text: null, "" or "   "
                        // (which trims to "") disables OK, while " x " trims to "x" and enables
                        // it.
                        footer.AddAttribute(42, "disabled", string.IsNullOrEmpty(FullName?.Trim()));
                        footer.AddAttribute(43, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(44, "تایید")));
                        footer.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                modal.CloseComponent();
            }));
            // A component reference capture must come after the Modal's attributes and before its
            // CloseComponent.
            builder.AddComponentReferenceCapture(45, value => ModalRef = (Modal)value);
            builder.CloseComponent();
        }

        private void RenderNameField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TextEdit>(25);
            builder.AddAttribute(26, "Placeholder", "نام و نام خانوادگی");
            builder.AddAttribute(27, "Text", FullName);
            // Assigning FullName here, plus the re-render this receiver triggers, is what
            // refreshes the OK button's disabled state while typing.
            builder.AddAttribute(28, "TextChanged", EventCallback.Factory.Create<string>(this, value => FullName = value));
            // Names FullName as the bound value, as the Text and TextChanged binding pair expects.
            builder.AddAttribute(29, "TextExpression", (Expression<Func<string>>)(() => FullName));
            builder.CloseComponent();
        }

        private void ShowModal() => ModalRef.Show();

        private void HideModal() => ModalRef.Hide();

        /// <summary>
        /// The parent's handler finishes before the dialog hides, so the dialog stays open while it
        /// runs, and an exception from it means Hide is never reached.
        /// </summary>
        private async Task BtnOkClicked()
        {
            await OnOkClicked.InvokeAsync(FullName);
            ModalRef.Hide();
        }
    }
}
