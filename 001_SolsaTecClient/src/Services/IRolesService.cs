/*
 * Declares checking whether a user id holds the IAS advisor role.
 */
namespace SolsaTec.Client.Services;

public interface IRolesService
{
    Task<bool> IsUserInIasAdvisorRoleAsync(string userId);
}
