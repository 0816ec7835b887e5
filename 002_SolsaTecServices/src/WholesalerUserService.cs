/*
 * Adds wholesaler operations on top of the user service: listing users, inviting users and
 * associate users, updating users and associate users, changing a user's role, and creating
 * associate users. It keeps its own reference to the same HttpClient given to the base class.
 * Invite calls deserialize the success body with Newtonsoft.Json and return null otherwise. Update
 * and associate-creation calls return the raw HttpResponseMessage, so callers check the status
 * themselves. A missing access token becomes an empty list, null or false, and only GetUsersAsync
 * starts the login redirect.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace SolsaTec.Services
{
    public class WholesalerUserService : UserService
    {
        private readonly HttpClient _http;

        public WholesalerUserService(HttpClient httpClient) : base(httpClient) 
        {
            _http = httpClient;
        }

        /// <summary>
        /// Returns the full Users list bound to the BIApiGateway DTO. A non-success status makes
        /// GetFromJsonAsync throw, and that exception is not caught here.
        /// </summary>
        public async Task<List<BIApiGateway.DTO.UserManagementUserDTO>> GetUsersAsync()
        {
            try
            {
                return await _http.GetFromJsonAsync<List<BIApiGateway.DTO.UserManagementUserDTO>>(_http.BaseAddress?.ToString() + "/Users");
            }
            catch (AccessTokenNotAvailableException ex)
            {
                ex.Redirect();
                return new List<BIApiGateway.DTO.UserManagementUserDTO>();
            }
        }
        
        /// <summary>
        /// Only ContactId and an email are sent. When clearPrimaryEmail is true the invitation
        /// carries a null Email; otherwise it carries the user's PrimaryEmail as stored, without
        /// the space removal done when creating a user.
        /// </summary>
        public async Task<BIApiGateway.DTO.UserManagementUserDTO> InviteUserAsync(BIApiGateway.DTO.UserManagementUserDTO userManagementUserDTO, bool clearPrimaryEmail = false)
        {
            try
            {
                BIApiGateway.DTO.UserInvitationDTO userInvitationDTO = new BIApiGateway.DTO.UserInvitationDTO();
                userInvitationDTO.ContactId = userManagementUserDTO.ContactId;
                if(clearPrimaryEmail)
                    userInvitationDTO.Email = null;
                else
                    userInvitationDTO.Email = userManagementUserDTO.PrimaryEmail;
                var response = await _http.PostAsJsonAsync(_http.BaseAddress?.ToString() + "/UserInvitations", userInvitationDTO);
                var content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<BIApiGateway.DTO.UserManagementUserDTO>(content);
                else
                    return null;
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike InviteUserAsync, this method posts the whole user DTO instead of a separate
        /// invitation object.
        /// </summary>
        public async Task<BIApiGateway.DTO.UserManagementUserDTO> InviteAssociateUserAsync(BIApiGateway.DTO.UserManagementUserDTO user)
        {
            try
            {
                var response = await _http.PostAsJsonAsync(_http.BaseAddress?.ToString() + "/AssociateUserInvitations", user);
                var content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<BIApiGateway.DTO.UserManagementUserDTO>(content);
                else
                    return null;
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A new DTO is built that holds only the single given role, ContactId and UserName, so no
        /// other field of user is sent. ContactId also forms the route segment. A missing token
        /// yields a null response, not an exception.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateUserAsync(BIApiGateway.DTO.UserManagementUserDTO user, string role)
        {
            try
            {
                var AssociateDTO = new BIApiGateway.DTO.UserManagementUserDTO();
                AssociateDTO.Roles = new[] { role };
                AssociateDTO.ContactId = user.ContactId;
                AssociateDTO.UserName = user.UserName;
                return await _http.PutAsJsonAsync(_http.BaseAddress?.ToString() + "/Users/" + AssociateDTO.ContactId.ToString(), AssociateDTO);
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike UpdateUserAsync, the body carries no ContactId, and the route uses user.UserId as
        /// given.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateAssociateUserAsync(BIApiGateway.DTO.UserManagementUserDTO user, string role)
        {
            try
            {
                var AssociateDTO = new BIApiGateway.DTO.UserManagementUserDTO();
                AssociateDTO.Roles = new[] { role };
                AssociateDTO.UserName = user.UserName;
                return await _http.PutAsJsonAsync(_http.BaseAddress?.ToString() + "/AssociateUsers/" + user.UserId, AssociateDTO);
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return null;
            }
        }

        public async Task<bool> UpdateUserRoleAsync(BIApiGateway.DTO.UserManagementUserDTO userManagementUserDTO, string role)
        {
            try
            {
                // The role is carried in the URL path and the request has no body. The result is
                // true for any 2xx status.
                var response = await _http.PutAsync(_http.BaseAddress?.ToString() + "/Users/" + userManagementUserDTO.ContactId.ToString() + "/Roles/" + role, null);
                return response.IsSuccessStatusCode;
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return false;
            }
        }
        
        public async Task<HttpResponseMessage> CreateNewAssociateUserAsync(CreateAssociateUserModel createAssociateUserModel)
        {
            try
            {
                // Spaces are removed from PrimaryEmail as in user creation, and a null email
                // throws. The raw response is returned whatever its status, and null is returned
                // only when the token is unavailable.
                createAssociateUserModel.PrimaryEmail = createAssociateUserModel.PrimaryEmail.Replace(" ", "");
                var response = await _http.PostAsJsonAsync(_http.BaseAddress?.ToString() + "/AssociateUsers", createAssociateUserModel);
                return response;
            }
            catch (AccessTokenNotAvailableException ex)
            {
                return null;
            }
        }
    }
}
