/*
 * Fetches carrier links as a JSON array from the relative path Fex/Carriers through the injected
 * HttpClient, and returns an empty array instead of null when the body is JSON null.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BIApiGateway.DTO.SalesTools;

namespace SolsaTec.Client.Services;

public class FexQuoteService : IFexQuoteService
{
    private readonly HttpClient _httpClient;

    public FexQuoteService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<IReadOnlyList<FexCarrierLinkDto>> ListCarrierLinks()
    {
        return await _httpClient.GetFromJsonAsync<FexCarrierLinkDto[]>("Fex/Carriers")
            ?? System.Array.Empty<FexCarrierLinkDto>();
    }
}
