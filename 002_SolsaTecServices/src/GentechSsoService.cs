/*
 * Fetches an SSO response from the gentechsso endpoint under the client's base address and writes
 * to the console whether one arrived.
 */
using System.Net.Http.Json;
using System.Text.Json;
using AldaLorApiGateway.DTO;
namespace SolsaTec.Services;
public class GentechSsoService : IGentechSsoService
{
    public HttpClient _Http { get; }

    public GentechSsoService(HttpClient http)
    {
        _Http = http;
    }


    public async Task<SsoResponseDTO> GetTokenAsync(string request = "")
    {
        try
        {
            System.Console.WriteLine("In GetTokenAsync");
            // request is placed into the query as given, with no escaping.
            SsoResponseDTO ssoResponseDto = await _Http.GetFromJsonAsync<SsoResponseDTO>($"{_Http.BaseAddress}/gentechsso?request={request}");
            System.Console.WriteLine("ssoResponseDto: " + (ssoResponseDto is null ? "null" : "received"));
            return ssoResponseDto;
        }
        catch (Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenNotAvailableException)
        {
            // A missing access token yields an empty response; other exceptions propagate.
            return new SsoResponseDTO();
        }
    }
}
