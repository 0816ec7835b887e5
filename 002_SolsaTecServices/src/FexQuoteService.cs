/*
 * Fetches final-expense carrier links from the gateway over an injected HttpClient, deserializing
 * the JSON array into a read-only list.
 */
using BIApiGateway.DTO.SalesTools;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolsaTec.Services
{
    public class FexQuoteService : IFexQuoteService
    {
        private readonly HttpClient _httpClient;

        public FexQuoteService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IReadOnlyList<FexCarrierLinkDto>> ListCarrierLinks()
        {
            // The relative path resolves against the client's BaseAddress, and a non-success
            // status throws HttpRequestException.
            return await _httpClient.GetFromJsonAsync<FexCarrierLinkDto[]>("Fex/Carriers");
        }
    }
}
