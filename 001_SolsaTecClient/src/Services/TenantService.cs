/*
 * Fetches tenants as JSON through the injected HttpClient, requesting only a query string, so the
 * URL resolves against the client's base address.
 */
using System.Net.Http.Json;
using BIApiGateway.DTO;

namespace SolsaTec.Client.Services;

public class TenantService : ITenantService
{
    private readonly HttpClient _httpClient;

    public TenantService(HttpClient httpClient) => _httpClient = httpClient;

    public async Task<IEnumerable<BusinessBuilderTenant>> ListAll(bool includeNonBbWholesalers)
    {
        var result = await _httpClient.GetFromJsonAsync<IEnumerable<BusinessBuilderTenant>>($"?includeNonBbWholesalers={includeNonBbWholesalers}");
        // A JSON null body becomes an empty sequence, so callers never receive null.
        return result ?? Enumerable.Empty<BusinessBuilderTenant>();
    }
    
}
