// Stand-in for the Blazorise component library, which the package registry does not serve: only the
// components and parameters that ErthOnline passes, written from its callers, rendered as plain HTML.
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazorise
{
    public enum Color
    {
        Primary,
        Secondary,
        Danger
    }

    public enum DividerType
    {
        TextContent,
        Dotted
    }

    /// <summary>
    /// This stub has only Is5, whereas Blazorise's HeadingSize runs from Is1 to Is6.
    /// </summary>
    public enum HeadingSize
    {
        Is5 = 5
    }

    public enum Placement
    {
        Left
    }

    /// <summary>
    /// A component with child content; the attributes that callers pass and that are no parameter go onto its root element.
    /// </summary>
    public abstract class BaseComponent : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

        protected bool IsDisabled => Attributes != null && Attributes.TryGetValue("disabled", out var disabled) && disabled is true;

        /// <summary>
        /// Opens the root element; the caller's class and style are added to the component's own.
        /// </summary>
        protected void OpenRoot(RenderTreeBuilder builder, string tag, string cssClass, string style = null)
        {
            builder.OpenElement(0, tag);
            builder.AddMultipleAttributes(1, Attributes);
            builder.AddAttribute(2, "class", Join(cssClass, "class"));
            builder.AddAttribute(3, "style", Join(style, "style"));
        }

        private string Join(string own, string name)
        {
            return Attributes != null && Attributes.TryGetValue(name, out var value) ? $"{own} {value}".Trim() : own;
        }
    }

    /// <summary>
    /// A component that is only its root element around its child content.
    /// </summary>
    public abstract class Container : BaseComponent
    {
        protected virtual string Tag => "div";

        protected abstract string CssClass { get; }

        protected virtual string Style => null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder, Tag, CssClass, Style);
            builder.AddContent(4, ChildContent);
            builder.CloseElement();
        }
    }

    public class Card : Container
    {
        protected override string CssClass => "card";
    }

    public class CardHeader : Container
    {
        protected override string CssClass => "card-header";
    }

    public class CardBody : Container
    {
        protected override string CssClass => "card-body";
    }

    public class CardFooter : Container
    {
        protected override string CssClass => "card-footer";
    }

    public class Field : Container
    {
        protected override string CssClass => "field";
    }

    public class Heading : Container
    {
        [Parameter] public HeadingSize Size { get; set; } = HeadingSize.Is5;

        protected override string Tag => "h" + (int)Size;

        protected override string CssClass => null;
    }

    public class Tooltip : Container
    {
        [Parameter] public string Text { get; set; }

        [Parameter] public Placement Placement { get; set; }

        protected override string Tag => "span";

        protected override string CssClass => "tooltip-wrapper";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder, Tag, CssClass);
            // Placement is ignored in this stub: the text becomes only the browser's title
            // tooltip, while Blazorise draws its own tooltip placed by Placement.
            builder.AddAttribute(4, "title", Text);
            builder.AddContent(5, ChildContent);
            builder.CloseElement();
        }
    }

    public class Table : Container
    {
        [Parameter] public bool Bordered { get; set; }

        protected override string Tag => "table";

        protected override string CssClass => Bordered ? "table table-bordered" : "table";
    }

    public class TableBody : Container
    {
        protected override string Tag => "tbody";

        protected override string CssClass => null;
    }

    public class TableRow : Container
    {
        protected override string Tag => "tr";

        protected override string CssClass => null;
    }

    public class TableRowCell : Container
    {
        protected override string Tag => "td";

        protected override string CssClass => null;
    }

    public class Divider : BaseComponent
    {
        [Parameter] public DividerType? DividerType { get; set; }

        [Parameter] public string Text { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (DividerType == Blazorise.DividerType.TextContent)
            {
                OpenRoot(builder, "div", "divider divider-text", "text-align:center;border-bottom:1px solid #ccc;margin:1rem 0;");
                builder.AddContent(4, Text);
            }
            else
            {
                OpenRoot(builder, "hr", "divider", DividerType == Blazorise.DividerType.Dotted ? "border-style:dotted;" : null);
            }
            builder.CloseElement();
        }
    }
}
