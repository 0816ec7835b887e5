/*
 * Builds a link to an external annuity rates site by fetching a key from the API, then appending
 * the user's escaped email and that key to a fixed base URL.
 */
using SolsaTec.Shared;
using SolsaTec.Shared.Services;

using Microsoft.AspNetCore.Components.WebAssembly.Authentication;


namespace SolsaTec.Services;

public class AnnuityRateWatchService : IAnnuityRateWatchService
{
    public HttpClient _Http { get; }

    public AnnuityRateWatchService(HttpClient http) =>
        _Http = http;


    public async Task<string> GetUrlAsync(UserAccount userAccount)
    {
        var key = await GetKeyAsync();
        // The supported user's email takes precedence over the account's own. If both are null, an
        // empty value is sent.
        var email = userAccount.SupportedUser_PrimaryEmail ?? userAccount.PrimaryEmail;
        return _Url + Uri.EscapeDataString(email ?? string.Empty) + "&key=" + key;
    }

    private async Task<string> GetKeyAsync()
    {
        try
        {
            return await _Http.GetStringAsync($"{_Http.BaseAddress}/v2/Key");
        }
        catch (AccessTokenNotAvailableException ex) { ex.Redirect(); return null; }
    }

    private static readonly string _Url = "https://members.annuityratewatch.com/alvanix/?&ptid=";
}
