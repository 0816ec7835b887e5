/*
 * Wraps two HTTP calls for marketing materials: listing them and fetching one by blob name.
 */
using SolsaTec.Client.Services.Interfaces;
using System.Net.Http.Json;

namespace SolsaTec.Client.Services
{
    public class MarketingService : IMarketingService
    {
        public HttpClient _httpClient { get;}

        public MarketingService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IEnumerable<BIApiGateway.DTO.MarketingMaterialDTO>?> GetMarketingMaterials()
        {
            try
            {
                // Any failure, including a non-success status or unreadable JSON, returns null
                // instead of throwing.
                return await _httpClient.GetFromJsonAsync<IEnumerable<BIApiGateway.DTO.MarketingMaterialDTO>>(
                    $"{_httpClient.BaseAddress}/v2/Materials");
            }
            catch
            {
                return null;
            }
        }

        public async Task<HttpResponseMessage?> GetMarketingMaterial(string blobName)
        {
            try
            {
                // The blob name is URL-escaped. The raw response is returned even for error
                // statuses, and null comes back only when the request itself throws.
                return await _httpClient.GetAsync(
                    $"{_httpClient.BaseAddress}/v2/Material?blobName={Uri.EscapeDataString(blobName)}");
            }
            catch
            {
                return null;
            }
        }
    }
}
