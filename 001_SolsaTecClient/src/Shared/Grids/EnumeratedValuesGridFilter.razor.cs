/*
 * A drop-down filter cell for a Telerik grid column whose choices come from a fixed list of
 * strings. Each parameter set rebuilds the options with an empty key, shown as "(All)", first.
 * Choosing a value writes it into the column's first filter descriptor, and choosing "(All)"
 * clears the filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.DataSource;

#nullable disable
namespace SolsaTec.Client.Shared.Grids;

[Authorize]
public partial class EnumeratedValuesGridFilter
{
    private Dictionary<string, string> _valuesMap;
    private string _selectedItem = _emptySelection;
    /// <summary>
    /// Static, so it is initialized before the instance field above reads it, even though it is
    /// declared later.
    /// </summary>
    private static readonly string _emptySelection = string.Empty;

    [Parameter]
    public FilterCellTemplateContext FilterContext { get; set; }

    [Parameter]
    public IEnumerable<string> Values { get; set; }

    protected override void OnParametersSet()
    {
        // Keys must be unique: a duplicate in Values, or an empty string clashing with the (All)
        // key, makes this constructor throw. When Values is null, only (All) is offered.
        _valuesMap = new Dictionary<string, string>(
            new[] { new KeyValuePair<string, string>(_emptySelection, "(All)") }
                .Concat(Values?.Select(v => KeyValuePair.Create(v, v)) ?? Enumerable.Empty<KeyValuePair<string, string>>()));
    }

    private bool FilterIsActive => _selectedItem != null && _selectedItem != _emptySelection;

    private async Task ApplyFilter()
    {
        // Expects the grid to supply at least one descriptor, with the first being a
        // FilterDescriptor. Only its Value changes, so the operator the grid set is kept.
        var filter = FilterContext.FilterDescriptor.FilterDescriptors.FirstOrDefault() as FilterDescriptor;

        if (FilterIsActive)
        {
            filter.Value = _selectedItem;
            await FilterContext.FilterAsync();
        }
        else
        {
            await FilterContext.ClearFilterAsync();
        }
    }
}
