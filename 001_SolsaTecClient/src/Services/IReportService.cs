/*
 * Declares the report lists, each returned read-only: inforce cases and pending cases for a line
 * of business, and pending and active contracts. Each kind comes in three scopes: the wholesaler's
 * whole set, a subshop chosen by contact id, or an agent chosen by contact id.
 */
using SolsaTec.Shared;
using SolsaTec.Shared.OpenApiClients.Policies;

namespace SolsaTec.Client.Services;

public interface IReportService
{
    /// <summary>
    /// Only the inforce case lists take a start and end date; the pending and contract lists have
    /// no date range.
    /// </summary>
    Task<IReadOnlyList<InforceCase>> ListInforceCasesForWholesalerAsync(LineOfBusinessType lineOfBusiness, DateTime startDate, DateTime endDate);
    Task<IReadOnlyList<InforceCase>> ListInforceCasesForAgentAsync(LineOfBusinessType lineOfBusiness, Guid agentContactId, DateTime startDate, DateTime endDate);
    Task<IReadOnlyList<InforceCase>> ListInforceCasesForSubshopAsync(LineOfBusinessType lineOfBusiness, Guid subshopContactId, DateTime startDate, DateTime endDate);
    Task<IReadOnlyList<PendingCase>> ListPendingCasesForWholesalerAsync(LineOfBusinessType lineOfBusiness);
    Task<IReadOnlyList<PendingCase>> ListPendingCasesForSubshopAsync(LineOfBusinessType lineOfBusiness, Guid subshopContactId);
    Task<IReadOnlyList<PendingCase>> ListPendingCasesForAgentAsync(LineOfBusinessType lineOfBusiness, Guid agentContactId);
    Task<IReadOnlyList<PendingContract>> ListPendingContractsForWholesalerAsync();
    Task<IReadOnlyList<PendingContract>> ListPendingContractsForSubshopAsync(Guid subshopContactId);
    Task<IReadOnlyList<PendingContract>> ListPendingContractsForAgentAsync(Guid agentContactId);
    Task<IReadOnlyList<ActiveContract>> ListActiveContractsForWholesalerAsync();
    Task<IReadOnlyList<ActiveContract>> ListActiveContractsForSubshopAsync(Guid subshopContactId);
    Task<IReadOnlyList<ActiveContract>> ListActiveContractsForAgentAsync(Guid agentContactId);
}
