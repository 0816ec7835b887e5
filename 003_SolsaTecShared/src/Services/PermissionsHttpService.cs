/*
 * Answers IPermissionsService by sending GET requests to relative routes on the injected
 * HttpClient and reading JSON back, so that client's BaseAddress must point at the permissions
 * API. Each path embeds the Guids in their default hyphenated form, and the body is deserialized
 * into the declared type.
 */
using System.Net.Http.Json;
using SolsaTec.Shared.OpenApiClients.Users;

namespace SolsaTec.Shared.Services
{
    public class PermissionsHttpService : IPermissionsService
    {
        private readonly HttpClient _httpClient;

        public PermissionsHttpService(HttpClient httpClient) => _httpClient = httpClient;

        public Task<TenantUser> GetUserForTenantAsync(Guid tenantId, Guid userId)
            => _httpClient.GetFromJsonAsync<TenantUser>($"Tenants/{tenantId}/Users/{userId}");

        public Task<OrganizationRoleStubPagedResult> ListEffectiveOrganizationRolesForUserOnTenantAsync(Guid tenantId, Guid userId)
            => _httpClient.GetFromJsonAsync<OrganizationRoleStubPagedResult>($"Tenants/{tenantId}/Users/{userId}/OrganizationRoles");

        /// <summary>
        /// The body must be a bare JSON number. GetFromJsonAsync throws on a non-success status
        /// instead of returning zero.
        /// </summary>
        public Task<int> GetUserTenantCountAsync(Guid userId)
            => _httpClient.GetFromJsonAsync<int>($"Users/{userId}/Tenants/Count");
    }
}
