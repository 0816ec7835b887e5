/*
 * Wraps a MudSelect<T> with one item per entry of SelectionOptions. The shown value is kept in
 * _value, seeded once from DefaultValue. Each choice updates _value before ValueChanged reports
 * it, so the select shows the choice even if the parent passes nothing back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Inputs
{
    /// <summary>
    /// A MudBlazor select over SelectionOptions that starts at DefaultValue and reports each choice through ValueChanged.
    /// </summary>
    public class BusinessBuilderSelector<T> : ComponentBase
    {
        [Parameter]
        public T DefaultValue { get; set; }

        [Parameter]
        public EventCallback<T> ValueChanged { get; set; }

        [Parameter]
        public List<T> SelectionOptions { get; set; }

        [Parameter]
        public string Label { get; set; }

        /// <summary>
        /// Where the dropdown attaches to the field; the default is below its centre.
        /// </summary>
        [Parameter]
        public Origin AnchorPoint { get; set; } = Origin.BottomCenter;

        [Parameter]
        public Variant Variant { get; set; } = Variant.Text;

        /// <summary>
        /// A change to DefaultValue after initialization is not picked up; only a user choice moves
        /// this value.
        /// </summary>
        private T _value;

        protected override void OnInitialized() => _value = DefaultValue;

        private async Task OnValueChanged(T value)
        {
            _value = value;
            await ValueChanged.InvokeAsync(value);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSelect<T>>(0);
            builder.AddAttribute(1, "Value", _value);
            builder.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<T>(this, OnValueChanged));
            builder.AddAttribute(3, "Label", Label);
            builder.AddAttribute(4, "AnchorOrigin", AnchorPoint);
            builder.AddAttribute(5, "Variant", Variant);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(options =>
            {
                // A null SelectionOptions gives an empty list instead of throwing.
                foreach (var option in SelectionOptions ?? new List<T>())
                {
                    options.OpenComponent<MudSelectItem<T>>(7);
                    // Keying each item by its value lets Blazor match items to options across
                    // re-renders. The options must therefore be distinct, because duplicate keys
                    // among siblings make rendering throw.
                    options.SetKey(option);
                    options.AddAttribute(8, "Value", option);
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
