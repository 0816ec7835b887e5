/*
 * Fetches a Schwab single sign-on response from the schwabsso endpoint on the client's base
 * address, with an optional session target as a query parameter. An empty response object is
 * returned when no access token can be obtained.
 */
using AldaLorApiGateway.DTO;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolsaTec.Services
{
    public class SchwabSsoService : ISchwabSsoService
    {
        public HttpClient _Http { get; }

        public SchwabSsoService(HttpClient http)
        {
            _Http = http;
        }

        public async Task<SsoResponseDTO> GetSchwabTokenAsync(string sessiontarget = "") 
        {
            try
            {
                // sessiontarget is placed into the query as given. With the default empty string
                // the URL ends in "sessiontarget=".
                return await _Http.GetFromJsonAsync<SsoResponseDTO>($"{_Http.BaseAddress}/schwabsso?" +
                    $"sessiontarget={sessiontarget}");
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return new SsoResponseDTO();
            }
        }
    }

}
