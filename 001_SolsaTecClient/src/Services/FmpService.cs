/*
 * Calls market-data endpoints through the injected HttpClient, whose base address must resolve the
 * relative paths used here. Each method sends one GET and deserializes the JSON body. Symbol lists
 * become repeated Symbol query parameters built by ParameterizeSymbols, with each value
 * URL-encoded.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;

namespace SolsaTec.Client.Services;

public class FmpService : IFmpService
{
    private readonly HttpClient _httpClient;

    public FmpService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<FmpMarketCountdown> RetrieveNextMarketEvent()
    {
        return await _httpClient.GetFromJsonAsync<FmpMarketCountdown>("retrievenextmarketevent");
    }

    public async Task<List<FmpQuoteFull>> RetrieveQuoteFull(IEnumerable<string> symbol)
    {
        var symbols = ParameterizeSymbols(symbol);
        return await _httpClient.GetFromJsonAsync<List<FmpQuoteFull>>($"retrievequotefull?{symbols}");
    }

    public async Task<List<double>> RetrieveChartData(string symbol)
    {
        return await _httpClient.GetFromJsonAsync<List<double>>($"retrievechartdata?Symbol={WebUtility.UrlEncode(symbol)}");
    }

    /// <summary>
    /// For example, ["AAPL", "BRK B"] yields Symbol=AAPL&amp;Symbol=BRK+B. An empty sequence yields
    /// an empty string, so the request becomes just retrievequotefull?.
    /// </summary>
    private static string ParameterizeSymbols(IEnumerable<string> symbols)
    {
        StringBuilder sb = new();
        foreach (var symbol in symbols)
        {
            sb.Append($"Symbol={WebUtility.UrlEncode(symbol)}").Append('&');
        }

        return sb.ToString().TrimEnd('&');
    }
}
