// Stand-in for Telerik UI for Blazor (not served here): TelerikButton and the inputs (TextBox, TextArea, MaskedTextBox,
// CheckBox, DropDownList, RadioGroup, DateRangePicker) as plain <button>/<input>/<select> elements with two-way binding
// events that also tell an enclosing EditForm which field changed.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.DataSource;

namespace Telerik.Blazor.Components
{
    public class TelerikButton : ComponentBase
    {
        [Parameter] public ButtonType ButtonType { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string Icon { get; set; }
        [Parameter] public string ThemeColor { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddMultipleAttributes(1, AdditionalAttributes);
            b.AddAttribute(2, "type", ButtonType == ButtonType.Submit ? "submit" : "button");
            b.AddAttribute(3, "class", $"k-button {(ThemeColor == null ? "" : "k-button-solid-" + ThemeColor)} {Class}");
            b.AddAttribute(4, "disabled", !Enabled);
            if (OnClick.HasDelegate) b.AddAttribute(5, "onclick", OnClick);
            if (Icon != null) b.AddMarkupContent(6, $"<span class=\"k-icon k-i-{Icon}\"></span>");
            b.AddContent(7, ChildContent);
            b.CloseElement();
        }
    }

    public abstract class TelerikInputBase<TValue> : ComponentBase
    {
        [CascadingParameter] EditContext EditContext { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        protected async Task SetValue(TValue value)
        {
            Value = value;
            await ValueChanged.InvokeAsync(value);
            if (ValueExpression != null) EditContext?.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
        }

        /// <summary>Opens an element with the attributes every input shares.</summary>
        protected void Open(RenderTreeBuilder b, string element, string cssClass)
        {
            b.OpenElement(0, element);
            b.AddAttribute(1, "id", Id);
            b.AddAttribute(2, "class", $"{cssClass} {Class}");
            b.AddAttribute(3, "style", Width == null ? null : $"width:{Width}");
            b.AddAttribute(4, "disabled", !Enabled);
        }
    }

    public class TelerikTextBox : TelerikInputBase<string>
    {
        [Parameter] public string AutoComplete { get; set; }
        /// <summary>
        /// ValidateOn is never read, so every keystroke tells the EditForm that the field changed;
        /// in Telerik, ValidateOn chooses whether validation runs on input or on change.
        /// </summary>
        [Parameter] public ValidationEvent ValidateOn { get; set; }
        [Parameter] public int? TabIndex { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "input", "k-textbox");
            b.AddAttribute(5, "autocomplete", AutoComplete);
            b.AddAttribute(6, "tabindex", TabIndex);
            b.AddAttribute(7, "value", Value);
            b.AddAttribute(8, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValue(e.Value as string)));
            b.CloseElement();
        }
    }

    public class TelerikTextArea : TelerikInputBase<string>
    {
        [Parameter] public string AutoComplete { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "textarea", "k-textarea");
            b.AddAttribute(5, "autocomplete", AutoComplete);
            b.AddAttribute(6, "value", Value);
            b.AddAttribute(7, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValue(e.Value as string)));
            b.CloseElement();
        }
    }

    /// <summary>Value holds only the characters typed into the mask's slots ("0" digit, "L" letter, "A" either);
    /// the input shows them laid out in the mask.</summary>
    public class TelerikMaskedTextBox : TelerikInputBase<string>
    {
        [Parameter] public string Mask { get; set; }
        /// <summary>
        /// MaskOnFocus is ignored in this stub.
        /// </summary>
        [Parameter] public bool MaskOnFocus { get; set; }
        [Parameter] public string PlaceHolder { get; set; }
        [Parameter] public char? PromptPlaceholder { get; set; }

        static bool Fits(char slot, char c) => slot switch
        {
            '0' or '9' or '#' => char.IsDigit(c),
            'L' or '?' => char.IsLetter(c),
            'A' or 'a' or '&' or 'C' => char.IsLetterOrDigit(c),
            _ => false,
        };

        static bool IsSlot(char slot) => "09#L?Aa&C".Contains(slot);

        string Strip(string text)
        {
            var slots = (Mask ?? "").Where(IsSlot).ToList();
            var kept = new List<char>();
            foreach (var c in text ?? "")
                if (kept.Count < slots.Count && Fits(slots[kept.Count], c)) kept.Add(c);
            return new string(kept.ToArray());
        }

        /// <summary>
        /// PromptPlaceholder is never read. The shown text stops after the last filled slot, with
        /// no prompt characters for the empty slots, whereas Telerik shows the whole mask with a
        /// prompt character in each empty slot.
        /// </summary>
        string Format(string value)
        {
            var shown = new List<char>();
            var next = 0;
            foreach (var m in Mask ?? "")
            {
                if (next >= (value?.Length ?? 0)) break;
                shown.Add(IsSlot(m) ? value[next++] : m);
            }
            return new string(shown.ToArray());
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "input", "k-textbox k-maskedtextbox");
            b.AddAttribute(5, "placeholder", PlaceHolder);
            b.AddAttribute(6, "value", Format(Value));
            b.AddAttribute(7, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValue(Strip(e.Value as string))));
            b.CloseElement();
        }
    }

    public class TelerikCheckBox : TelerikInputBase<bool>
    {
        [Parameter] public EventCallback<object> OnChange { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "input", "k-checkbox");
            b.AddAttribute(5, "type", "checkbox");
            b.AddAttribute(6, "checked", Value);
            b.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                await SetValue(e.Value is bool on && on);
                await OnChange.InvokeAsync(Value);
            }));
            b.CloseElement();
        }
    }

    /// <summary>Items show TextField and stand for ValueField (the item itself when TItem has no such property).</summary>
    public class TelerikDropDownList<TItem, TValue> : TelerikInputBase<TValue>
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public string TextField { get; set; } = "Text";
        [Parameter] public string ValueField { get; set; } = "Value";
        [Parameter] public string DefaultText { get; set; }
        [Parameter] public EventCallback<object> OnChange { get; set; }
        /// <summary>
        /// DropDownListSettings is never rendered, so popup settings such as Height have no effect
        /// in this stub.
        /// </summary>
        [Parameter] public RenderFragment DropDownListSettings { get; set; }
        /// <summary>
        /// PageSize and ItemHeight are ignored. This stub renders every item at once, with none of
        /// Telerik's virtual scrolling.
        /// </summary>
        [Parameter] public int PageSize { get; set; }
        [Parameter] public int ItemHeight { get; set; }
        [Parameter] public int? TabIndex { get; set; }

        object ValueOf(TItem item) => typeof(TItem).GetProperty(ValueField) != null ? MemberAccess.Get(item, ValueField) : item;
        string TextOf(TItem item) => (typeof(TItem).GetProperty(TextField) != null ? MemberAccess.Get(item, TextField) : item)?.ToString();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var items = Data?.ToList() ?? new List<TItem>();
            var selected = items.FindIndex(item => Equals(ValueOf(item), Value));
            // A native select element stands in for Telerik's popup list.
            Open(b, "select", "k-dropdownlist");
            b.AddAttribute(5, "tabindex", TabIndex);
            b.AddAttribute(6, "value", selected.ToString(CultureInfo.InvariantCulture));
            b.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                var index = int.Parse((string)e.Value, CultureInfo.InvariantCulture);
                var value = index >= 0 && ValueOf(items[index]) is { } v ? (TValue)v : default;
                await SetValue(value);
                await OnChange.InvokeAsync(value);
            }));
            if (DefaultText != null || selected < 0) b.AddMarkupContent(8, $"<option value=\"-1\">{System.Net.WebUtility.HtmlEncode(DefaultText)}</option>");
            for (var i = 0; i < items.Count; i++)
            {
                b.OpenElement(9, "option");
                b.AddAttribute(10, "value", i.ToString(CultureInfo.InvariantCulture));
                b.AddContent(11, TextOf(items[i]));
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class DropDownListPopupSettings : ComponentBase
    {
        [Parameter] public string Height { get; set; }
    }

    /// <summary>Radio buttons for Data, showing each item's Text and standing for its Value.</summary>
    public class TelerikRadioGroup<TItem, TValue> : TelerikInputBase<TValue>
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        /// <summary>
        /// Layout is ignored, and the buttons always lie in a horizontal row. In Telerik, Layout
        /// can also stack them vertically.
        /// </summary>
        [Parameter] public RadioGroupLayout Layout { get; set; }

        readonly string _name = "radio-" + Guid.NewGuid().ToString("N");

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "ul", "k-radio-list k-list-horizontal");
            b.AddAttribute(5, "style", "display:flex;gap:1em;list-style:none;padding:0");
            foreach (var item in Data ?? Enumerable.Empty<TItem>())
            {
                // Values and labels always come from properties named Value and Text. Telerik
                // reads the properties named by its ValueField and TextField parameters.
                var value = (TValue)MemberAccess.Get(item, "Value");
                b.OpenElement(6, "li");
                b.OpenElement(7, "label");
                b.OpenElement(8, "input");
                b.AddAttribute(9, "type", "radio");
                b.AddAttribute(10, "class", "k-radio");
                b.AddAttribute(11, "name", _name);
                b.AddAttribute(12, "checked", Equals(value, Value));
                b.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => SetValue(value)));
                b.CloseElement();
                b.AddContent(14, " " + MemberAccess.Get(item, "Text"));
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>Two date inputs for the start and end of the range.</summary>
    public class TelerikDateRangePicker<T> : ComponentBase
    {
        [CascadingParameter] EditContext EditContext { get; set; }
        [Parameter] public T StartValue { get; set; }
        [Parameter] public EventCallback<T> StartValueChanged { get; set; }
        [Parameter] public Expression<Func<T>> StartValueExpression { get; set; }
        [Parameter] public T EndValue { get; set; }
        [Parameter] public EventCallback<T> EndValueChanged { get; set; }
        [Parameter] public Expression<Func<T>> EndValueExpression { get; set; }

        void RenderDate(RenderTreeBuilder b, int sequence, T value, Func<T, Task> changed, Expression<Func<T>> expression)
        {
            b.OpenRegion(sequence);
            // A native date input stands in for each of Telerik's date inputs and its popup
            // calendar.
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "date");
            b.AddAttribute(2, "class", "k-input k-dateinput");
            b.AddAttribute(3, "value", value is DateTime date ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null);
            b.AddAttribute(4, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                if (!DateTime.TryParse(e.Value as string, CultureInfo.InvariantCulture, DateTimeStyles.None, out var picked)) return;
                await changed((T)(object)picked);
                if (expression != null) EditContext?.NotifyFieldChanged(FieldIdentifier.Create(expression));
            }));
            b.CloseElement();
            b.CloseRegion();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", "k-daterangepicker");
            RenderDate(b, 2, StartValue, v => StartValueChanged.InvokeAsync(StartValue = v), StartValueExpression);
            b.AddContent(3, " - ");
            RenderDate(b, 4, EndValue, v => EndValueChanged.InvokeAsync(EndValue = v), EndValueExpression);
            b.CloseElement();
        }
    }
}
