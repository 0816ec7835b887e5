/*
 * Asks the gateway's redoaksso endpoint for an SSO response and writes a console trace line before
 * and after the call. If the call raises AccessTokenNotAvailableException, the caller gets an
 * empty SsoResponseDTO. Other HTTP or JSON failures pass to the caller.
 */
using AldaLorApiGateway.DTO;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolsaTec.Services
{
    public class RedOakSsoService : IRedOakSsoService
    {
        public HttpClient _Http { get; }

        public RedOakSsoService(HttpClient http)
        {
            _Http = http;
        }

        public async Task<SsoResponseDTO> GetTokenAsync(string request = "")
        {
            try
            {
                Console.WriteLine("In GetTokenAsync");
                // Unlike the Pershing service, this path has no "/sso" segment. The request value
                // goes into the query without escaping.
                var ssoResponseDto = await _Http.GetFromJsonAsync<SsoResponseDTO>($"{_Http.BaseAddress}/redoaksso?request={request}");
                Console.WriteLine("ssoResponseDto received");
                return ssoResponseDto;
            }
            catch (AccessTokenNotAvailableException)
            {
                return new SsoResponseDTO();
            }
        }
    }
}
