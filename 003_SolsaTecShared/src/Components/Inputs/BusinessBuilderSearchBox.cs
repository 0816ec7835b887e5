/*
 * Wraps an outlined, dense MudBlazor text field with a search icon and passes each change outward.
 * Every change, whether typed or set through SetSearchValue, goes through OnInput. OnInput stores
 * the text, raises SearchValueChanged for two-way binding, then raises TextChanged, then
 * re-renders. InitialSearchValue seeds the text once, at start.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Inputs
{
    /// <summary>
    /// A search text field: each keystroke updates SearchValue (SearchValueChanged), then raises TextChanged.
    /// </summary>
    public class BusinessBuilderSearchBox : ComponentBase
    {
        [Parameter] public string SearchLabel { get; set; }
        [Parameter] public string PlaceHolder { get; set; }
        [Parameter] public string InitialSearchValue { get; set; }
        [Parameter] public string SearchValue { get; set; }
        [Parameter] public EventCallback<string> SearchValueChanged { get; set; }
        [Parameter] public EventCallback TextChanged { get; set; }

        protected override void OnInitialized()
        {
            // Runs only at first initialization; if the parent also passes SearchValue, its next
            // parameter update replaces this seed.
            if (InitialSearchValue != null) SearchValue = InitialSearchValue;
        }

        /// <summary>
        /// Lets a parent that holds a reference change the text with the same notifications a
        /// keystroke gives.
        /// </summary>
        public async Task SetSearchValue(string value) => await OnInput(value);

        private async Task OnInput(string value)
        {
            SearchValue = value;
            await SearchValueChanged.InvokeAsync(value);
            // Raised after SearchValueChanged, so a bound parent's field already holds the new
            // text when its TextChanged handler runs.
            await TextChanged.InvokeAsync();
            // Needed for calls through SetSearchValue, which come from outside any event of this
            // component and would otherwise not re-render it.
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddAttribute(1, "Label", SearchLabel);
            builder.AddAttribute(2, "Placeholder", PlaceHolder);
            builder.AddAttribute(3, "Value", SearchValue);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, OnInput));
            // Immediate makes the field report on every keystroke instead of when it loses focus.
            builder.AddAttribute(5, "Immediate", true);
            builder.AddAttribute(6, "Adornment", Adornment.Start);
            builder.AddAttribute(7, "AdornmentIcon", Icons.Material.Filled.Search);
            builder.AddAttribute(8, "Variant", Variant.Outlined);
            builder.AddAttribute(9, "Margin", Margin.Dense);
            builder.CloseComponent();
        }
    }
}
