/*
 * Renders a flex row that holds an outlined MudBlazor date range picker labelled "Date Range".
 * When the parent supplies a submit handler, a filled primary Submit button follows the picker.
 * The picker shows the DateRange parameter and reports each edit through DateRangeChanged, so with
 * @bind-DateRange the parent's field follows the picker. The button only passes the click on to
 * OnSubmitButtonClicked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Inputs
{
    /// <summary>
    /// A MudBlazor date range picker bound to DateRange; with OnSubmitButtonClicked set it adds a Submit button.
    /// </summary>
    public class BusinessBuilderDateRangePicker : ComponentBase
    {
        [Parameter]
        public DateRange DateRange { get; set; }

        [Parameter]
        public EventCallback<DateRange> DateRangeChanged { get; set; }

        [Parameter]
        public EventCallback OnSubmitButtonClicked { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-center gap-2 business-builder-date-range");
            builder.OpenComponent<MudDateRangePicker>(2);
            builder.AddAttribute(3, "DateRange", DateRange);
            // Passed through, so that the owner of the range renders the change (and this picker with it).
            builder.AddAttribute(4, "DateRangeChanged", DateRangeChanged);
            builder.AddAttribute(5, "Label", "Date Range");
            builder.AddAttribute(6, "Variant", Variant.Outlined);
            // Closes the popup once a range has been picked.
            builder.AddAttribute(7, "AutoClose", true);
            builder.CloseComponent();
            // HasDelegate is false when the parent set no OnSubmitButtonClicked, so a picker used
            // only for binding gets no button.
            if (OnSubmitButtonClicked.HasDelegate)
            {
                builder.OpenComponent<MudButton>(8);
                builder.AddAttribute(9, "Variant", Variant.Filled);
                builder.AddAttribute(10, "Color", Color.Primary);
                // MudButton's OnClick expects a mouse-event callback, so this wraps the
                // parameterless one and drops the event arguments. Because it is created with this
                // as receiver, this component re-renders after the click is handled.
                builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnSubmitButtonClicked.InvokeAsync()));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(b => b.AddContent(13, "Submit")));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }
}
