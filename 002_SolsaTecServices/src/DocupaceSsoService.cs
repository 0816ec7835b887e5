/*
 * Requests an SSO response from the docupacesso endpoint under the client's base address, sending
 * request and id as escaped query values.
 */
using System.Net.Http.Json;
using AldaLorApiGateway.DTO;

namespace SolsaTec.Services;
public class DocupaceSsoService : IDocupaceSsoService
{
    public HttpClient _Http { get; }

    public DocupaceSsoService(HttpClient http)
    {
        _Http = http;
    }
    public async Task<SsoResponseDTO> GetTokenAsync(string request = "", string id = "")
    {
        try
        {
            Console.WriteLine("In GetTokenAsync");
            // Null arguments become empty strings, so both keys are always sent; a missing access
            // token yields an empty response.
            return await _Http.GetFromJsonAsync<SsoResponseDTO>($"{_Http.BaseAddress}/docupacesso?request={Uri.EscapeDataString(request ?? "")}&id={Uri.EscapeDataString(id ?? "")}");
        }
        catch (Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenNotAvailableException)
        {
            return new SsoResponseDTO();
        }
    }
}
