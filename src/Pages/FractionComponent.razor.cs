/*
 * Renders one list item that shows a title and a fraction, and adds a second fraction when that
 * fraction's numerator is nonzero. Blazor calls OnParametersSet before each render, so the Padding
 * it picks becomes the item's style in BuildRenderTree. Both methods test the same numerator and
 * denominator cases, so vertical padding is removed exactly when the stacked fraction markup is
 * drawn.
 */
using ErthOnline.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ErthOnline.Shared
{
    public class FractionComponent : ComponentBase
    {
        [Parameter] public Fraction Fraction { get; set; }

        [Parameter] public Fraction FractionNesbi { get; set; }

        [Parameter] public string ClassStr { get; set; }

        [Parameter] public string Title { get; set; }

        /// <summary>
        /// Inline style for the list item. It stays empty unless OnParametersSet finds a fraction
        /// that is neither zero nor whole.
        /// </summary>
        private string Padding = "";

        /// <summary>
        /// The integer sequence numbers are fixed for each call site so the renderer's diff can
        /// match frames between renders. They must stay unique and unchanged for a given position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "list-group-item " + ClassStr);
            builder.AddAttribute(2, "style", Padding);
            builder.AddContent(3, Title);
            builder.AddMarkupContent(4, ": \n");

            // A zero numerator prints 0, and an equal numerator and denominator such as 3/3 prints
            // 1. Neither case reaches the fraction markup.
            if (Fraction.Soorat == 0)
            {
                builder.AddMarkupContent(5, "<span>0</span>");
            }
            else if (Fraction.Soorat == Fraction.Makhraj)
            {
                builder.AddMarkupContent(6, "<span>1</span>");
            }
            else
            {
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "frac");
                builder.OpenElement(9, "span");
                builder.AddContent(10, Fraction.Soorat);
                builder.CloseElement();
                builder.AddMarkupContent(11, "\n            ");
                builder.AddMarkupContent(12, "<span class=\"symbol\">/</span>\n            ");
                builder.OpenElement(13, "span");
                builder.AddAttribute(14, "class", "bottom");
                builder.AddContent(15, Fraction.Makhraj);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(16, "\n        ");
                builder.AddMarkupContent(17, "<span>(از کل)</span>");

                // FractionNesbi is read only in this branch, and its fraction is skipped when its
                // numerator is 0.
                if (FractionNesbi.Soorat != 0)
                {
                    builder.AddMarkupContent(18, "<span> معادل </span>\n            ");
                    builder.OpenElement(19, "span");
                    builder.AddAttribute(20, "class", "frac");
                    builder.OpenElement(21, "span");
                    builder.AddContent(22, FractionNesbi.Soorat);
                    builder.CloseElement();
                    builder.AddMarkupContent(23, "\n                ");
                    builder.AddMarkupContent(24, "<span class=\"symbol\">/</span>\n                ");
                    builder.OpenElement(25, "span");
                    builder.AddAttribute(26, "class", "bottom");
                    builder.AddContent(27, FractionNesbi.Makhraj);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(28, "\n            ");
                    builder.AddMarkupContent(29, "<span>(از مانده)</span>");
                }
            }

            // Closes the li opened at the start. Each branch closes its own spans first, so
            // nesting stays balanced.
            builder.CloseElement();
        }

        /// <summary>
        /// For example, 1/4 gets the zero top and bottom padding, while 0/5 or 4/4 falls through to
        /// the empty style.
        /// </summary>
        protected override void OnParametersSet()
        {
            if(Fraction.Soorat!=0)
            {
                if(Fraction.Makhraj != Fraction.Soorat)
                {
                    Padding = "padding-top:0; padding-bottom:0;";
                    return;
                }
            }

            Padding = "";
        }
    }
}
