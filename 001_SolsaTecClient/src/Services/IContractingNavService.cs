/*
 * Declares moving to a contract's detail with the list state kept, and moving back to the list by
 * grid id.
 */
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Enums.ContractingEnums;

namespace SolsaTec.Client.Services
{
    public interface IContractingNavService
    {
        Task NavigateToDetail(GridType grid, string search, Guid contractDetailId, int page, GridSort sort);

        void NavigateToList(Guid gridId);
    }
}
