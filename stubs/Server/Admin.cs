// Stands in for the portal's administration back ends: every tenant's configuration (/ClientConfiguration/Clients and
// their logos) and the site-settings writes (PUT /ClientConfiguration/*), which change the served tenant's settings
// ("Tenants:{tenant}" in memory, so /ClientConfiguration answers the change); the permissions API's roles-and-permissions
// view of a tenant (Data/rolesAndPermissions.json: categories, roles with the organization roles they stand for,
// permissions with the site setting that gates them and the roles that have them, per-user exclusions, change history);
// and the Business Builder API's notification publishing (/bb-api/MaterialsNotices/Added, /bb-api/FeaturesNotices/Added).
using System.Net;
using System.Text.Json.Nodes;
using SolsaTec.Data;

namespace SolsaTec.StandIn;

public static class Admin
{
    public static void MapAdmin(this WebApplication app)
    {
        app.MapGet("/ClientConfiguration/Clients", (IConfiguration config) => Results.Json(
            config.GetSection("Tenants").GetChildren().Select(section => (claim: section.Key, t: section.Get<TenantSettings>())).Select(x => new
            {
                x.t.Id, x.t.WholesalerId, x.t.WholesalerName, clientClaim = x.claim, redirectUri = "/sso-landing/sites/" + x.claim,
                siteType = Settings.EnumValue("SolsaTec.Shared.Enums.WholesalerSiteTypes", x.t.SiteType),
                logoUrl = x.t.LogoUrl ?? $"/ClientConfiguration/Clients/{x.claim}/Logo",
            })));

        app.MapGet("/ClientConfiguration/Clients/{claim}/Logo", (IConfiguration config, string claim) =>
        {
            if (config.GetSection("Tenants:" + claim).Get<TenantSettings>() is not { } t) return Results.NotFound();
            var name = WebUtility.HtmlEncode(t.WholesalerName);
            return Results.Text($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{40 + name.Length * 14}\" height=\"60\"><text x=\"20\" y=\"40\" "
                + $"font-family=\"sans-serif\" font-size=\"24\" font-weight=\"bold\" fill=\"{WebUtility.HtmlEncode(t.AccentColor ?? "#333")}\">{name}</text></svg>",
                "image/svg+xml");
        });

        app.MapPut("/ClientConfiguration/ClientSettings", (IConfiguration config, JsonObject body) =>
        {
            var type = Enum.GetName(typeof(ClientSettingType), (int)body["type"]);
            if (type == null) return Results.BadRequest();
            SetSetting(config, type, (bool)body["enabled"]);
            return Results.NoContent();
        });

        app.MapPut("/ClientConfiguration/LifeCaseNote", (IConfiguration config, JsonObject body) =>
        {
            var notes = (bool)body["isNoteEnabled"];
            var email = Store.Text(body, "caseNoteNotificationEmail");
            if (notes && (string.IsNullOrWhiteSpace(email) || !email.Contains('@'))) return Results.BadRequest("A valid notification email is required.");
            SetSetting(config, nameof(ClientSettingType.LifeStatusReport), (bool)body["isReportEnabled"]);
            SetSetting(config, nameof(ClientSettingType.CaseNote), notes);
            if (notes) SetValue(config, nameof(ClientConfigurationSettingTypes.CaseNotificationEmail), email);
            return Results.NoContent();
        });

        app.MapPut("/ClientConfiguration/ComplianceMaterials", (IConfiguration config, JsonObject body) => Materials(config, body,
            nameof(ClientSettingType.ComplianceMaterials), nameof(ClientConfigurationSettingTypes.UseBiComplianceMaterials)));
        app.MapPut("/ClientConfiguration/MarketingMaterials", (IConfiguration config, JsonObject body) => Materials(config, body,
            nameof(ClientSettingType.MarketingMaterials), nameof(ClientConfigurationSettingTypes.ManasMarketingMaterialsEnabled)));

        app.MapPut("/ClientConfiguration/TrainingMaterials", (IConfiguration config, JsonObject body) =>
        {
            SetSetting(config, nameof(ClientSettingType.TrainingMaterials), (bool)body["isEnabled"]);
            SetValue(config, nameof(ClientConfigurationSettingTypes.EnableTrainingSSO), ((bool)body["enableTrainingSSO"]).ToString().ToLower());
            return Results.NoContent();
        });

        // Off (no option): the wholesaler's Firelight is off; else it is on with exactly the chosen option.
        app.MapPut("/ClientConfiguration/Firelight", (IConfiguration config, JsonObject body) =>
        {
            var option = body["firelightSelectedOption"] is { } o ? Enum.GetName(typeof(ClientSettingType), (int)o) : null;
            if (option == nameof(ClientSettingType.FirelightWholesaler) && string.IsNullOrWhiteSpace(Store.Text(body, "firelightUrl")))
                return Results.BadRequest("The Firelight URL is required.");
            var tenant = "Tenants:" + config.TenantName() + ":";
            foreach (var key in new[] { "FirelightUrl", "FirelightPrefix", "FirelightBrandingId", "FirelightLinkText" })
                config[tenant + key] = Store.Text(body, key);
            SetSetting(config, nameof(ClientSettingType.WholesalerFirelight), option != null);
            foreach (var type in new[] { nameof(ClientSettingType.FirelightWriteNow), nameof(ClientSettingType.FirelightWholesaler), nameof(ClientSettingType.FirelightRoleBased) })
                SetSetting(config, type, type == option);
            return Results.NoContent();
        });

        app.MapPut("/ClientConfiguration/Igo", (IConfiguration config, JsonObject body) =>
        {
            if (string.IsNullOrWhiteSpace(Store.Text(body, "value"))) return Results.BadRequest("The iGO GAID is required.");
            SetValue(config, nameof(ClientConfigurationSettingTypes.IGO), Store.Text(body, "value").Trim());
            return Results.NoContent();
        });

        var rp = app.MapGroup("/permissions-api/view/admin/roles-and-permissions/{tenantId}");
        rp.MapGet("", (IConfiguration config, Store store, string tenantId) =>
        {
            var data = store["rolesAndPermissions"];
            var tenant = config.Tenant();
            lock (store.Lock)
                return Results.Json(new
                {
                    permissionCategories = data["categories"],
                    permissions = data["permissions"].AsArray().Select(p => new
                    {
                        id = (int)p["id"], displayName = Store.Text(p, "displayName"), description = Store.Text(p, "description"),
                        permissionsCategoriesId = (int)p["permissionsCategoriesId"],
                        siteSettingEnabled = tenant.Settings.Any(s => s.Enabled && string.Equals(s.Type, Store.Text(p, "siteSetting"), StringComparison.OrdinalIgnoreCase)),
                        roles = p["roles"].AsArray().Select(r => Role(data, (int)r)).Select(r => new
                        {
                            id = (int)r["id"], roleName = Store.Text(r, "roleName"), description = Store.Text(r, "description"),
                            excludedUsers = Excluded(data, (int)p["id"], (int)r["id"]).Count,
                        }),
                    }),
                    roles = data["roles"].AsArray().Select(r => new
                    {
                        id = (int)r["id"], roleName = Store.Text(r, "roleName"), description = Store.Text(r, "description"),
                        usersInRole = InRole(store, tenantId, r).Count,
                    }),
                });
        });

        rp.MapGet("/permission-details", (Store store, string tenantId, int roleId, int permissionId) =>
        {
            var data = store["rolesAndPermissions"];
            lock (store.Lock)
            {
                var excluded = Excluded(data, permissionId, roleId);
                var users = InRole(store, tenantId, Role(data, roleId)).Select(u => new
                {
                    id = Store.Text(u, "userId"), username = Store.Text(u, "userName"), firstName = Store.Text(u, "firstName"), lastName = Store.Text(u, "lastName"),
                }).OrderBy(u => u.firstName).ToList();
                return Results.Json(new
                {
                    usersWithAccess = users.Where(u => !excluded.Contains(u.id, StringComparer.OrdinalIgnoreCase)),
                    excludedUsers = users.Where(u => excluded.Contains(u.id, StringComparer.OrdinalIgnoreCase)),
                });
            }
        });

        rp.MapGet("/most-recent-change", (Store store, int roleId, int permissionId) =>
        {
            lock (store.Lock)
                return store["rolesAndPermissions"]["changes"].AsArray().LastOrDefault(c => (int)c["roleId"] == roleId && (int)c["permissionId"] == permissionId) is { } change
                    ? Results.Json(new { mostRecentChangeDate = Store.Text(change, "date"), madeByUser = Store.Text(change, "madeByUser") })
                    : Results.NotFound();
        });

        rp.MapPost("", (IConfiguration config, Store store, JsonObject body) =>
        {
            var data = store["rolesAndPermissions"];
            int permissionId = (int)body["permissionId"], roleId = (int)body["roleId"];
            lock (store.Lock)
            {
                if (data["permissions"].AsArray().FirstOrDefault(p => (int)p["id"] == permissionId) is not { } permission || Role(data, roleId) == null)
                    return Results.NotFound();
                var roles = permission["roles"].AsArray();
                var has = roles.Any(r => (int)r == roleId);
                if (has != (bool)body["isEnabled"])
                {
                    if (has) roles.Remove(roles.First(r => (int)r == roleId)); else roles.Add(roleId);
                    Changed(config, data, permissionId, roleId);
                }
                return Results.NoContent();
            }
        });

        rp.MapPost("/modify-user-permissions", (IConfiguration config, Store store, JsonObject body) =>
        {
            var data = store["rolesAndPermissions"];
            int permissionId = (int)body["permissionId"], roleId = (int)body["roleId"];
            lock (store.Lock)
            {
                var exclusions = data["exclusions"].AsArray();
                foreach (var change in body["usersToModify"]?.AsArray() ?? [])
                {
                    var userId = Store.Text(change, "userId");
                    var existing = exclusions.Where(e => (int)e["permissionId"] == permissionId && (int)e["roleId"] == roleId
                        && string.Equals(Store.Text(e, "userId"), userId, StringComparison.OrdinalIgnoreCase)).ToList();
                    if ((int)change["exclusionBehavior"] == 1 && existing.Count == 0)
                        exclusions.Add(new JsonObject { ["permissionId"] = permissionId, ["roleId"] = roleId, ["userId"] = userId });
                    else if ((int)change["exclusionBehavior"] == 2) existing.ForEach(e => exclusions.Remove(e));
                    else continue;
                    Changed(config, data, permissionId, roleId);
                }
                return Results.NoContent();
            }
        });

        app.MapPost("/bb-api/MaterialsNotices/Added", (Store store, JsonObject body) =>
        {
            if (body["materialType"] is null) return Results.BadRequest("The material type is required.");
            return Published(store, "materials", body);
        });
        app.MapPost("/bb-api/FeaturesNotices/Added", (Store store, JsonObject body) =>
            string.IsNullOrWhiteSpace(Store.Text(body, "featureDescription")) || string.IsNullOrWhiteSpace(Store.Text(body, "featureSummary"))
                ? Results.BadRequest("The description and the summary are required.") : Published(store, "features", body));
    }

    private static IResult Published(Store store, string kind, JsonObject body)
    {
        lock (store.Lock)
            store.Array("publishedNotices").Add(new JsonObject { ["kind"] = kind, ["notice"] = body.DeepClone(), ["at"] = DateTime.UtcNow });
        return Results.Accepted();
    }

    private static IResult Materials(IConfiguration config, JsonObject body, string setting, string biBranded)
    {
        SetSetting(config, setting, (bool)body["isEnabled"]);
        SetValue(config, biBranded, ((bool)body["useBIBrandedMaterials"]).ToString().ToLower());
        return Results.NoContent();
    }

    /// <summary>Changes (or adds) the served tenant's setting of that type in the configuration held in memory.</summary>
    private static void SetSetting(IConfiguration config, string type, bool enabled) =>
        config[Entry(config, "Settings", type) + ":Enabled"] = enabled.ToString();

    private static void SetValue(IConfiguration config, string type, string value) =>
        config[Entry(config, "ClientConfigurationSettings", type) + ":Value"] = value;

    private static string Entry(IConfiguration config, string list, string type)
    {
        var path = $"Tenants:{config.TenantName()}:{list}";
        var entries = config.GetSection(path).GetChildren().ToList();
        var entry = entries.FirstOrDefault(e => string.Equals(e["Type"], type, StringComparison.OrdinalIgnoreCase));
        if (entry != null) return entry.Path;
        var key = $"{path}:{entries.Select(e => int.TryParse(e.Key, out var i) ? i + 1 : 0).DefaultIfEmpty(0).Max()}";
        config[key + ":Type"] = type;
        return key;
    }

    private static JsonNode Role(JsonNode data, int roleId) => data["roles"].AsArray().FirstOrDefault(r => (int)r["id"] == roleId);

    /// <summary>The tenant's users whose organization roles include one of those the permission role stands for.</summary>
    private static List<JsonNode> InRole(Store store, string tenantId, JsonNode role)
    {
        var members = role?["members"]?.AsArray().Select(m => m.ToString()).ToList() ?? [];
        return store.Array("wholesalerUsers").Where(u => string.Equals(Store.Text(u, "tenantId"), tenantId, StringComparison.OrdinalIgnoreCase)
            && Store.Text(u, "userId") != null && (u["roles"] as JsonArray ?? []).Any(r => members.Contains(r.ToString(), StringComparer.OrdinalIgnoreCase))).ToList();
    }

    private static List<string> Excluded(JsonNode data, int permissionId, int roleId) => data["exclusions"].AsArray()
        .Where(e => (int)e["permissionId"] == permissionId && (int)e["roleId"] == roleId).Select(e => Store.Text(e, "userId")).ToList();

    private static void Changed(IConfiguration config, JsonNode data, int permissionId, int roleId)
    {
        var me = config.User();
        data["changes"].AsArray().Add(new JsonObject
        {
            ["permissionId"] = permissionId, ["roleId"] = roleId, ["date"] = DateTime.UtcNow.ToString("o"), ["madeByUser"] = $"{me.GivenName} {me.FamilyName}",
        });
    }
}
