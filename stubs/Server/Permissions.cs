// Stands in for the permissions API (BIUsers): the signed-in user's effective permissions and roles on the tenant
// served this run (settings "User": permissions, applicationRoles, organizationRoles), the tenant user and that user's
// organization roles. Role names come from Data/organizationRoles.json ([{id, name}]).
using System.Text.Json.Nodes;

namespace SolsaTec.StandIn;

public static class Permissions
{
    public static void MapPermissions(this WebApplication app)
    {
        app.MapGet("/permissions-api/Caller/EffectivePermissions", (HttpContext context, IConfiguration config, string tenantId) =>
        {
            if (Bff.Current(context) == null) return Results.Unauthorized();
            var user = config.User();
            var tenant = config.Tenant().WholesalerId;
            var tenants = string.IsNullOrEmpty(tenantId) || Same(tenantId, tenant)
                ? new[] { new { tenantId = tenant, user.Permissions, user.ApplicationRoles, user.OrganizationRoles } }
                : [];
            return Results.Json(new { userId = user.Sub, tenants });
        });

        // GetUserForTenant -> TenantUser
        app.MapGet("/permissions-api/Tenants/{tenantId}/Users/{userId}", (IConfiguration config, Store store, string tenantId, string userId) =>
        {
            var user = config.User();
            if (!Same(tenantId, config.Tenant().WholesalerId) || !Same(userId, user.Sub)) return Results.NotFound();
            return Results.Json(new
            {
                id = user.Sub, user.Email, user.Username, firstName = user.GivenName, lastName = user.FamilyName,
                effectiveOrganizationalRoles = Roles(store, user), applicationRoles = user.ApplicationRoles, user.Permissions,
            });
        });

        // ListEffectiveOrganizationRolesForUserOnTenant -> OrganizationRoleStubPagedResult
        app.MapGet("/permissions-api/Tenants/{tenantId}/Users/{userId}/OrganizationRoles",
            (IConfiguration config, Store store, string tenantId, string userId) =>
            {
                var user = config.User();
                var roles = Same(tenantId, config.Tenant().WholesalerId) && Same(userId, user.Sub) ? Roles(store, user) : [];
                return Results.Json(new { items = roles, total = roles.Count });
            });
    }

    private static bool Same(string a, string b) =>
        Guid.TryParse(a, out var x) && Guid.TryParse(b, out var y) ? x == y : string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    private static List<JsonNode> Roles(Store store, UserSettings user) =>
        user.OrganizationRoles.Select(id => (JsonNode)new JsonObject
        {
            ["id"] = id,
            ["name"] = Store.Text(store.Array("organizationRoles").FirstOrDefault(r => Store.Text(r, "id") == id), "name") ?? id,
        }).ToList();
}
