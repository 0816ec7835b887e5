/*
 * Supplies a grid column's filter cell as a drop-down of every GARVOLINRole plus an "(All)" entry.
 * Choosing a role writes it into the first descriptor of the column's filter and applies it, while
 * choosing "(All)" clears the column's filter. The reset button beside the list shows only while a
 * real role is selected. When pressed, it puts the selection back to "(All)" before clearing.
 */
using System.Linq.Expressions;
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace SolsaTec.Client.Shared.Grids
{
    [Authorize]
    public class GARVOLINRoleGridFilter : ComponentBase
    {
        /// <summary>
        /// The value -1 stands for "(All)"; no GARVOLINRole member may have the value -1, or
        /// BuildDropDownItems would add the same key twice.
        /// </summary>
        private static readonly GARVOLINRole _emptyRoleSelection = (GARVOLINRole)(-1);

        private readonly Dictionary<GARVOLINRole?, string> _roleFilterItems = BuildDropDownItems();

        private GARVOLINRole? _selectedRole = _emptyRoleSelection;

        [Parameter]
        public FilterCellTemplateContext FilterContext { get; set; }

        private bool FilterIsActive => _selectedRole.HasValue && _selectedRole.Value != _emptyRoleSelection;

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so every enum value,
        /// including those of aliased names, must be distinct.
        /// </summary>
        private static Dictionary<GARVOLINRole?, string> BuildDropDownItems()
        {
            var items = new Dictionary<GARVOLINRole?, string> { { _emptyRoleSelection, "(All)" } };

            Enum.GetValues(typeof(GARVOLINRole))
                .OfType<GARVOLINRole>()
                .ToList()
                .ForEach(x => items.Add(x, x.GetDisplayName()));

            return items;
        }

        private async Task ApplyRoleFilter()
        {
            var descriptor = FilterContext.FilterDescriptor.FilterDescriptors.FirstOrDefault() as FilterDescriptor;

            // Example: picking the "(All)" entry gives -1, so this branch is skipped and the
            // column's filter is cleared instead of set.
            if (_selectedRole.HasValue && _selectedRole.Value != _emptyRoleSelection)
            {
                descriptor.Value =
                    _selectedRole.Value;
                await FilterContext.FilterAsync();
            }
            else
            {
                await FilterContext.ClearFilterAsync();
            }
        }

        private async Task ClearFilter()
        {
            // Resets the selection first, so the drop-down and the reset button show "(All)" on
            // the next render.
            _selectedRole = _emptyRoleSelection;
            await FilterContext.ClearFilterAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<TelerikDropDownList<KeyValuePair<GARVOLINRole?, string>, GARVOLINRole?>>(0);
            __builder.AddAttribute(1, "Data", _roleFilterItems);
            // The items are the dictionary's KeyValuePairs: Value is the display text and Key is
            // the nullable role bound to _selectedRole.
            __builder.AddAttribute(2, "TextField", "Value");
            __builder.AddAttribute(3, "ValueField", "Key");
            __builder.AddAttribute(4, "OnChange", EventCallback.Factory.Create<object>(this, ApplyRoleFilter));
            __builder.AddAttribute(5, "Width", "100%");
            __builder.AddAttribute(6, "Value", _selectedRole);
            __builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<GARVOLINRole?>(this, value => _selectedRole = value));
            __builder.AddAttribute(8, "ValueExpression", (Expression<Func<GARVOLINRole?>>)(() => _selectedRole));
            __builder.CloseComponent();

            __builder.OpenComponent<GridColumnFilterResetButton>(10);
            __builder.AddAttribute(11, "Visible", FilterIsActive);
            __builder.AddAttribute(12, "ClearFilter", (Func<Task>)ClearFilter);
            __builder.CloseComponent();
        }
    }
}
