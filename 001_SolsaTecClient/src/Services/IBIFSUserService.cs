/*
 * Declares user management for listing users and their SSO usernames, creating, updating,
 * resetting MFA and removing; GARVOLINUserService implements it over HTTP.
 */
using BrokersFinancialApiGateway.DTO;

namespace SolsaTec.Client.Services;

public interface IBIFSUserService
{
    Task<List<UserManagementUserDTO>> GetUsersAsync();
    Task<List<ExternalUsernameDTO>> GetSSOUsernamesAsync(string userId);
    Task<UserManagementUserDTO> CreateNewUserAsync(UserManagementUserDTO user);
    Task<bool> UpdateUserAsync(UserManagementUserDTO user);
    Task<bool> ResetUserMfaAsync(string userId);
    Task<bool> RemoveUserAsync(string userId);
}
