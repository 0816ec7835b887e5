/*
 * Drives the recently inactive contracts grid. Contracts whose current status is one of six
 * inactive types are gathered into a set, optionally narrowed by a case-insensitive text search,
 * and exposed as FilteredContracts for the view. Each parameter update recomputes both steps from
 * ContractStatusList and SearchValue. Clicking a row asks the navigation service to open that
 * contract's detail, passing the recently inactive grid type with the current search, page and
 * sort. GetFilteredList offers the same status-then-search filtering as a static call.
 */
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Linq;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Client.Services;
using System.Threading.Tasks;
using SolsaTec.Shared.Enums.ContractingEnums;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind
{
    public class RecentlyInactiveTableBase : ComponentBase
	{
        [Inject]
        private IContractingNavService ContractingNavService {get; set;}

        [EditorRequired]
        [Parameter]
        public IEnumerable<ContractStatus> ContractStatusList {get; set;} = Enumerable.Empty<ContractStatus>();
        private string _searchValue;

        [Parameter]
        public string SearchValue {get;set;}

        internal int ActivePage;

        /// <summary>
        /// These are the integer Value fields of the status types, because the filter compares them
        /// against CurrentStatus.Value.
        /// </summary>
        private static readonly IEnumerable<int> InactiveFilterItems = new List<ContractStatusType>() {
            ContractStatusType.Withdrawn, 
            ContractStatusType.Terminated, 
            ContractStatusType.Inactive, 
            ContractStatusType.Transferred, 
            ContractStatusType.Declined, 
            ContractStatusType.Released
        }.Select(x => x.Value);
        
        private HashSet<ContractStatus> _recentlyInactiveContractsHashSet;

         /// <summary>
         /// The default sort is Agent Name descending, and CurrentSort reads and writes this same
         /// field.
         /// </summary>
         internal GridSort ActiveSort = new GridSort("Agent Name", SortOrientation.Descending);

        [Parameter]
        public GridSort CurrentSort
        {
            get => ActiveSort;
            set => ActiveSort = value;
        }
        internal List<ContractStatus> FilteredContracts;

        [Parameter]
        public int CurrentPage { get; set; }

        protected override void OnParametersSet()
        {
            // This restores the default when the parent has set CurrentSort to null.
            if (ActiveSort is null)
            {
                ActiveSort = new GridSort("Agent Name", SortOrientation.Descending);
            }

            // The set is rebuilt from scratch on each parameter update, so a contract that leaves
            // the inactive statuses drops out on the next update.
            _recentlyInactiveContractsHashSet = ContractStatusList.Where(x => InactiveFilterItems.Contains(x.CurrentStatus.Value)).ToHashSet();
            _searchValue = SearchValue;
            SearchValueChanged();
        }

        internal async Task RowClickEvent(ContractStatus tableRowClickEventArgs)
        {
            // ActivePage and ActiveSort are passed along, so the detail navigation receives the
            // grid state in place at the moment of the click.
            await ContractingNavService.NavigateToDetail(GridType.RecentlyInactive, SearchValue, tableRowClickEventArgs.ContractDetailId, ActivePage, ActiveSort);
        }

        private void SearchValueChanged()
        {
            // A null or empty SearchValue leaves the whole inactive set in place.
            if(!string.IsNullOrEmpty(_searchValue))
            {
                FilteredContracts = FilterContracts(_recentlyInactiveContractsHashSet, _searchValue);

            }
            else
            {
                FilteredContracts = _recentlyInactiveContractsHashSet.ToList();
            }

        }

        /// <summary>
        /// A row survives when any field contains searchValue, ignoring case; for example, a search
        /// for 12 keeps a row whose AgentNumber is A1234. Null text fields are treated as empty
        /// strings, so they never match a non-empty search.
        /// </summary>
        private static List<ContractStatus> FilterContracts(HashSet<ContractStatus> contracts, string searchValue)
            => contracts.Where(x =>
                      (x.AgentName ?? string.Empty).Contains(searchValue, System.StringComparison.OrdinalIgnoreCase)
                      || (x.ContractedAsName ?? string.Empty).Contains(searchValue, System.StringComparison.OrdinalIgnoreCase)
                      || (x.CarrierName ?? string.Empty).Contains(searchValue, System.StringComparison.OrdinalIgnoreCase)
                      || (x.CurrentStatus?.Name)?.Contains(searchValue, System.StringComparison.OrdinalIgnoreCase) == true
                      || x.StatusDate.ToShortDateString().Contains(searchValue, System.StringComparison.OrdinalIgnoreCase)
                      || (x.LineOfBusiness ?? string.Empty).Contains(searchValue, System.StringComparison.OrdinalIgnoreCase)
                      || (x.Npn ?? string.Empty).Contains(searchValue, System.StringComparison.OrdinalIgnoreCase)
                      || (x.AgentNumber ?? string.Empty).Contains(searchValue, System.StringComparison.OrdinalIgnoreCase)
                      || (x.ImmediateUpline ?? string.Empty).Contains(searchValue, System.StringComparison.OrdinalIgnoreCase)
                      || (x.Level ?? string.Empty).Contains(searchValue, System.StringComparison.OrdinalIgnoreCase)
                      || (x.ContractType ?? string.Empty).Contains(searchValue, System.StringComparison.OrdinalIgnoreCase)
                      || x.EffectiveDate?.ToShortDateString().Contains(searchValue, System.StringComparison.OrdinalIgnoreCase) == true
                      || x.TerminatedDate?.ToShortDateString().Contains(searchValue, System.StringComparison.OrdinalIgnoreCase) == true
                      ).ToList();
        
        /// <summary>
        /// Unlike the instance path, this always applies the search. An empty searchValue matches
        /// every inactive row, while a null one makes string.Contains throw.
        /// </summary>
        internal static List<ContractStatus> GetFilteredList(IEnumerable<ContractStatus> contracts, string searchValue)
            => FilterContracts(contracts.Where(x => InactiveFilterItems.Contains(x.CurrentStatus.Value)).ToHashSet(), searchValue);
    }

}
