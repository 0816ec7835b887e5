/*
 * Keeps only the contract rows whose status is Active or JustInTime and narrows them by free-text
 * search for display. On each parameter update, OnParametersSet restores the default sort if it is
 * null, rebuilds the active set from ContractStatusList and reruns the search into
 * FilteredContracts. RowClickEvent hands the clicked row's detail id, together with the search
 * text, page and sort, to the navigation service. GetFilteredList applies the same two filters to
 * any list without touching component state.
 */
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.CacheManagers;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SolsaTec.Shared.Components.DynamicForms.Filters;
using Microsoft.Extensions.Logging;


namespace SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind;

public class ActiveContractsTableBase : ComponentBase
{
    /// <summary>
    /// Rebuilt from ContractStatusList on every parameter set, so it only ever holds rows whose
    /// status value is in ActiveFilterItems.
    /// </summary>
    private HashSet<ContractStatus> _activeContractsHashSet;
    /// <summary>
    /// Equals the whole active set when the search text is null or empty; otherwise it holds only
    /// the matching rows.
    /// </summary>
    internal List<ContractStatus> FilteredContracts;
    private string _searchValue;
    /// <summary>
    /// Never assigned in this class, so it stays 0 unless other code sets it before a row is
    /// clicked.
    /// </summary>
    internal int ActivePage;

    /// <summary>
    /// A row counts as active when CurrentStatus.Value equals the value of either of these two
    /// status types.
    /// </summary>
    private static readonly IEnumerable<int> ActiveFilterItems =
        new List<ContractStatusType>()
        {
            ContractStatusType.Active,
            ContractStatusType.JustInTime
        }.Select(x => x.Value);


    [Inject] private IContractingNavService ContractingNavService { get; set; }

    [EditorRequired] [Parameter] public IEnumerable<ContractStatus> ContractStatusList { get; set; } = Enumerable.Empty<ContractStatus>();
    [Parameter] public string SearchValue { get; set; }
    [Parameter] public int CurrentPage { get; set; }
    internal GridSort ActiveSort = new GridSort("Agent Name", SortOrientation.Ascending);

    /// <summary>
    /// Reads and writes ActiveSort directly, so a null passed in here is replaced by the default in
    /// OnParametersSet.
    /// </summary>
    [Parameter]
    public GridSort CurrentSort
    {
        get => ActiveSort;
        set => ActiveSort = value;
    }

    protected override void OnParametersSet()
    {
        ActiveSort ??= new GridSort("Agent Name", SortOrientation.Ascending);

        _activeContractsHashSet = ContractStatusList
            .Where(x => ActiveFilterItems.Contains(x.CurrentStatus.Value)).ToHashSet();
        _searchValue = SearchValue;
        // Must run after the active set is rebuilt, because it filters that set.
        SearchValueChanged();
    }

    internal async Task RowClickEvent(ContractStatus tableRowClickEventArgs)
    {
        await ContractingNavService.NavigateToDetail(GridType.ActiveContracts, SearchValue, tableRowClickEventArgs.ContractDetailId, ActivePage, ActiveSort);
    }
    
    /// <summary>
    /// Strips all whitespace and compares without case, e.g. "Just In Time" becomes "JustInTime"
    /// and gets the class activeStatusText-justintime, while the span keeps the original text. Any
    /// other status returns the default MarkupString, and null throws.
    /// </summary>
    internal MarkupString GetStatusIcon(string contractStatus)
    {
        if (contractStatus == null)
        {
            throw new ArgumentNullException(nameof(contractStatus));
        }

        var check = new string(contractStatus.Where(c => !char.IsWhiteSpace(c)).ToArray());

        return check.Equals("Active", StringComparison.InvariantCultureIgnoreCase)
            || check.Equals("JustInTime", StringComparison.InvariantCultureIgnoreCase)
            ? new MarkupString($"<div class='activeStatusText activeStatusText-{check.ToLower()}'><span>{contractStatus}</span></div>")
            : default;

    }
    private void SearchValueChanged()
    {
        if (!string.IsNullOrEmpty(_searchValue))
        {
            FilteredContracts = FilterContracts(_activeContractsHashSet, _searchValue);
        }
        else
        {
            FilteredContracts = _activeContractsHashSet.ToList();
        }
    }

    /// <summary>
    /// A row matches when any listed field contains the search text, ordinal and case-insensitive.
    /// Null strings count as empty and null dates never match, so "smi" matches AgentName "Smith".
    /// Dates are compared in their current-culture short form.
    /// </summary>
    private static List<ContractStatus> FilterContracts(IEnumerable<ContractStatus> contracts, string searchValue)
    {
        return contracts.Where(x =>
                (x.AgentName ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                (x.ContractedAsName ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                (x.CarrierName ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                (x.CurrentStatus?.Name != null && x.CurrentStatus.Name.Contains(searchValue, StringComparison.OrdinalIgnoreCase)) ||
                (x.StatusDate.ToShortDateString().Contains(searchValue, StringComparison.OrdinalIgnoreCase)) ||
                (x.LineOfBusiness ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                (x.Npn ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                (x.AgentNumber ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                (x.ImmediateUpline ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                (x.Level ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                (x.ContractType ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                (x.EffectiveDate?.ToShortDateString().Contains(searchValue, StringComparison.OrdinalIgnoreCase) == true) ||
                (x.TerminatedDate?.ToShortDateString().Contains(searchValue, StringComparison.OrdinalIgnoreCase) == true))
            .ToList();
    }

    /// <summary>
    /// Does not skip the search for empty text, but every string contains the empty string, so
    /// every active row is kept.
    /// </summary>
    internal static List<ContractStatus> GetFilteredList(
        IEnumerable<ContractStatus> contracts,
        string searchValue)
    {
        return FilterContracts(
            contracts.Where(x => ActiveFilterItems.Contains(x.CurrentStatus.Value)).ToHashSet(),
            searchValue);
    }
}
