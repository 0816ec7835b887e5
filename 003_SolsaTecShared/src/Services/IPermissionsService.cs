using SolsaTec.Shared.OpenApiClients.Users;

namespace SolsaTec.Shared.Services
{
    /// <summary>The Guid-typed calls of the permissions API that the client makes (see IUsersClient for the full API).</summary>
    public interface IPermissionsService
    {
        Task<TenantUser> GetUserForTenantAsync(Guid tenantId, Guid userId);
        Task<OrganizationRoleStubPagedResult> ListEffectiveOrganizationRolesForUserOnTenantAsync(Guid tenantId, Guid userId);
        Task<int> GetUserTenantCountAsync(Guid userId);
    }
}
