/*
 * Looks up a CRM contact by username over HTTP, returning the first match or a placeholder.
 */
using SolsaTec.Client.Services.Interfaces;
using System.Net.Http.Json;

namespace SolsaTec.Client.Services
{
    public class LegacyUserService : ILegacyUserService
    {
        public HttpClient _Http { get; }

        public LegacyUserService(HttpClient http)
        {
            _Http = http;
        }
        public async Task<BICRMService.DTO.CRMContactOdataValueDTO> GetUserInfoAsync(string username)
        {
            try
            {
                List<BICRMService.DTO.CRMContactOdataValueDTO>? contactList = await _Http.GetFromJsonAsync<List<BICRMService.DTO.CRMContactOdataValueDTO>>(_Http.BaseAddress?.ToString() + "/ContactByUsername/" + username);
                // A null or empty list and any thrown exception (network, status or JSON) both
                // yield a placeholder whose email and platform username are the requested
                // username, so callers never get null.
                if(contactList is null || !contactList.Any())
                {
                    return new BICRMService.DTO.CRMContactOdataValueDTO() { emailaddress1 = username, bi_DigitalPlatformUsername = username };
                }
                return contactList.First();
            }
            catch (Exception)
            {
                return new BICRMService.DTO.CRMContactOdataValueDTO() { emailaddress1 = username, bi_DigitalPlatformUsername = username };
            }
        }
    }
}
