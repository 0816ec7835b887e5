/*
 * Each move to a contract detail saves the list state under the key Contract-List-{gridId}, taking
 * gridId from the guid provider. That id goes into the detail address, so it can be handed back to
 * NavigateToList, which only builds the list address from it.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using SolsaTec.Shared;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;

namespace SolsaTec.Client.Services
{
    /// <summary>
    /// Moves between the contract list and a contract, keeping the list's grid, search, page and sort in local storage.
    /// </summary>
    public class ContractingNavService : IContractingNavService
    {
        private readonly ILocalStorageService _localStorage;
        private readonly NavigationManager _navigationManager;
        private readonly IGuidProvider _guidProvider;

        public ContractingNavService(ILocalStorageService localStorage, NavigationManager navigationManager, IGuidProvider guidProvider)
        {
            _localStorage = localStorage;
            _navigationManager = navigationManager;
            _guidProvider = guidProvider;
        }

        public async Task NavigateToDetail(GridType grid, string search, Guid contractDetailId, int page, GridSort sort)
        {
            // A new id per visit gives each detail visit its own storage entry, and nothing here
            // removes old entries.
            var gridId = _guidProvider.NewGuid();
            await _localStorage.SetItemAsync($"Contract-List-{gridId}",
                new TableFilterState { Grid = grid, Search = search, CurrentPage = page, CurrentSort = sort });
            // Navigation waits until the save has completed, so the entry is written before the
            // detail address loads.
            _navigationManager.NavigateTo($"/contracting/contract-status-details?gridid={gridId}&contractDetailId={contractDetailId}");
        }

        public void NavigateToList(Guid gridId) => _navigationManager.NavigateTo($"/contracting/contract-status-list?gridid={gridId}");
    }
}
