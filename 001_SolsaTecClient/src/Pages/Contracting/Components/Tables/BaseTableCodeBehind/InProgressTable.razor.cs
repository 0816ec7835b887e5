/*
 * Holds the logic behind the in-progress contracts grid. It keeps only contracts whose current
 * status is one of five in-progress types, narrows them by a free-text search, and hands the
 * result to the view as FilteredContracts. OnParametersSet rebuilds the status set and re-runs the
 * search every time the parent passes parameters, so FilteredContracts follows the latest list and
 * search text. A row click sends the contract's detail id to the navigation service together with
 * the current search, page and sort. GetFilteredList applies the same two filters statically,
 * without a component instance.
 */
using Microsoft.AspNetCore.Components;
using SolsaTec.Client.Services;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Enums.ContractingEnums;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind
{
    public class InProgressTableBase : ComponentBase
    {
        [Inject]
        private IContractingNavService ContractingNavService {get; set;}
    
        [EditorRequired]
        [Parameter]
        public IEnumerable<ContractStatus> ContractStatusList {get; set;} = Enumerable.Empty<ContractStatus>();
        
        private HashSet<ContractStatus> _inProgressContractsHashSet;
        internal List<ContractStatus> FilteredContracts;
        private string _searchValue;

        [Parameter]
        public string SearchValue{get; set;}

        internal int ActivePage;

        [Parameter]
        public int CurrentPage { get; set; }

        /// <summary>
        /// ActiveSort backs CurrentSort, so a sort set through the parameter and the one kept here
        /// are the same object. It starts as Status descending.
        /// </summary>
        internal GridSort ActiveSort = new GridSort("Status", SortOrientation.Descending);

        [Parameter]
        public GridSort CurrentSort
        {
            get => ActiveSort;
            set => ActiveSort = value;
        }

        /// <summary>
        /// Select is lazy, so each Contains call enumerates the five-value projection again.
        /// </summary>
        private static readonly IEnumerable<int> InProgressFilterItems = new List<ContractStatusType>() {
            ContractStatusType.Review, 
            ContractStatusType.NIGO,
            ContractStatusType.CarrierNIGO,
            ContractStatusType.AwaitingStatus,
            ContractStatusType.Received
        }.Select(x => x.Value);

        protected override void OnParametersSet()
        {
            // A parent that passes a null CurrentSort clears ActiveSort through the setter, and
            // this step puts the default back.
            if (ActiveSort is null)
            {
                ActiveSort = new GridSort("Status", SortOrientation.Descending);
            }

            // ToHashSet collapses duplicates as ContractStatus equality judges them, and the
            // resulting order is not guaranteed to follow ContractStatusList.
            _inProgressContractsHashSet = ContractStatusList.Where(x => InProgressFilterItems.Contains(x.CurrentStatus.Value)).ToHashSet();
            _searchValue = SearchValue;
            SearchValueChanged();
        }

        internal async Task RowClickEvent(ContractStatus tableRowClickEventArgs)
        {
            await ContractingNavService.NavigateToDetail(GridType.InProgress, SearchValue, tableRowClickEventArgs.ContractDetailId, ActivePage, ActiveSort);
        }

        private void SearchValueChanged()
        {
            // A null or empty search skips FilterContracts and shows every in-progress contract.
            if(!string.IsNullOrEmpty(_searchValue))
            {
                FilteredContracts = FilterContracts(_inProgressContractsHashSet, _searchValue);
            }
            else
            {
                FilteredContracts = _inProgressContractsHashSet.ToList();
            }
        }

        /// <summary>
        /// A contract matches when any listed text field or formatted date contains searchValue,
        /// ignoring case; for example, a search for abc keeps a row whose CarrierName is XABCX.
        /// Null text fields count as empty, while a nullable date or status matches only when it is
        /// present. Dates are formatted with ToShortDateString in the current culture, so a search
        /// must follow that format.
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
                      || (x.EffectiveDate?.ToShortDateString())?.Contains(searchValue, System.StringComparison.OrdinalIgnoreCase) == true
                      || (x.TerminatedDate?.ToShortDateString())?.Contains(searchValue, System.StringComparison.OrdinalIgnoreCase) == true
                      ).ToList();
        
        /// <summary>
        /// Unlike the instance path, this always applies the search. An empty searchValue keeps
        /// every in-progress row, because every string contains the empty string, while a null one
        /// makes string.Contains throw.
        /// </summary>
        internal static List<ContractStatus> GetFilteredList(IEnumerable<ContractStatus> contracts, string searchValue)
            => FilterContracts(contracts.Where(x => InProgressFilterItems.Contains(x.CurrentStatus.Value)).ToHashSet(), searchValue);
    }
}
