/*
 * Creates and removes users through the backend Users and AssociateUsers endpoints. Two
 * CreateNewuserAsync overloads take user DTOs from different gateway namespaces and post them to
 * the same Users route. On success the body is read as text and deserialized with Newtonsoft.Json.
 * When no access token is available, these methods return null or false instead of throwing.
 */
using AldaLorApiGateway.DTO;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolsaTec.Services
{
    public class UserService : IUserService
    {
        private readonly HttpClient _http;

        public UserService(HttpClient http)
        {
            _http = http;
        }
        /// <summary>
        /// Only this overload removes space characters from PrimaryEmail before posting, so "a b"
        /// becomes "ab". A null PrimaryEmail throws NullReferenceException, which the catch below
        /// does not handle.
        /// </summary>
        public async Task<BIApiGateway.DTO.UserManagementUserDTO> CreateNewuserAsync(BIApiGateway.DTO.UserManagementUserDTO userManagementUserDTO)
        {
            try
            {
                userManagementUserDTO.PrimaryEmail = userManagementUserDTO.PrimaryEmail.Replace(" ", "");
                var response = await _http.PostAsJsonAsync(_http.BaseAddress?.ToString() + "/Users", userManagementUserDTO);
                var content = await response.Content.ReadAsStringAsync();
                // A non-success status returns null, and the body read above is discarded.
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<BIApiGateway.DTO.UserManagementUserDTO>(content);
                return null;
            }
            catch (AccessTokenNotAvailableException ex)
            {
                // Redirect starts navigation to sign-in, and the caller still receives null.
                ex.Redirect();
                return null;
            }
        }
        

        public async Task<UserManagementUserDTO> CreateNewuserAsync(UserManagementUserDTO userManagementUserDTO)
        {
            try
            {
                var response = await _http.PostAsJsonAsync(_http.BaseAddress?.ToString() + "/Users", userManagementUserDTO);
                var content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<UserManagementUserDTO>(content);
                return null;
            }
            catch (AccessTokenNotAvailableException ex)
            {
                // Unlike the other overload, this one returns null without starting a redirect.
                return null;
            }
        }

        public async Task<bool> RemoveUserAsync(Guid contactOrUserId)
        {
            try
            {
                // The id is written in Guid's default hyphenated form. The result only reports
                // whether the status code was in the 2xx range.
                var response = await _http.DeleteAsync(_http.BaseAddress?.ToString() + "/Users/" + contactOrUserId.ToString());
                return response.IsSuccessStatusCode;
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return false;
            }
        }
        
        public async Task<bool> RemoveAssociateUserAsync(string userId)
        {
            try
            {
                // userId is appended to the route as given, with no escaping.
                var response = await _http.DeleteAsync(_http.BaseAddress?.ToString() + "/AssociateUsers/" + userId);
                return response.IsSuccessStatusCode;
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return false;
            }
        }
    }
}
