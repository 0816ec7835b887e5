/*
 * Lists tenants by sending one query-string flag to the injected HttpClient and deserializing the
 * JSON array it returns.
 */
using BIApiGateway.DTO;
using System.Net.Http.Json;

namespace SolsaTec.Services
{
    public class TenantService : ITenantService
    {
        private readonly HttpClient _httpClient;

        public TenantService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }


        public async Task<IEnumerable<BusinessBuilderTenant>> ListAll(bool includeNonBbWholesalers)
        {
            // This relative URI resolves against BaseAddress; the bool formats as True or False.
            return await _httpClient.GetFromJsonAsync<IEnumerable<BusinessBuilderTenant>>($"?includeNonBbWholesalers={includeNonBbWholesalers}");
        }
    }
}
