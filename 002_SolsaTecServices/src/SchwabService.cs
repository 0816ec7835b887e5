/*
 * Fetches Schwab enrollment-page and SSO data as JSON through the injected HttpClient. Both
 * methods return null when the client cannot get an access token for the request. The two calls
 * share only the client and can run in any order.
 */
using BrokersFinancialApiGateway.DTO;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System.Net.Http.Json;

namespace SolsaTec.Services
{
    public class SchwabService : ISchwabService
    {
        HttpClient _httpClient;

        public SchwabService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<SchwabEnrollmentDTO> RetrieveEnrollmentPage()
        {
            try
            {
                // The path is appended to BaseAddress to form an absolute URI; HTTP error statuses
                // and JSON failures are not caught and reach the caller.
                return await _httpClient.GetFromJsonAsync<SchwabEnrollmentDTO>($"{_httpClient.BaseAddress}/retrieveenrollmentpage");
            }
            catch (AccessTokenNotAvailableException)
            {
                return null;
            }
        }

        public async Task<SchwabSsoDTO> RetrieveSsoParameters()
        {
            try
            {
                return await _httpClient.GetFromJsonAsync<SchwabSsoDTO>($"{_httpClient.BaseAddress}/retrievessoparameters");
            }
            catch (AccessTokenNotAvailableException)
            {
                return null;
            }
        }
    }
}
