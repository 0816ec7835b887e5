/*
 * Renders a drop-down of every wholesaler role plus an "(All)" entry inside a grid filter cell,
 * followed by a reset button that shows only while a role is picked. Picking a role writes that
 * role's display name into the cell's first filter descriptor as an equality test and asks the
 * grid to filter. Picking "(All)" clears the filter instead. _selectedRole is the shared state:
 * the drop-down's ValueChanged writes it, ApplyRoleFilter reads it, and ClearFilter resets it to
 * the sentinel.
 */
using System.Linq.Expressions;
using SolsaTec.Shared;
using SolsaTec.Shared.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace SolsaTec.Client.Shared.Grids
{
    [Authorize]
    public class RoleGridFilter : ComponentBase
    {
        /// <summary>
        /// Sentinel that stands for "(All)". It is a real non-null key because a Dictionary cannot
        /// hold a null key.
        /// </summary>
        private static readonly WholesalerRole _emptyRoleSelection = unchecked((WholesalerRole)(-1));

        private readonly Dictionary<WholesalerRole?, string> _roleFilterItems = BuildDropDownItems();
        /// <summary>
        /// Starts on the sentinel, so the drop-down first shows "(All)" and the reset button stays
        /// hidden.
        /// </summary>
        private WholesalerRole? _selectedRole = _emptyRoleSelection;

        [Parameter] public FilterCellTemplateContext RoleFilterContext { get; set; } = null!;
        
        /// <summary>
        /// Drives the reset button's visibility. Null and the sentinel both count as no filter.
        /// </summary>
        private bool FilterIsActive => _selectedRole.HasValue && _selectedRole.Value != _emptyRoleSelection;

        private static Dictionary<WholesalerRole?, string> BuildDropDownItems()
        {
            // "(All)" is inserted first so it leads the drop-down list.
            var items = new Dictionary<WholesalerRole?, string> { { _emptyRoleSelection, "(All)" } };
            Enum.GetValues(typeof(WholesalerRole)).OfType<WholesalerRole>().ToList().ForEach(x => items.Add(x, x.GetDisplayName()));
            return items;
        }

        private async Task ApplyRoleFilter()
        {
            // Takes the first descriptor of the cell's filter and edits it in place. The cell must
            // already hold at least one descriptor, or First throws.
            var filter = (FilterDescriptor)RoleFilterContext.FilterDescriptor.FilterDescriptors.First();
            if (_selectedRole.HasValue && _selectedRole.Value != _emptyRoleSelection)
            {
                // The filter compares against the role's display text, not its enum value.
                filter.Value = _selectedRole.Value.GetDisplayName();
                filter.Operator = FilterOperator.IsEqualTo;
                await RoleFilterContext.FilterAsync();
            }
            else
            {
                await RoleFilterContext.ClearFilterAsync();
            }
        }
        
        /// <summary>
        /// Resets the selection before clearing, so the drop-down shows "(All)" again on the next
        /// render.
        /// </summary>
        private async Task ClearFilter()
        {
            _selectedRole = _emptyRoleSelection;
            await RoleFilterContext.ClearFilterAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<TelerikDropDownList<KeyValuePair<WholesalerRole?, string>, WholesalerRole?>>(0);
            __builder.AddAttribute(1, "Data", _roleFilterItems);
            __builder.AddAttribute(2, "TextField", "Value");
            __builder.AddAttribute(3, "ValueField", "Key");
            // ApplyRoleFilter reads _selectedRole, which the ValueChanged callback below keeps in
            // step with the drop-down.
            __builder.AddAttribute(4, "OnChange", EventCallback.Factory.Create<object>(this, ApplyRoleFilter));
            __builder.AddAttribute(5, "Width", "100%");
            __builder.AddAttribute(6, "Value", _selectedRole);
            __builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<WholesalerRole?>(this, (WholesalerRole? value) =>
            {
                _selectedRole = value;
            }));
            __builder.AddAttribute(8, "ValueExpression", (Expression<Func<WholesalerRole?>>)(() => _selectedRole));
            __builder.CloseComponent();
            __builder.AddMarkupContent(9, "\n\n");
            __builder.OpenComponent<GridColumnFilterResetButton>(10);
            __builder.AddAttribute(11, "Visible", FilterIsActive);
            __builder.AddAttribute(12, "ClearFilter", (Func<Task>)ClearFilter);
            __builder.CloseComponent();
        }
    }
}
