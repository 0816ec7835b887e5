/*
 * Fetches analytics figures for a date range and a set of lines of business from a web API, one
 * GET per metric, and deserializes each JSON reply into the matching DTO or list. Each public
 * method reads the client configuration and picks the /Direct route when IsDirect() is true, or
 * the plain route otherwise. It then appends a query string and awaits GetFromJsonAsync. All
 * methods except the agent pending count build that query with CreateQueryString. Routes under
 * Agent/ return agent-level figures. A missing access token gives null, and any other failure
 * reaches the caller as an exception.
 */
using System.Net.Http.Json;
using BICommission.DTO;
using BIPolicy.DTO.Models;

using SolsaTec.Shared;
using SolsaTec.Shared.Services;

using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace SolsaTec.Services;
public class AnalyticsService : IAnalyticsService
{
    /// <summary>
    /// Read on every call, so a change to ClientConfiguration changes the route of the next request
    /// without rebuilding the service.
    /// </summary>
    private readonly IClientConfigurationService _clientConfigurationService;

    /// <summary>
    /// Its BaseAddress is the root that every route string is appended to.
    /// </summary>
    public HttpClient _Http { get; }

    public AnalyticsService(HttpClient http, IClientConfigurationService clientConfigurationService)
    {
        _clientConfigurationService = clientConfigurationService;
        _Http = http;
    }

    /// <summary>
    /// Returns a single UniqueProducingAgents object for the range and the chosen lines of
    /// business.
    /// </summary>
    public async Task<UniqueProducingAgents> GetUniqueProducingAgentCount(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        // Only AccessTokenNotAvailableException is caught, and it returns null without starting a
        // login redirect. A non-success status (HttpRequestException) or malformed JSON still
        // reaches the caller, so callers must handle both null and exceptions.
        try
        {
            // IsDirect() is checked per call. True gives
            // BaseAddress/Direct/UniqueProducingAgentCount?query and false drops the Direct
            // segment; both branches use the same query string.
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/UniqueProducingAgentCount?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/UniqueProducingAgentCount?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            // A body holding the JSON literal null also gives null, so null alone does not prove
            // the token was missing.
            return await _Http.GetFromJsonAsync<UniqueProducingAgents>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Same route choice and token handling as above, for one AverageDaysToIssue object rather than
    /// a list.
    /// </summary>
    public async Task<AverageDaysToIssue> GetAverageDaysToIssue(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/AverageDaysToIssue?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/AverageDaysToIssue?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<AverageDaysToIssue>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// The agent-level submitted and issued case-size methods below reuse this AverageCaseSize DTO
    /// on their own Agent/ routes.
    /// </summary>
    public async Task<AverageCaseSize> GetAverageCaseSize(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/AverageCaseSize?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/AverageCaseSize?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<AverageCaseSize>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// An empty JSON array deserializes to an empty list, while a missing token gives null, so
    /// callers can tell no data from no token.
    /// </summary>
    public async Task<List<TopProducts>> GetTopProducts(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/TopProducts?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/TopProducts?{CreateQueryString(startDate, endDate, linesOfBusiness)}";

            return await _Http.GetFromJsonAsync<List<TopProducts>>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Same pattern as TopProducts, returning a list of TopProducers for the range.
    /// </summary>
    public async Task<List<TopProducers>> GetTopProducers(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/TopProducers?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/TopProducers?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<List<TopProducers>>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Returns one SubmittedPremium entry per element of the JSON array; null only on a missing
    /// token or a JSON null body.
    /// </summary>
    public async Task<List<SubmittedPremium>> GetSubmittedPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/SubmittedPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/SubmittedPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<List<SubmittedPremium>>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Mirrors GetSubmittedPremium on the IssuedPremium route and DTO.
    /// </summary>
    public async Task<List<IssuedPremium>> GetIssuedPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/IssuedPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/IssuedPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<List<IssuedPremium>>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Unlike the agent pending count further down, this pending figure is filtered by the date
    /// range as well as by line of business.
    /// </summary>
    public async Task<PendingPremium> GetPendingPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/PendingPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/PendingPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}";

            return await _Http.GetFromJsonAsync<PendingPremium>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }
    /// <summary>
    /// Deserializes the RevenueTotals reply into the shared AnalyticsDTO rather than a
    /// metric-specific type.
    /// </summary>
    public async Task<AnalyticsDTO> GetRevenueTotals(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/RevenueTotals?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/RevenueTotals?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<AnalyticsDTO>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// First of the Agent/ routes. The /Direct choice places Direct before Agent, giving
    /// BaseAddress/Direct/Agent/Anniversary.
    /// </summary>
    public async Task<List<Anniversary>> GetAgentAnniversaryCount(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/Agent/Anniversary?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/Agent/Anniversary?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<List<Anniversary>>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Reuses the AverageDaysToIssue DTO from the non-agent method, but on the Agent/ route.
    /// </summary>
    public async Task<AverageDaysToIssue> GetAgentAverageDaysToIssue(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/Agent/AverageDaysToIssue?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/Agent/AverageDaysToIssue?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<AverageDaysToIssue>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }

    }

    /// <summary>
    /// Agent-level average over submitted cases, returned in the AverageCaseSize shape.
    /// </summary>
    public async Task<AverageCaseSize> GetAgentAverageSubmittedCaseSize(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/Agent/AverageSubmittedCaseSize?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/Agent/AverageSubmittedCaseSize?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<AverageCaseSize>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Same as the submitted variant, on the AverageIssuedCaseSize route.
    /// </summary>
    public async Task<AverageCaseSize> GetAgentAverageIssuedCaseSize(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/Agent/AverageIssuedCaseSize?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/Agent/AverageIssuedCaseSize?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<AverageCaseSize>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Returns a list of CountByCarrier items for issued policies.
    /// </summary>
    public async Task<List<CountByCarrier>> GetAgentIssuedPolicyCount(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/Agent/IssuedPolicyCount?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/Agent/IssuedPolicyCount?{CreateQueryString(startDate, endDate, linesOfBusiness)}";

            return await _Http.GetFromJsonAsync<List<CountByCarrier>>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Same CountByCarrier shape as the issued count, for submitted policies.
    /// </summary>
    public async Task<List<CountByCarrier>> GetAgentSubmittedPolicyCount(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/Agent/SubmittedPolicyCount?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/Agent/SubmittedPolicyCount?{CreateQueryString(startDate, endDate, linesOfBusiness)}";

            return await _Http.GetFromJsonAsync<List<CountByCarrier>>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Agent-level counterpart of GetSubmittedPremium, deserialized into the same DTO list.
    /// </summary>
    public async Task<List<SubmittedPremium>> GetAgentSubmittedPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/Agent/SubmittedPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/Agent/SubmittedPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}";

            return await _Http.GetFromJsonAsync<List<SubmittedPremium>>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Agent-level counterpart of GetIssuedPremium.
    /// </summary>
    public async Task<List<IssuedPremium>> GetAgentIssuedPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/Agent/IssuedPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/Agent/IssuedPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<List<IssuedPremium>>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Takes no dates, so the query carries only the repeated lineOfBusiness pairs. A null list
    /// throws from ConvertAll inside the try, and that exception is not caught.
    /// </summary>
    public async Task<PendingCount> GetAgentPendingPolicyCount(List<string> linesOfBusiness)
    {
        try
        {
            // Same encoding as CreateQueryString, without the date pairs. For example, ["Life"]
            // gives ?lineOfBusiness=Life, and an empty list gives lineOfBusiness= with an empty
            // value.
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/Agent/PendingCount?lineOfBusiness={string.Join("&lineOfBusiness=", linesOfBusiness.ConvertAll(s => Uri.EscapeDataString(s ?? string.Empty)))}"
                : $"{_Http.BaseAddress}/Agent/PendingCount?lineOfBusiness={string.Join("&lineOfBusiness=", linesOfBusiness.ConvertAll(s => Uri.EscapeDataString(s ?? string.Empty)))}";
            return await _Http.GetFromJsonAsync<PendingCount>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Agent-level pending premium, which, unlike the agent pending count, is still bounded by the
    /// date range.
    /// </summary>
    public async Task<PendingPremium> GetAgentPendingPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        try
        {
            var api = _clientConfigurationService.ClientConfiguration.IsDirect()
                ? $"{_Http.BaseAddress}/Direct/Agent/PendingPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}"
                : $"{_Http.BaseAddress}/Agent/PendingPremium?{CreateQueryString(startDate, endDate, linesOfBusiness)}";
            return await _Http.GetFromJsonAsync<PendingPremium>(api);
        }
        catch (AccessTokenNotAvailableException ex) { return null; }
    }

    /// <summary>
    /// Builds the shared query string. For example, lines ["Life", "A&amp;B"] give
    /// startDate=…&amp;endDate=…&amp;lineOfBusiness=Life&amp;lineOfBusiness=A%26B.
    /// </summary>
    private string CreateQueryString(DateTime startDate, DateTime endDate, List<string> linesOfBusiness)
    {
        // Each entry is escaped with Uri.EscapeDataString, so an '&' or '=' inside a name cannot
        // split the pair. A null entry is sent as an empty value.
        var linesOfBusinessQueryString = "lineOfBusiness=" + string.Join("&lineOfBusiness=", linesOfBusiness.ConvertAll(s => Uri.EscapeDataString(s ?? string.Empty)));
        // The yyyy-MM-dd format drops the time of day, so the server only ever sees whole days for
        // both bounds.
        return $"startDate={startDate:yyyy-MM-dd}&endDate={endDate:yyyy-MM-dd}&{linesOfBusinessQueryString}";
    }
}
