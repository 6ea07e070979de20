/*
 * Lays out every page: a Toast component at the top level, a sidebar div holding NavMenu, and a
 * main div with a top-row About link above a content div.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ErthOnline.Shared
{
    public class MainLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Toast>(0);
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "sidebar");
            builder.OpenComponent<NavMenu>(4);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "main");
            builder.AddMarkupContent(8, "<div class=\"top-row px-4\"><a href=\"http://blazor.net\" target=\"_blank\" class=\"ml-md-auto\">About</a></div>\n\n    ");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "content px-4");
            // Body is the routed page's content that this layout wraps.
            builder.AddContent(11, Body);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
