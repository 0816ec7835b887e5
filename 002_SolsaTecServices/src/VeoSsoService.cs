/*
 * Requests a VEO single sign-on response from the v2veosso endpoint for a request value, with an
 * optional session target and reference id. When no access token is available it starts the login
 * redirect and returns an empty response.
 */
using AldaLorApiGateway.DTO;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolsaTec.Services
{
    public class VeoSsoService : IVeoSsoService
    {
        public HttpClient _Http { get; }

        public VeoSsoService(HttpClient http)
        {
            _Http = http;
        }

        public async Task<SsoResponseDTO> GetVeoTokenAsync(string request, string sessiontarget = "", string referenceid = "")
        {
            try
            {
                // Each value is escaped with Uri.EscapeDataString, and null becomes an empty
                // string, so all three parameters always appear in the query.
                var url = $"{_Http.BaseAddress}/v2veosso?" +
                    $"request={Uri.EscapeDataString(request ?? "")}&sessiontarget={Uri.EscapeDataString(sessiontarget ?? "")}&referenceid={Uri.EscapeDataString(referenceid ?? "")}";
                return await _Http.GetFromJsonAsync<SsoResponseDTO>(url);
            }
            catch (AccessTokenNotAvailableException ex)
            {
                ex.Redirect();
                return new SsoResponseDTO();
            }
        }
    }
}
