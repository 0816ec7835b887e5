/*
 * Renders a custom filter cell for a Telerik grid column with a value text box, an operator
 * drop-down and a reset button. Each edit stores the new value or operator in a field, then
 * re-applies the filter through the cell's FilterContext. An empty value clears the column filter
 * instead. The operator starts as Contains and survives clears and resets.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common.Filters.FilterList;
using Telerik.DataSource;

namespace SolsaTec.Client.Shared.Grids
{

    [Authorize]
    public class TabbableTextBoxGridFilter : ComponentBase
    {
        [Parameter] 
        public FilterCellTemplateContext FilterContext { get; set; }
        
        private string _currentValue;
        /// <summary>
        /// Kept apart from the descriptor so the user's chosen operator outlasts a cleared filter.
        /// </summary>
        private FilterOperator _currentOperator;
        
        protected override void OnInitialized()
        {
            _currentOperator = FilterOperator.Contains;
            base.OnInitialized();
        }

        /// <summary>
        /// Takes the first child of the column's composite descriptor; the methods below assume it
        /// exists and is a FilterDescriptor.
        /// </summary>
        private FilterDescriptor FilterDescriptor =>
            FilterContext.FilterDescriptor.FilterDescriptors.FirstOrDefault() as FilterDescriptor;

        private Type PropType => FilterDescriptor.MemberType;
        
        

        private async Task ApplyFilter()
        {
            var fd = FilterDescriptor;

            // Null or empty input removes the filter rather than matching on an empty string; the
            // operator is saved before the clear and written back after, so the next typed value
            // uses it.
            if (string.IsNullOrEmpty(_currentValue))
            {
                var op = _currentOperator;
                await FilterContext.ClearFilterAsync();
                fd.Operator = op;

                return;
            }

            // Operator and value are both set before FilterAsync; with Contains and "ab" the
            // column keeps rows containing ab.
            fd.Operator = _currentOperator;
            fd.Value = _currentValue;

            await FilterContext.FilterAsync();
        }

        private Task HandleValueChanged(string? filterValue)
        {
            _currentValue = filterValue;
            return ApplyFilter();
        }

        private Task HandleOperatorChanged(FilterOperator filterOperator)
        {
            _currentOperator = filterOperator;
            return ApplyFilter();
        }

        /// <summary>
        /// Only the value is reset; the drop-down keeps showing the last operator.
        /// </summary>
        private Task ResetFilter()
        {
            _currentValue = null;
            return FilterContext.ClearFilterAsync();
        }

        /// <summary>
        /// Sequence numbers are fixed per call site, as Blazor's render diffing requires.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikTextBox>(0);
            builder.AddAttribute(1, "ValueChanged", EventCallback.Factory.Create<string>(this, HandleValueChanged));
            builder.AddAttribute(2, "Width", "100%");
            builder.AddAttribute(3, "Value", _currentValue);
            builder.AddAttribute(4, "TabIndex", (int?)0);
            builder.CloseComponent();

            // The operator list sits inside a cascading int named InternalTabIndex set to -1,
            // while the text box gets TabIndex 0 directly.
            builder.OpenComponent<CascadingValue<int>>(5);
            builder.AddAttribute(6, "Name", "InternalTabIndex");
            builder.AddAttribute(7, "Value", -1);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(9, "div");
                content.AddAttribute(10, "class", "k-filtercell-operator");
                content.OpenComponent<TelerikFilterList>(11);
                content.AddAttribute(12, "PropType", PropType);
                content.AddAttribute(13, "PopupWidth", "auto");
                content.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<FilterOperator>(this, HandleOperatorChanged));
                content.AddAttribute(15, "Value", _currentOperator);
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumnFilterResetButton>(16);
            builder.AddAttribute(17, "Visible", !string.IsNullOrEmpty(_currentValue));
            builder.AddAttribute(18, "ClearFilter", (Func<Task>)ResetFilter);
            builder.CloseComponent();
        }
    }
}
