/*
 * Fetches the important update cards as JSON through an injected HttpClient, turning a missing
 * sign-in token into a null result.
 */
using SolsaTec.Shared;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System.Net.Http.Json;

namespace SolsaTec.Services;

public class ImportantUpdatesService : IImportantUpdatesService
{
    private readonly HttpClient _httpClient;

    public ImportantUpdatesService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }
    public async Task<IEnumerable<CardDocument>> GetImportantUpdates()
    {
        try
        {
            // Requests the base address itself, so the injected client must already point at the
            // updates endpoint.
            return await _httpClient.GetFromJsonAsync<List<CardDocument>>($"{_httpClient.BaseAddress}");
        }
        catch (AccessTokenNotAvailableException)
        {
            // Callers get null, not an empty list, when no token is available.
            return null;
        }
    }
}
