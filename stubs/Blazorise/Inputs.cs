// Stand-in for the Blazorise component library: the input fields, written from ErthOnline's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazorise
{
    /// <summary>
    /// A text box that raises TextChanged as the user types.
    /// </summary>
    public class TextEdit : BaseComponent
    {
        [Parameter] public string Placeholder { get; set; }

        [Parameter] public string Text { get; set; }

        [Parameter] public EventCallback<string> TextChanged { get; set; }

        [Parameter] public Expression<Func<string>> TextExpression { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder, "input", "form-control");
            builder.AddAttribute(4, "type", "text");
            builder.AddAttribute(5, "placeholder", Placeholder);
            builder.AddAttribute(6, "value", Text);
            builder.AddAttribute(7, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => TextChanged.InvokeAsync(e.Value?.ToString())));
            builder.CloseElement();
        }
    }

    /// <summary>
    /// A number box whose value comes back as its TValue.
    /// </summary>
    public class NumericEdit<TValue> : BaseComponent
    {
        [Parameter] public TValue Value { get; set; }

        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter] public string Placeholder { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder, "input", "form-control");
            builder.AddAttribute(4, "type", "number");
            builder.AddAttribute(5, "placeholder", Placeholder);
            builder.AddAttribute(6, "value", Convert.ToString(Value, CultureInfo.InvariantCulture));
            builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ValueChanged.InvokeAsync(Parse(e.Value?.ToString()))));
            builder.CloseElement();
        }

        private static TValue Parse(string text)
        {
            // A nullable TValue such as int? makes Convert.ChangeType throw in this stub, whereas
            // Blazorise's NumericEdit accepts nullable types.
            return string.IsNullOrEmpty(text) ? default : (TValue)Convert.ChangeType(text, typeof(TValue), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A checkbox with its label.
    /// </summary>
    public class Switch<TValue> : BaseComponent
    {
        [Parameter] public TValue Checked { get; set; }

        [Parameter] public EventCallback<TValue> CheckedChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder, "label", "switch");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "checkbox");
            builder.AddAttribute(6, "checked", Checked);
            builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => CheckedChanged.InvokeAsync((TValue)e.Value)));
            builder.CloseElement();
            builder.AddContent(8, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// A drop-down list of SelectItems; the chosen option comes back as its TValue.
    /// </summary>
    [CascadingTypeParameter(nameof(TValue))]
    public class Select<TValue> : BaseComponent
    {
        private readonly Dictionary<string, TValue> values = new Dictionary<string, TValue>();

        [Parameter] public TValue SelectedValue { get; set; }

        [Parameter] public EventCallback<TValue> SelectedValueChanged { get; set; }

        internal string Register(TValue value)
        {
            var key = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            values[key] = value;
            return key;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder, "select", "form-control");
            builder.AddAttribute(4, "value", Convert.ToString(SelectedValue, CultureInfo.InvariantCulture));
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SelectedValueChanged.InvokeAsync(values[e.Value?.ToString() ?? ""])));
            builder.OpenComponent<CascadingValue<Select<TValue>>>(6);
            builder.AddComponentParameter(7, "Value", this);
            builder.AddComponentParameter(8, "IsFixed", true);
            builder.AddComponentParameter(9, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    public class SelectItem<TValue> : BaseComponent
    {
        [CascadingParameter] public Select<TValue> Select { get; set; }

        [Parameter] public TValue Value { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenRoot(builder, "option", null);
            builder.AddAttribute(4, "value", Select.Register(Value));
            builder.AddContent(5, ChildContent);
            builder.CloseElement();
        }
    }
}
