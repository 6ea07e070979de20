// Stand-in for the Blazorise component library: the buttons, written from ErthOnline's callers.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;

namespace Blazorise
{
    /// <summary>
    /// A button that raises Clicked, unless it is given disabled true.
    /// </summary>
    public class Button : BaseComponent
    {
        [Parameter] public Color? Color { get; set; }

        [Parameter] public EventCallback Clicked { get; set; }

        protected virtual string CssClass => Color == null ? "btn" : "btn btn-" + Color.ToString().ToLowerInvariant();

        protected virtual RenderFragment Content => ChildContent;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder, "button", CssClass);
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddContent(6, Content);
            builder.CloseElement();
        }

        private async Task OnClick()
        {
            if (!IsDisabled)
                await Clicked.InvokeAsync();
        }
    }

    public class CloseButton : Button
    {
        protected override string CssClass => "close";

        protected override RenderFragment Content => text => text.AddContent(0, "×");
    }
}
