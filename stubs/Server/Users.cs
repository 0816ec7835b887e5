// Stands in for the user-management back ends: the wholesaler users of each tenant on the Business Builder API
// (/bb-api/UserManagement/Wholesalers/{tenant}/..., Data/wholesalerUsers.json: contacts, their users, roles, associates
// and invitations), the users of every tenant (/bb-api/UserManagement/Users) and the tenants (/bb-api/BusinessBuilderTenants,
// from settings "Tenants"), the GARVOLIN users on the GARVOLIN gateway (/garvolin-api/UserManagement/Tenants/{tenant}/Users,
// Data/garvolinUsers.json), the identity server's password-set date, the audit log (/api/Audit), the permissions API's
// tenant count of a user and the notifications API's switch-off of a removed user.
// An invitation is kept as {stage 0-5 (sent, delivered, opened, link clicked, site visited, completed), sentAt, by, history}.
using System.Text.Json.Nodes;
using SolsaTec.Shared.Enums;

namespace SolsaTec.StandIn;

public static class Users
{
    public static void MapUsers(this WebApplication app)
    {
        var endpoint = app.Configuration.Client("ClientConfiguration:UserManagementEndpoint");
        var w = app.MapGroup("/bb-api" + endpoint + "/Wholesalers/{tenantId}");

        w.MapGet("/Users", (Store store, string tenantId) =>
            Results.Json(Tenant(store, tenantId).Select(Dto)));

        w.MapPost("/Users", (HttpContext context, Store store, string tenantId, JsonObject body) =>
        {
            var email = Store.Text(body, "primaryEmail");
            if (string.IsNullOrWhiteSpace(email) || !email.Contains('@')) return Results.BadRequest("A valid email address is required.");
            lock (store.Lock)
            {
                if (Tenant(store, tenantId).Any(u => Same(Store.Text(u, "userName"), email) || Same(Store.Text(u, "primaryEmail"), email)))
                    return Results.Conflict("Username already in use.");
                var user = new JsonObject
                {
                    ["tenantId"] = tenantId, ["userId"] = Guid.NewGuid().ToString().ToUpper(), ["contactId"] = Guid.NewGuid().ToString().ToUpper(),
                    ["firstName"] = Store.Text(body, "firstName"), ["lastName"] = Store.Text(body, "lastName"), ["primaryEmail"] = email,
                    ["userName"] = email, ["roles"] = new JsonArray(RoleId(store, Store.Text(body, "primaryRole") ?? "Agent")), ["termsAccepted"] = false,
                };
                Invite(context, user);
                store.Array("wholesalerUsers").Add(user);
                return Results.Json(Dto(user));
            }
        });

        // Invites a contact: a contact without a user gets one (user name = email) with the Agent role.
        w.MapPost("/UserInvitations", (HttpContext context, Store store, string tenantId, JsonObject body) =>
        {
            lock (store.Lock)
            {
                if (Find(store, tenantId, "contactId", Store.Text(body, "contactId")) is not JsonObject user) return Results.NotFound();
                var email = Store.Text(body, "email") ?? Store.Text(user, "primaryEmail");
                if (string.IsNullOrWhiteSpace(email)) return Results.BadRequest("The contact has no email address.");
                user["primaryEmail"] = email;
                if (Store.Text(user, "userId") == null)
                {
                    user["userId"] = Guid.NewGuid().ToString().ToUpper();
                    user["userName"] = email;
                    user["roles"] = new JsonArray(RoleId(store, "Agent"));
                }
                Invite(context, user);
                return Results.Json(Dto(user));
            }
        });

        w.MapPost("/AssociateUserInvitations", (HttpContext context, Store store, string tenantId, JsonObject body) =>
        {
            lock (store.Lock)
            {
                if (Find(store, tenantId, "userId", Store.Text(body, "userId")) is not JsonObject user) return Results.NotFound();
                Invite(context, user);
                return Results.Json(Dto(user));
            }
        });

        w.MapPut("/Users/{contactId}", (Store store, string tenantId, string contactId, JsonObject body) =>
            Update(store, tenantId, Find(store, tenantId, "contactId", contactId), body));
        w.MapPut("/AssociateUsers/{userId}", (Store store, string tenantId, string userId, JsonObject body) =>
            Update(store, tenantId, Find(store, tenantId, "userId", userId), body));

        w.MapPost("/AssociateUsers", (HttpContext context, Store store, string tenantId, JsonObject body) =>
        {
            var email = Store.Text(body, "primaryEmail");
            lock (store.Lock)
            {
                if (Find(store, tenantId, "userId", Store.Text(body, "supportedUser_UserId")) is not JsonObject agent) return Results.NotFound();
                if (string.IsNullOrWhiteSpace(email)) return Results.BadRequest("A valid email address is required.");
                if (Tenant(store, tenantId).Any(u => Same(Store.Text(u, "userName"), email))) return Results.Conflict("Username already in use.");
                var associate = new JsonObject
                {
                    ["tenantId"] = tenantId, ["userId"] = Guid.NewGuid().ToString().ToUpper(), ["contactId"] = Guid.NewGuid().ToString().ToUpper(),
                    ["firstName"] = Store.Text(body, "firstName"), ["lastName"] = Store.Text(body, "lastName"), ["primaryEmail"] = email,
                    ["userName"] = email, ["roles"] = new JsonArray(RoleId(store, Store.Text(body, "role") ?? "AgentAssociate")), ["termsAccepted"] = false,
                    ["supportedUser_UserId"] = Store.Text(agent, "userId"),
                    ["supportedUser_FullName"] = $"{Store.Text(agent, "firstName")} {Store.Text(agent, "lastName")}",
                };
                Invite(context, associate);
                var associates = agent["associateUsers"] as JsonObject ?? (JsonObject)(agent["associateUsers"] = new JsonObject());
                associates[Store.Text(associate, "userId")] = $"{Store.Text(associate, "firstName")} {Store.Text(associate, "lastName")}";
                store.Array("wholesalerUsers").Add(associate);
                return Results.Json(Dto(associate));
            }
        });

        w.MapDelete("/Users/{userId}", (Store store, string tenantId, string userId) => Remove(store, tenantId, userId));
        w.MapDelete("/AssociateUsers/{userId}", (Store store, string tenantId, string userId) => Remove(store, tenantId, userId));

        // Every user with the tenants they are on (one entry per tenant in the data).
        app.MapGet("/bb-api/UserManagement/Users", (Store store) => Results.Json(store.Array("wholesalerUsers")
            .Where(u => Store.Text(u, "userId") != null).GroupBy(u => Store.Text(u, "userId").ToUpper()).Select(g => new
            {
                userId = g.Key, contactId = Store.Text(g.First(), "contactId"), userName = Store.Text(g.First(), "userName"),
                primaryEmail = Store.Text(g.First(), "primaryEmail"), firstName = Store.Text(g.First(), "firstName"),
                lastName = Store.Text(g.First(), "lastName"), bbLastLogin = g.Max(u => Store.Text(u, "lastLogin")),
                associateOf = g.Select(u => Store.Text(u, "supportedUser_FullName")).FirstOrDefault(a => a != null),
                associates = g.SelectMany(u => (u["associateUsers"] as JsonObject)?.Select(a => a.Value.ToString()) ?? []).ToList(),
                tenants = g.Select(u => new
                {
                    tenantId = Store.Text(u, "tenantId"), termsAccepted = Store.Text(u, "termsAccepted") == "true", isUserOnTenant = true,
                    bbRoles = u["roles"],
                }),
            })));

        app.MapGet("/bb-api/BusinessBuilderTenants/", (IConfiguration config, bool includeNonBbWholesalers) => Results.Json(
            config.GetSection("Tenants").GetChildren().Select(t => (claim: t.Key, t: t.Get<TenantSettings>()))
                .Where(x => includeNonBbWholesalers || !string.Equals(x.t.SiteType, "GARVOLIN", StringComparison.OrdinalIgnoreCase))
                .Select(x => new { id = x.t.WholesalerId, name = x.t.WholesalerName, host = x.claim + ".solsatec.example" })));

        app.MapGet("/identityserver-api/Users/{userId:guid}", (Store store, Guid userId) =>
            store.Array("wholesalerUsers").FirstOrDefault(u => Same(Store.Text(u, "userId"), userId.ToString())) is { } user
                ? Results.Json(new { id = userId, passwordSetDate = Store.Text(user, "passwordSetDate") }) : Results.NotFound());

        app.MapPost("/api/Audit", (Store store, JsonObject body) =>
        {
            lock (store.Lock) store.Array("auditLog").Add(body.DeepClone().AsObject().Also(o => o["at"] = DateTime.UtcNow));
            return Results.Ok();
        });

        app.MapGet("/permissions-api/Users/{userId}/Tenants/Count", (Store store, string userId) =>
            Results.Json(store.Array("wholesalerUsers").Concat(store.Array("garvolinUsers")).Count(u => Same(Store.Text(u, "userId"), userId))));

        app.MapPut("/notifications/users/{userId}/disable", (Store store, string userId) =>
        {
            lock (store.Lock) store.Array("notificationsDisabled").Add(userId);
            return Results.Ok();
        });

        // GARVOLIN users. Role is the number of the GARVOLINRole member.
        var g = app.MapGroup("/garvolin-api" + endpoint + "/Tenants/{tenantId}/Users");
        g.MapGet("", (Store store, string tenantId) => Results.Json(Garvolin(store, tenantId)));
        g.MapPost("", (Store store, string tenantId, JsonObject body) =>
        {
            var email = Store.Text(body, "email");
            if (string.IsNullOrWhiteSpace(email) || !email.Contains('@')) return Results.BadRequest("A valid email address is required.");
            lock (store.Lock)
            {
                if (Garvolin(store, tenantId).Any(u => Same(Store.Text(u, "email"), email))) return Results.Conflict("Email already in use.");
                var user = body.DeepClone().AsObject();
                user["tenantId"] = tenantId;
                user["userId"] = Guid.NewGuid().ToString().ToUpper();
                user["termsAccepted"] = false;
                user["twoFactorEnabled"] = false;
                store.Array("garvolinUsers").Add(user);
                return Results.Json(user);
            }
        });
        g.MapPut("/{userId}", (Store store, string tenantId, string userId, JsonObject body) => ChangeGarvolin(store, tenantId, userId, user =>
        {
            foreach (var key in new[] { "firstName", "lastName", "email", "phone", "role", "usernames", "twoFactorEnabled" })
                user[key] = body[key]?.DeepClone();
        }));
        g.MapPost("/{userId}/ResetMfa", (Store store, string tenantId, string userId) =>
            ChangeGarvolin(store, tenantId, userId, user => user["twoFactorEnabled"] = false));
        g.MapDelete("/{userId}", (Store store, string tenantId, string userId) =>
            ChangeGarvolin(store, tenantId, userId, user => store.Array("garvolinUsers").Remove(user)));
    }

    private static T Also<T>(this T value, Action<T> action) { action(value); return value; }

    private static bool Same(string a, string b) => a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    private static List<JsonNode> Tenant(Store store, string tenantId) =>
        store.Array("wholesalerUsers").Where(u => Same(Store.Text(u, "tenantId"), tenantId)).ToList();

    private static JsonNode Find(Store store, string tenantId, string key, string value) =>
        Tenant(store, tenantId).FirstOrDefault(u => Same(Store.Text(u, key), value));

    private static List<JsonNode> Garvolin(Store store, string tenantId) =>
        store.Array("garvolinUsers").Where(u => Same(Store.Text(u, "tenantId"), tenantId)).ToList();

    private static IResult ChangeGarvolin(Store store, string tenantId, string userId, Action<JsonObject> change)
    {
        lock (store.Lock)
        {
            if (Garvolin(store, tenantId).FirstOrDefault(u => Same(Store.Text(u, "userId"), userId)) is not JsonObject user) return Results.NotFound();
            change(user);
            return Results.Json(user);
        }
    }

    /// <summary>The organization role id a role is known by ("Office Admin", "AGENT" -> "OfficeAdmin", "Agent").</summary>
    private static string RoleId(Store store, string role)
    {
        var name = WholesalerRoleStringTranslate.ConvertDisplayNameToEnumName(role);
        return store.Array("organizationRoles").Select(r => Store.Text(r, "id")).FirstOrDefault(id => Same(id, name)) ?? name;
    }

    /// <summary>A new invitation; the one before goes to the history.</summary>
    private static void Invite(HttpContext context, JsonObject user)
    {
        var history = user["invite"]?["history"]?.DeepClone() as JsonArray ?? new JsonArray();
        if (user["invite"] is JsonObject old) history.Insert(0, new JsonObject { ["by"] = Store.Text(old, "by"), ["sentAt"] = Store.Text(old, "sentAt") });
        var me = context.RequestServices.GetRequiredService<IConfiguration>().User();
        user["invite"] = new JsonObject { ["stage"] = 0, ["sentAt"] = DateTime.UtcNow.ToString("o"), ["by"] = $"{me.GivenName} {me.FamilyName}", ["history"] = history };
    }

    private static IResult Update(Store store, string tenantId, JsonNode found, JsonObject body)
    {
        lock (store.Lock)
        {
            if (found is not JsonObject user) return Results.NotFound();
            var userName = Store.Text(body, "userName")?.Trim();
            if (!string.IsNullOrEmpty(userName) && Tenant(store, tenantId).Any(u => u != user && Same(Store.Text(u, "userName"), userName)))
                return Results.Conflict("Username already in use.");
            if (!string.IsNullOrEmpty(userName)) user["userName"] = userName;
            // The wholesaler role is replaced; other roles (ALL-Associates, ...) stay.
            var role = (body["roles"] as JsonArray)?.FirstOrDefault()?.ToString();
            if (role != null)
                user["roles"] = new JsonArray((user["roles"] as JsonArray ?? []).Select(r => r.ToString())
                    .Where(r => !Enum.GetNames<WholesalerRole>().Contains(r, StringComparer.OrdinalIgnoreCase))
                    .Prepend(RoleId(store, role)).Select(r => (JsonNode)r).ToArray());
            return Results.Json(Dto(user));
        }
    }

    private static IResult Remove(Store store, string tenantId, string userId)
    {
        lock (store.Lock)
        {
            if (Find(store, tenantId, "userId", userId) is not JsonObject user) return Results.NotFound();
            if (user["associateUsers"] is JsonObject { Count: > 0 }) return Results.Conflict("The user's associates must be removed first.");
            store.Array("wholesalerUsers").Remove(user);
            foreach (var other in Tenant(store, tenantId))
                (other["associateUsers"] as JsonObject)?.Remove(Store.Text(user, "userId"));
            return Results.NoContent();
        }
    }

    /// <summary>The user as UserManagementUserDTO, with the invitation's progress as UserInviteStatusDTO.</summary>
    private static JsonObject Dto(JsonNode user)
    {
        var dto = user.DeepClone().AsObject();
        dto["isPasswordSet"] = Store.Text(user, "userId") == null ? null : Store.Text(user, "passwordSetDate") != null;
        dto["associateUsers"] ??= new JsonObject();
        dto.Remove("invite");
        if (user["invite"] is not JsonObject invite) return dto;
        var stage = (int)invite["stage"];
        var sent = DateTime.Parse(Store.Text(invite, "sentAt")).ToUniversalTime();
        JsonNode At(int step, TimeSpan after) => stage >= step ? sent + after : null;
        dto["userInviteStatus"] = new JsonObject
        {
            ["isInvited"] = true, ["isEmailSent"] = true, ["isEmailDelivered"] = stage >= 1, ["isEmailOpened"] = stage >= 2,
            ["isEmailLinkClicked"] = stage >= 3, ["isWsSiteVisited"] = stage >= 4, ["completed"] = stage >= 5,
            ["emailSentTimestamp"] = sent, ["emailDeliveredTimestamp"] = At(1, TimeSpan.FromMinutes(1)),
            ["emailOpenedTimestamp"] = At(2, TimeSpan.FromHours(2)), ["emailLinkClickedTimestamp"] = At(3, TimeSpan.FromMinutes(125)),
            ["wsSiteVisitedTimestamp"] = At(4, TimeSpan.FromMinutes(130)), ["completedTime"] = At(5, TimeSpan.FromDays(1)),
            ["previousInvites"] = new JsonArray(new[] { invite }.Concat((invite["history"] as JsonArray ?? []).OfType<JsonObject>())
                .Select(i => (JsonNode)new JsonObject { ["inviterName"] = Store.Text(i, "by"), ["invitedDateTime"] = Store.Text(i, "sentAt") }).ToArray()),
        };
        return dto;
    }
}
