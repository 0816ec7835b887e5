/*
 * Lets pages ask permission and contact questions about the signed-in user. The two permission
 * checks pass straight to IBIUserAuthorizationService, and the contact check reads the current
 * user from IUserProvider.
 */
using BIPermissions.Models;
using BIUsers.Authorization.Core;
using SolsaTec.Client.Shared.User;

namespace SolsaTec.Client.Authorization
{
    public interface IAuthorizationHelper
    {
        Task<bool> CurrentUserHasPermissionAsync(PermissionType permission);

        Task<bool> CurrentUserHasAnyPermissionsAsync(params PermissionType[] permissions);

        Task<bool> CurrentUserHasContactIdAsync();
    }

    /// <summary>
    /// Answers the pages' permission questions from the signed-in user's effective permissions on this tenant.
    /// </summary>
    public class AuthorizationHelper : IAuthorizationHelper
    {
        private readonly IBIUserAuthorizationService _authorizationService;
        private readonly IUserProvider _userProvider;

        public AuthorizationHelper(IBIUserAuthorizationService authorizationService, IUserProvider userProvider)
        {
            _authorizationService = authorizationService;
            _userProvider = userProvider;
        }

        public Task<bool> CurrentUserHasPermissionAsync(PermissionType permission) => _authorizationService.HasPermissionAsync(permission);

        /// <summary>
        /// The params array goes to the service's any-permission check unchanged.
        /// </summary>
        public Task<bool> CurrentUserHasAnyPermissionsAsync(params PermissionType[] permissions) => _authorizationService.HasAnyPermissionAsync(permissions);

        /// <summary>
        /// True only when the current user's ContactId holds a value other than Guid.Empty.
        /// </summary>
        public async Task<bool> CurrentUserHasContactIdAsync() => (await _userProvider.GetCurrentUser()).ContactId != Guid.Empty;
    }
}
