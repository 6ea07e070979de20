// Stand-in for the Blazorise component library: the modal dialog and the alert, written from ErthOnline's callers.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazorise
{
    /// <summary>
    /// A container whose content is shown only between Show() and Hide().
    /// </summary>
    public abstract class ShownContainer : Container
    {
        private bool visible;

        public void Show()
        {
            visible = true;
            StateHasChanged();
        }

        public void Hide()
        {
            visible = false;
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (visible)
                base.BuildRenderTree(builder);
        }
    }

    public class Modal : ShownContainer
    {
        protected override string CssClass => "modal";

        protected override string Style => "position:fixed;inset:0;z-index:1050;overflow:auto;";
    }

    public class ModalBackdrop : Container
    {
        protected override string CssClass => "modal-backdrop";

        protected override string Style => "position:fixed;inset:0;background:rgba(0,0,0,.5);";
    }

    public class ModalContent : Container
    {
        [Parameter] public bool IsCentered { get; set; }

        protected override string CssClass => "modal-content";

        protected override string Style => "position:relative;max-width:500px;margin:10vh auto;padding:1rem;background:#fff;border-radius:.3rem;"
            + (IsCentered ? "top:50%;margin-top:0;transform:translateY(-50%);" : "");
    }

    public class ModalHeader : Container
    {
        protected override string CssClass => "modal-header";
    }

    public class ModalTitle : Container
    {
        protected override string Tag => "h5";

        protected override string CssClass => "modal-title";
    }

    public class ModalBody : Container
    {
        protected override string CssClass => "modal-body";
    }

    public class ModalFooter : Container
    {
        protected override string CssClass => "modal-footer";
    }

    public class Alert : ShownContainer
    {
        [Parameter] public Color Color { get; set; }

        /// <summary>
        /// Dismisable adds no class in this stub, unlike Blazorise, which gives a dismisable alert
        /// the alert-dismissible class.
        /// </summary>
        [Parameter] public bool Dismisable { get; set; }

        protected override string CssClass => "alert alert-" + Color.ToString().ToLowerInvariant();
    }

    public class AlertMessage : Container
    {
        protected override string Tag => "strong";

        protected override string CssClass => null;
    }

    public class AlertDescription : Container
    {
        protected override string Tag => "span";

        protected override string CssClass => null;
    }
}
