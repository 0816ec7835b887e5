/*
 * Wraps the policy API client for reports, always passing the wholesaler from the client
 * configuration and, for the agent and subshop variants, that contact's id. Case lists pick the
 * annuity or life endpoint from the line of business; contract lists have a single endpoint per
 * scope. Every result is turned into an IReadOnlyList. Inforce cases take a date range, while
 * pending cases and contracts take none. The injected HttpClient is not used by any method here.
 */
using SolsaTec.Shared;
using SolsaTec.Shared.OpenApiClients.Policies;
using SolsaTec.Shared.Services;

namespace SolsaTec.Client.Services;

public class ReportService : IReportService
{
    private readonly HttpClient _httpClient;
    private readonly IPolicyClient _policyClient;
    private readonly IClientConfigurationService _clientConfigurationService;

    public ReportService(HttpClient httpClient, IPolicyClient policyClient, IClientConfigurationService clientConfigurationService)
    {
        _httpClient = httpClient;
        _policyClient = policyClient;
        _clientConfigurationService = clientConfigurationService;
    }

    /// <summary>
    /// The configured string is parsed on each access, so it always reflects the current
    /// configuration; a value that is not a GUID throws FormatException.
    /// </summary>
    public Guid CurrentWholesalerId => Guid.Parse(_clientConfigurationService.ClientConfiguration.WholesalerId);

    /// <summary>
    /// The switch chooses which client call to start and the result is awaited. Any line of
    /// business other than Annuity or Life throws ArgumentOutOfRangeException before a request is
    /// made. Because the method is async, the exception reaches the caller when it awaits the
    /// returned task.
    /// </summary>
    public async Task<IReadOnlyList<InforceCase>> ListInforceCasesForWholesalerAsync(LineOfBusinessType lineOfBusiness, DateTime startDate, DateTime endDate)
        => (await (lineOfBusiness switch
        {
            LineOfBusinessType.Annuity => _policyClient.ListInforceAnnuityCasesForWholesalerAsync(CurrentWholesalerId, startDate, endDate),
            LineOfBusinessType.Life => _policyClient.ListInforceLifeCasesForWholesalerAsync(CurrentWholesalerId, startDate, endDate),
            _ => throw new ArgumentOutOfRangeException(nameof(lineOfBusiness)),
        })).AsReadOnlyList();

    /// <summary>
    /// Same selection as the wholesaler variant, with agentContactId added: Life with an agent id
    /// calls ListInforceLifeCasesForAgentAsync with the wholesaler, the agent and the date range.
    /// </summary>
    public async Task<IReadOnlyList<InforceCase>> ListInforceCasesForAgentAsync(LineOfBusinessType lineOfBusiness, Guid agentContactId, DateTime startDate, DateTime endDate)
        => (await (lineOfBusiness switch
        {
            LineOfBusinessType.Annuity => _policyClient.ListInforceAnnuityCasesForAgentAsync(CurrentWholesalerId, agentContactId, startDate, endDate),
            LineOfBusinessType.Life => _policyClient.ListInforceLifeCasesForAgentAsync(CurrentWholesalerId, agentContactId, startDate, endDate),
            _ => throw new ArgumentOutOfRangeException(nameof(lineOfBusiness)),
        })).AsReadOnlyList();

    /// <summary>
    /// Subshop variant: subshopContactId is passed in the agent's position, alongside the same date
    /// range.
    /// </summary>
    public async Task<IReadOnlyList<InforceCase>> ListInforceCasesForSubshopAsync(LineOfBusinessType lineOfBusiness, Guid subshopContactId, DateTime startDate, DateTime endDate)
        => (await (lineOfBusiness switch
        {
            LineOfBusinessType.Annuity => _policyClient.ListInforceAnnuityCasesForSubshopAsync(CurrentWholesalerId, subshopContactId, startDate, endDate),
            LineOfBusinessType.Life => _policyClient.ListInforceLifeCasesForSubshopAsync(CurrentWholesalerId, subshopContactId, startDate, endDate),
            _ => throw new ArgumentOutOfRangeException(nameof(lineOfBusiness)),
        })).AsReadOnlyList();

    /// <summary>
    /// Pending cases take no date range; the server decides which cases count as pending.
    /// </summary>
    public async Task<IReadOnlyList<PendingCase>> ListPendingCasesForWholesalerAsync(LineOfBusinessType lineOfBusiness)
        => (await (lineOfBusiness switch
            {
                LineOfBusinessType.Annuity => _policyClient.ListPendingAnnuityCasesForWholesalerAsync(CurrentWholesalerId),
                LineOfBusinessType.Life => _policyClient.ListPendingLifeCasesForWholesalerAsync(CurrentWholesalerId),
                _ => throw new ArgumentOutOfRangeException(nameof(lineOfBusiness)),
            })).AsReadOnlyList();

    /// <summary>
    /// Scoped to a single subshop contact in the current wholesaler, with the same Annuity or Life
    /// split.
    /// </summary>
    public async Task<IReadOnlyList<PendingCase>> ListPendingCasesForSubshopAsync(LineOfBusinessType lineOfBusiness, Guid subshopContactId)
        => (await (lineOfBusiness switch
        {
            LineOfBusinessType.Annuity => _policyClient.ListPendingAnnuityCasesForSubshopAsync(CurrentWholesalerId, subshopContactId),
            LineOfBusinessType.Life => _policyClient.ListPendingLifeCasesForSubshopAsync(CurrentWholesalerId, subshopContactId),
            _ => throw new ArgumentOutOfRangeException(nameof(lineOfBusiness)),
        })).AsReadOnlyList();

    public async Task<IReadOnlyList<PendingCase>> ListPendingCasesForAgentAsync(LineOfBusinessType lineOfBusiness, Guid agentContactId)
        => (await (lineOfBusiness switch
        {
            LineOfBusinessType.Annuity => _policyClient.ListPendingAnnuityCasesForAgentAsync(CurrentWholesalerId, agentContactId),
            LineOfBusinessType.Life => _policyClient.ListPendingLifeCasesForAgentAsync(CurrentWholesalerId, agentContactId),
            _ => throw new ArgumentOutOfRangeException(nameof(lineOfBusiness)),
        })).AsReadOnlyList();

    /// <summary>
    /// Contracts are not split by line of business, so there is no switch and no
    /// ArgumentOutOfRangeException path.
    /// </summary>
    public async Task<IReadOnlyList<PendingContract>> ListPendingContractsForWholesalerAsync()
            => (await _policyClient.ListPendingContractsForWholesalerAsync(CurrentWholesalerId)).AsReadOnlyList();

    public async Task<IReadOnlyList<PendingContract>> ListPendingContractsForSubshopAsync(Guid subshopContactId)
        => (await _policyClient.ListPendingContractsForSubshopAsync(CurrentWholesalerId, subshopContactId)).AsReadOnlyList();

    public async Task<IReadOnlyList<PendingContract>> ListPendingContractsForAgentAsync(Guid agentContactId)
        => (await _policyClient.ListPendingContractsForAgentAsync(CurrentWholesalerId, agentContactId)).AsReadOnlyList();

    /// <summary>
    /// Active contracts follow the same wholesaler, subshop and agent pattern as the pending ones.
    /// </summary>
    public async Task<IReadOnlyList<ActiveContract>> ListActiveContractsForWholesalerAsync()
        => (await _policyClient.ListActiveContractsForWholesalerAsync(CurrentWholesalerId)).AsReadOnlyList();

    public async Task<IReadOnlyList<ActiveContract>> ListActiveContractsForSubshopAsync(Guid subshopContactId)
        => (await _policyClient.ListActiveContractsForSubshopAsync(CurrentWholesalerId, subshopContactId)).AsReadOnlyList();

    /// <summary>
    /// The agent contact id is forwarded unchanged; the client call decides what an unknown or
    /// empty id returns.
    /// </summary>
    public async Task<IReadOnlyList<ActiveContract>> ListActiveContractsForAgentAsync(Guid agentContactId)
        => (await _policyClient.ListActiveContractsForAgentAsync(CurrentWholesalerId, agentContactId)).AsReadOnlyList();
}
