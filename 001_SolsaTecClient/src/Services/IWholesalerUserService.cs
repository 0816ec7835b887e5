/*
 * Extends IUserService with wholesaler user management: listing, creating, inviting and updating
 * users and associate users, changing roles, and removing associates. Results differ by method:
 * some return the user DTO, some a bool, and some the raw HTTP response.
 */
using BIApiGateway.DTO;

namespace SolsaTec.Client.Services;

public interface IWholesalerUserService : IUserService
{
    Task<UserManagementUserDTO> CreateNewUserAsync(UserManagementUserDTO userManagementUserDTO);
    Task<List<UserManagementUserDTO>> GetUsersAsync();
    Task<UserManagementUserDTO> InviteUserAsync(UserManagementUserDTO userManagementUserDTO, bool clearPrimaryEmail = false);
    Task<UserManagementUserDTO> InviteAssociateUserAsync(UserManagementUserDTO user);
    Task<HttpResponseMessage> UpdateUserAsync(UserManagementUserDTO user, string role);
    Task<HttpResponseMessage> UpdateAssociateUserAsync(UserManagementUserDTO user, string role);
    Task<bool> UpdateUserRoleAsync(UserManagementUserDTO userManagementUserDTO, string role);
    Task<HttpResponseMessage> CreateNewAssociateUserAsync(CreateAssociateUserModel createAssociateUserModel);
    Task<bool> RemoveAssociateUserAsync(Guid userId);
}
