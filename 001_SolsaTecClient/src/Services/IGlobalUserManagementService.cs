/*
 * Declares fetching the data for the global user management grid.
 */
using SolsaTec.Services;

namespace SolsaTec.Client.Services;

public interface IGlobalUserManagementService
{
    Task<GridDataResult> FetchGridData();
}
