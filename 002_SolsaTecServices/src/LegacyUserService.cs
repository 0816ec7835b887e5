/*
 * Looks up a contact by username through the HTTP client's base address. An empty result gives a
 * placeholder contact that uses the username as both its email address and its platform username.
 * If the call raises AccessTokenNotAvailableException, the method returns null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Json;
using SolsaTec.Shared;
using BICRMService.DTO;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace SolsaTec.Services
{
    public class LegacyUserService : ILegacyUserService
    {
        public HttpClient _Http { get; }

        public LegacyUserService(HttpClient http)
        {
            _Http = http;
        }

        public async Task<CRMContactOdataValueDTO> GetUserInfoAsync(string username)
        {
            try
            {
                var results = await _Http.GetFromJsonAsync<List<CRMContactOdataValueDTO>>(_Http.BaseAddress?.ToString() + "/ContactByUsername/" + username);
                if (!results.Any())
                {
                    return new CRMContactOdataValueDTO() 
                    {
                        emailaddress1 = username,
                        bi_DigitalPlatformUsername = username
                    };
                }
                // When several contacts share the username, the first one in the order the service
                // returned is used.
                return results.First();
            }
            catch (AccessTokenNotAvailableException)
            {
                return null;
            }
        }


    }
}
