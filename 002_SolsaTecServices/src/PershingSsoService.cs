/*
 * Asks the gateway's pershingsso endpoint for an SSO response and passes the caller's request text
 * as a query value. If the call raises AccessTokenNotAvailableException, the caller gets an empty
 * SsoResponseDTO instead of null or an exception.
 */
using AldaLorApiGateway.DTO;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolsaTec.Services
{
    public class PershingSsoService : IPershingSsoService
    {
        public HttpClient _Http { get; }

        public PershingSsoService(HttpClient http)
        {
            _Http = http;
        }

        public async Task<SsoResponseDTO> GetTokenAsync(string request = "")
        {
            try
            {
                // The request value is inserted without escaping, so the default empty string
                // makes the URL end in "request=".
                return await _Http.GetFromJsonAsync<SsoResponseDTO>($"{_Http.BaseAddress}/sso/pershingsso?request={request}");
            }
            catch (AccessTokenNotAvailableException)
            {
                return new SsoResponseDTO();
            }
        }
    }
}
