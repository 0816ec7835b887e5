// DTOs of the Permissions (Users) API (NSwag-generated in the original); members are those the callers use
// (through IPermissionsService).
namespace SolsaTec.Shared.OpenApiClients.Users
{
    public class UsersApiException(string message, int statusCode, string response) : ApiException(message, statusCode, response);

    public class EffectiveAuthorizationDetails { }
    public class EffectivePermissionResult { }
    public class TenantUserPagedResult { }
    public class FullUser { }

    public class TenantUser
    {
        public ICollection<OrganizationRoleStub> EffectiveOrganizationalRoles { get; set; } = new List<OrganizationRoleStub>();
    }

    public class OrganizationRoleStub
    {
        public string Id { get; set; }
    }

    public class OrganizationRoleStubPagedResult
    {
        public ICollection<OrganizationRoleStub> Items { get; set; } = new List<OrganizationRoleStub>();
    }
}
