/*
 * Fetches single sign-on tokens from endpoints under the injected HttpClient's base address and
 * wraps them in small response objects. The IPipeline and Firelight calls return the response body
 * as Token on a success status, or as ErrorMessage on 422 Unprocessable Entity. For any other
 * status, or when no access token is available, they return an object with both fields null. The
 * Winflex and Ensight calls catch every exception and fall back to an empty string or a new
 * EnsightResponse.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolsaTec.Client.Services
{
    public class SSOHttpClient : ISSOHttpClient
    {
        public HttpClient _Http { get; }
        public SSOHttpClient(HttpClient http)
        {
            _Http = http;
        }
       
        public async Task<GetIPipelineTokenResponse> GetIPipelineTokenAsync(string gaid = null)
        {
            try
            {
                // With gaid "abc" the request goes to "{base}/IPipeline/abc". A null or empty gaid
                // requests "{base}/IPipeline".
                var uri = !string.IsNullOrEmpty(gaid) 
                    ? $"{_Http.BaseAddress}/IPipeline/{gaid}" 
                    : $"{_Http.BaseAddress}/IPipeline";

                // The using declaration disposes the response when the method returns, after the
                // body has been read.
                using var response = await _Http.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    return new GetIPipelineTokenResponse
                    {
                        Token = await response.Content.ReadAsStringAsync()
                    };
                }
                
                // A 422 body is passed back as text, so the caller can show the server's reason
                // rather than a bare failure.
                if (response.StatusCode == HttpStatusCode.UnprocessableEntity)
                {
                    return new GetIPipelineTokenResponse
                    {
                        ErrorMessage = await response.Content.ReadAsStringAsync()
                    };
                }
            }
            catch (AccessTokenNotAvailableException)
            {
                // Suppress the Exception.
            }
            
            // Reached for other error statuses or after the suppressed token exception, with Token
            // and ErrorMessage both null.
            return new GetIPipelineTokenResponse();
        }

        public async Task<string> GetWinflexTokenAsync()
        {
            try
            {
                // GetStringAsync throws on a non-success status, so HTTP errors and token failures
                // both end up as an empty string here.
                return await _Http.GetStringAsync($"{_Http.BaseAddress}" + "/winflex");
            }
            catch
            {
                return string.Empty;
            }
        }

        public async Task<SolsaTec.Shared.EnsightResponse> GetEnsightTokenUrlAsync(string product)
        {
            try
            {
                // A JSON body of null yields a fresh EnsightResponse, so callers never receive
                // null.
                return await _Http.GetFromJsonAsync<SolsaTec.Shared.EnsightResponse>(
                    _Http.BaseAddress + "/Ensight/" + product
                ) ?? new ();
            }
            catch
            {
                return new ();
            }
        }

        public async Task<GetFirelightTokenResponse> GetFirelightTokenAsync()
        {
            // Get the Firelight single sign on token
            try
            {
                var responseMessage = await _Http.GetAsync($"{_Http.BaseAddress}/Firelight");
                if (responseMessage.IsSuccessStatusCode)
                {
                    return new GetFirelightTokenResponse
                    {
                        Token = await responseMessage.Content.ReadAsStringAsync()
                    };
                }

                if (responseMessage.StatusCode == HttpStatusCode.UnprocessableEntity)
                {
                    return new GetFirelightTokenResponse
                    {
                        ErrorMessage = await responseMessage.Content.ReadAsStringAsync()
                    };
                }
            }
            catch (AccessTokenNotAvailableException)
            {
                // Suppress the Exception.
            }

            return new GetFirelightTokenResponse();
        }

        /// <summary>
        /// Uses the same status handling as the parameterless overload, but the path is scoped to
        /// the given wholesaler and role.
        /// </summary>
        public async Task<GetFirelightTokenResponse> GetFirelightTokenAsync(string wholesalerId, string role)
        {
            // Get the Firelight single sign on token
            try
            {
                var responseMessage = await _Http.GetAsync($"{_Http.BaseAddress}/Wholesalers/{wholesalerId}/Firelight/{role}");
                if (responseMessage.IsSuccessStatusCode)
                {
                    return new GetFirelightTokenResponse
                    {
                        Token = await responseMessage.Content.ReadAsStringAsync()
                    };
                }

                if (responseMessage.StatusCode == HttpStatusCode.UnprocessableEntity)
                {
                    return new GetFirelightTokenResponse
                    {
                        ErrorMessage = await responseMessage.Content.ReadAsStringAsync()
                    };
                }
            }
            catch (AccessTokenNotAvailableException)
            {
                // Suppress the Exception.
            }

            return new GetFirelightTokenResponse();
        }
    }

    /// <summary>
    /// The methods above set at most one of these fields. Both null means no usable result and no
    /// server message.
    /// </summary>
    public class GetFirelightTokenResponse
    {
        public string Token { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class GetIPipelineTokenResponse
    {
        public string Token { get; set; }
        public string ErrorMessage { get; set; }
    }

}
