// Stand-in for the Blazorise component library: the accordion, written from ErthOnline's callers.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazorise
{
    public class Accordion : Container
    {
        protected override string CssClass => "accordion";
    }

    /// <summary>
    /// Hands its Visible on to its CollapseBody.
    /// </summary>
    public class Collapse : BaseComponent
    {
        [Parameter] public bool Visible { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder, "div", "card collapse-card");
            builder.OpenComponent<CascadingValue<bool>>(4);
            builder.AddComponentParameter(5, "Name", nameof(Visible));
            builder.AddComponentParameter(6, "Value", Visible);
            builder.AddComponentParameter(7, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    public class CollapseHeader : Container
    {
        protected override string CssClass => "card-header";
    }

    /// <summary>
    /// Its content is always rendered, and hidden while its Collapse is not Visible.
    /// </summary>
    public class CollapseBody : Container
    {
        [CascadingParameter(Name = nameof(Collapse.Visible))] public bool Visible { get; set; }

        protected override string CssClass => "card-body";

        protected override string Style => Visible ? null : "display:none;";
    }
}
