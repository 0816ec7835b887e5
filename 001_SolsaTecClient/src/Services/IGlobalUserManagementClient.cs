/*
 * Declares a listing of all users for global user management.
 */
using BIApiGateway.DTO.UserManagement;

namespace SolsaTec.Client.Services;

public interface IGlobalUserManagementClient
{
    Task<IEnumerable<GlobalUserManagementUserDto>> ListAllUsers();
}
