/*
 * Wraps three GET endpoints under the client's base address: the next market event, full quotes
 * for a set of symbols, and chart values for one symbol. Each call deserializes the JSON directly.
 * When an access token cannot be obtained, each call returns an empty object or list instead of
 * throwing, while other errors still propagate.
 */
using System.Text;
using System.Net;
using AldaLorApiGateway.DTO;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System.Net.Http.Json;

namespace SolsaTec.Services;
public class FmpService : IFmpService
{
    public HttpClient _Http { get; }

    public FmpService(HttpClient http)
    {
        _Http = http;
    }

    public async Task<FmpMarketCountdown> RetrieveNextMarketEvent()
    {
        try
        {
            return await _Http.GetFromJsonAsync<FmpMarketCountdown>($"{_Http.BaseAddress}/retrievenextmarketevent");
        }
        catch (AccessTokenNotAvailableException)
        {
            return new FmpMarketCountdown();
        }
    }

    public async Task<List<FmpQuoteFull>> RetrieveQuoteFull(string[] Symbol)
    {
        try
        {
            var parameterizedSymbols = ParameterizeSymbols(Symbol);
            return await _Http.GetFromJsonAsync<List<FmpQuoteFull>>($"{_Http.BaseAddress}/retrievequotefull?{parameterizedSymbols}");
        }
        catch (AccessTokenNotAvailableException)
        {
            return new List<FmpQuoteFull>();
        }
    }

    /// <summary>
    /// Produces repeated Symbol keys, each URL-encoded: ["AAPL","MSFT"] becomes
    /// Symbol=AAPL&amp;Symbol=MSFT, and an empty list gives an empty string.
    /// </summary>
    private string ParameterizeSymbols(IList<string> symbols)
    {
        var queryString = new StringBuilder();

        foreach(var symbol in symbols)
        {
            queryString.Append($"Symbol={WebUtility.UrlEncode(symbol)}").Append("&");
        }

        // Removes the separator left after the last symbol.
        return queryString.ToString().TrimEnd('&');
    }

    public async Task<List<double>> RetrieveChartData(string Symbol)
    {
        try
        {
            return await _Http.GetFromJsonAsync<List<double>>($"{_Http.BaseAddress}/retrievechartdata?Symbol={WebUtility.UrlEncode(Symbol)}");
        }
        catch (AccessTokenNotAvailableException)
        {
            return new List<double>();
        }
    }

}
