/*
 * Manages users and associate users through REST calls relative to the HttpClient base address.
 * Every call runs inside TryOrExceptionDefaultAsync, which turns a missing access token into a
 * chosen default value (false, null or an empty list) and lets other exceptions through. Removal
 * follows a fixed sequence: delete the user, write an audit log entry, then disable notifications
 * if the user no longer belongs to any tenant. The abstract base owns user removal and the helper.
 * WholesalerUserService adds creating, inviting, updating and removing both kinds of users.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BIApiGateway.DTO;
using SolsaTec.Data;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace SolsaTec.Client.Services
{
    public abstract class UserService : IUserService
    {
        private readonly HttpClient _httpClient;
        private readonly INotificationHttpClient _notificationHttpClient;
        private readonly IPermissionsService _permissionsService;
        private readonly IAuditHttpClient _auditHttpClient;

        protected UserService(HttpClient httpClient,
            INotificationHttpClient notificationHttpClient,
            IPermissionsService permissionsService,
            IAuditHttpClient auditHttpClient)
        {
            _httpClient = httpClient;
            _notificationHttpClient = notificationHttpClient;
            _permissionsService = permissionsService;
            _auditHttpClient = auditHttpClient;
        }

        /// <summary>
        /// Returns true only when the delete succeeds and the tenant check that follows also
        /// completes. If the token is lost during the tenant check, it returns false even though
        /// the user was already deleted.
        /// </summary>
        public async Task<bool> RemoveUserAsync(Guid userId)
        {
            if (await TryOrExceptionDefaultAsync(async () => {
                var response = await _httpClient.DeleteAsync($"{_httpClient.BaseAddress}/Users/{userId}");
                return response.IsSuccessStatusCode;
            }, false))
            {
                // Runs only after a successful delete and is not wrapped, so an exception from the
                // audit call reaches the caller.
                await _auditHttpClient.AddAuditLogAsync(new AuditLog
                {
                    Entity = "User",
                    Action = "Deleted",
                    PrimaryKey = userId.ToString()
                });

                return await TryOrExceptionDefaultAsync(async () => {
                    // A count of 0 means the user has no tenants left, so notifications are
                    // disabled. A count of 2 leaves them enabled.
                    if ((await _permissionsService.GetUserTenantCountAsync(userId)).Equals(0))
                    {
                        await _notificationHttpClient.DisableNotifications(userId);
                    }

                    return true;
                }, false);
            }
            return false;
        }

        /// <summary>
        /// Catches only AccessTokenNotAvailableException. HTTP and deserialization exceptions still
        /// propagate.
        /// </summary>
        protected static async Task<T> TryOrExceptionDefaultAsync<T>(Func<Task<T>> func, T defaultValue)
        {
            try
            {
                return await func();
            }
            catch (AccessTokenNotAvailableException)
            {
                return defaultValue;
            }
        }
       
    }

    public class WholesalerUserService : UserService, IWholesalerUserService
    {
        /// <summary>
        /// The base class fields are private, so this class keeps its own references to the same
        /// injected instances.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly INotificationHttpClient _notificationHttpClient;
        private readonly IPermissionsService _permissionsService;
        private readonly IAuditHttpClient _auditHttpClient;

        public WholesalerUserService(HttpClient httpClient,
            INotificationHttpClient notificationHttpClient,
            IPermissionsService permissionsService,
            IAuditHttpClient auditHttpClient) : base(httpClient, notificationHttpClient, permissionsService, auditHttpClient)
        {
            _httpClient = httpClient;
            _notificationHttpClient = notificationHttpClient;
            _permissionsService = permissionsService;
            _auditHttpClient = auditHttpClient;
        }

        public async Task<UserManagementUserDTO> CreateNewUserAsync(UserManagementUserDTO userManagementUserDTO)
        {
            return await TryOrExceptionDefaultAsync(async () =>
            {
                userManagementUserDTO.PrimaryEmail = userManagementUserDTO.PrimaryEmail.Replace(" ", "");
                var response = await _httpClient.PostAsJsonAsync(_httpClient.BaseAddress + "/Users", userManagementUserDTO);
                // A non-success status yields null. The caller's object is updated in place with
                // the stripped email either way.
                return response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<UserManagementUserDTO>() : null;
            }, null);

        }

        public async Task<List<UserManagementUserDTO>?> GetUsersAsync()
        {
            return await TryOrExceptionDefaultAsync(async () =>
            {
                // The empty list is returned only when no token is available. An error status
                // throws from GetFromJsonAsync.
                return await _httpClient.GetFromJsonAsync<List<UserManagementUserDTO>>(_httpClient.BaseAddress + "/Users");
            }, new List<UserManagementUserDTO>());

        }

        public async Task<UserManagementUserDTO?> InviteUserAsync(UserManagementUserDTO userManagementUserDTO, bool clearPrimaryEmail = false)
        {
            return await TryOrExceptionDefaultAsync(async () =>
            {
                // When clearPrimaryEmail is true, Email is sent as null and the invitation carries
                // only the ContactId.
                var userInvite = new UserInvitationDTO()
                {
                    ContactId = userManagementUserDTO.ContactId,
                    Email = clearPrimaryEmail ? null : userManagementUserDTO.PrimaryEmail
                };

                var response = await _httpClient.PostAsJsonAsync(_httpClient.BaseAddress + "/UserInvitations", userInvite);
                return response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<UserManagementUserDTO>() : null;
            }, null);
        }

        public async Task<UserManagementUserDTO> InviteAssociateUserAsync(UserManagementUserDTO user)
        {
            return await TryOrExceptionDefaultAsync(async () =>
            {
                var response = await _httpClient.PostAsJsonAsync(_httpClient.BaseAddress + "/AssociateUserInvitations", user);
                // The body is read before the status check but is deserialized only on success.
                // The Web defaults give camelCase, case-insensitive property matching.
                var responseContent = await response.Content.ReadAsStringAsync();

                return response.IsSuccessStatusCode ? System.Text.Json.JsonSerializer.Deserialize<UserManagementUserDTO>(responseContent, new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web)) : null;
            }, null);
        }
        public async Task<HttpResponseMessage?> UpdateUserAsync(UserManagementUserDTO user, string role)
        {
            return await TryOrExceptionDefaultAsync(async () =>
            {

                // Only the single role, ContactId and UserName are sent, and every other field
                // goes at its default. The raw response is returned, so callers must check its
                // status. The result is null only when no token is available.
                UserManagementUserDTO updateUser = new UserManagementUserDTO { Roles = new[] { role }, ContactId = user.ContactId, UserName = user.UserName};

                return await _httpClient.PutAsJsonAsync($@"{_httpClient.BaseAddress + "/Users/" + updateUser.ContactId}", updateUser);
            }, null);
        }
        
        public async Task<HttpResponseMessage?> UpdateAssociateUserAsync(UserManagementUserDTO user, string role)
        {
            return await TryOrExceptionDefaultAsync(async () =>
            {
                // The associate path is keyed by UserId rather than ContactId, and ContactId is
                // left out of the body.
                UserManagementUserDTO updateUser = new UserManagementUserDTO { Roles = new[] { role }, UserName = user.UserName };

                return await _httpClient.PutAsJsonAsync($@"{_httpClient.BaseAddress + "/AssociateUsers/" + user.UserId}", updateUser);
            }, null);
        }

        public async Task<bool> UpdateUserRoleAsync(UserManagementUserDTO userManagementUserDTO, string role)
        {
            return await TryOrExceptionDefaultAsync(async () =>
            {
                // The role travels in the path and the PUT has no body. For example, ContactId 7
                // and role "Admin" request "{base}/Users/7/Roles/Admin".
                var response = await _httpClient.PutAsync(_httpClient.BaseAddress + "/Users/" + userManagementUserDTO.ContactId + "/Roles/" + role, null);
                return response.IsSuccessStatusCode;
            }, false);
        }

        public async Task<HttpResponseMessage?> CreateNewAssociateUserAsync(CreateAssociateUserModel createAssociateUserModel)
        {
            return await TryOrExceptionDefaultAsync(async () =>
            {
                // Spaces are stripped just as in CreateNewUserAsync, which modifies the caller's
                // model in place. The raw response is returned without any status check.
                createAssociateUserModel.PrimaryEmail = createAssociateUserModel.PrimaryEmail.Replace(" ", "");
                var msg = await _httpClient.PostAsJsonAsync(_httpClient.BaseAddress + "/AssociateUsers", createAssociateUserModel);
                return msg;
            }, null);
        }

        /// <summary>
        /// Follows the same delete, audit and tenant-check sequence as RemoveUserAsync, against the
        /// AssociateUsers endpoint.
        /// </summary>
        public async Task<bool> RemoveAssociateUserAsync(Guid userId)
        {
            if (await TryOrExceptionDefaultAsync(async () => 
            {
                var response = await _httpClient.DeleteAsync($"{_httpClient.BaseAddress}/AssociateUsers/{userId}");
                return response.IsSuccessStatusCode;
            }, false))
            {
                await _auditHttpClient.AddAuditLogAsync(new AuditLog
                {
                    Entity = "User",
                    Action = "Deleted",
                    PrimaryKey = userId.ToString()
                });

                return await TryOrExceptionDefaultAsync(async () => {
                    if ((await _permissionsService.GetUserTenantCountAsync(userId)).Equals(0))
                    {
                        await _notificationHttpClient.DisableNotifications(userId);
                    }

                    return true;
                }, false);
            }
            return false;
        }
    }
    
    /// <summary>
    /// Form model for a new associate user. Only FirstName, LastName and PrimaryEmail carry
    /// validation attributes, and the email format is checked too. SupportedUser_UserId and Role
    /// may stay empty.
    /// </summary>
    public class CreateAssociateUserModel
    {
        public string SupportedUser_UserId { get; set; } = string.Empty;
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "First name required")]
        public string FirstName { get; set; } = string.Empty;
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Last name required")]
        public string LastName { get; set; } = string.Empty;
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Email address required")]
        [System.ComponentModel.DataAnnotations.EmailAddress(ErrorMessage = "Invalid email address")]
        public string PrimaryEmail { get; set; } = string.Empty;
        public string Role { get; set; } = string.Empty;
    }
    
}
