// Stands in for the GARVOLIN API gateway (/garvolin-api) as far as the shell calls it: the next market event (FMP,
// computed from the clock and settings "Market"), the partners' status (Data/partners.json), the signed-in user's
// SSO user names (settings "User:ssoAccounts") and the SAML form that signs the user in to a partner.
using System.Text;
using System.Xml.Linq;

namespace SolsaTec.StandIn;

public static class Garvolin
{
    public static void MapGarvolin(this WebApplication app)
    {
        string Base(string key) => "/garvolin-api" + app.Configuration.Client("ClientConfiguration:" + key);

        app.MapGet(Base("FmpEndpoint") + "retrievenextmarketevent", (IConfiguration config) =>
        {
            var (next, open) = NextMarketEvent(DateTime.UtcNow,
                TimeZoneInfo.FindSystemTimeZoneById(config["Market:TimeZone"] ?? "America/New_York"),
                config.GetValue("Market:Opens", new TimeSpan(9, 30, 0)), config.GetValue("Market:Closes", new TimeSpan(16, 0, 0)));
            return Results.Json(new { nextMarketEvent = next, isMarketOpen = open });
        });

        app.MapGet(Base("GarvolinGatewayEndpoint") + "PartnerStatus", (Store store) =>
            Results.Json(new { partners = store.Array("partners") }));

        app.MapGet(Base("UserManagementEndpoint") + "/Tenants/{tenantId}/Users/{userId}/SsoUsernames",
            (IConfiguration config, string tenantId, string userId) =>
            {
                var user = config.User();
                return Results.Json(string.Equals(userId, user.Sub, StringComparison.OrdinalIgnoreCase)
                    ? user.SsoAccounts.Select(a => new { ssoType = a.SsoType, a.Username, a.RepCodes }) : []);
            });

        // The form the client posts to the partner: SAMLResponse (base64) and the other input parameters.
        app.MapGet(Base("GarvolinSsoEndpoint") + "/{partnerSso}", (HttpContext context, IConfiguration config, Store store, string partnerSso) =>
        {
            if (Bff.Current(context) == null) return Results.Unauthorized();
            var route = partnerSso.EndsWith("sso", StringComparison.OrdinalIgnoreCase) ? partnerSso[..^3] : partnerSso;
            var partner = store.Array("partners").FirstOrDefault(p =>
                string.Equals(Store.Text(p, "ssoAuthUrl"), partnerSso, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Store.Text(p, "id"), route, StringComparison.OrdinalIgnoreCase));
            if (partner == null) return Results.NotFound();
            var user = config.User();
            var id = Store.Text(partner, "id");
            if (user.SsoUsername(id) is not { } username)
                return Results.Text($"You have no {Store.Text(partner, "name")} account.", statusCode: 422);
            var endpointUrl = Bff.LocalUrl(Store.Text(partner, "ssoEndpointUrl"));
            var inputParameters = context.Request.Query.Where(q => !string.IsNullOrEmpty(q.Value))
                .ToDictionary(q => q.Key == "request" ? "RelayState" : q.Key, q => q.Value.ToString());
            return Results.Json(new
            {
                inputParameters,
                encodedRawAssertion = Convert.ToBase64String(Encoding.UTF8.GetBytes(SamlResponse(config, user, id, username, endpointUrl))),
                endpointUrl,
            });
        });
    }

    /// <summary>The next opening or closing of the market (UTC) and whether it is open now. Weekends are closed.</summary>
    public static (DateTime Next, bool IsOpen) NextMarketEvent(DateTime utcNow, TimeZoneInfo zone, TimeSpan opens, TimeSpan closes)
    {
        var local = TimeZoneInfo.ConvertTimeFromUtc(utcNow, zone);
        static bool Weekday(DateTime day) => day.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday);
        var isOpen = Weekday(local) && local.TimeOfDay >= opens && local.TimeOfDay < closes;
        var next = local.Date + closes;
        if (!isOpen)
        {
            var day = Weekday(local) && local.TimeOfDay < opens ? local.Date : local.Date.AddDays(1);
            while (!Weekday(day)) day = day.AddDays(1);
            next = day + opens;
        }
        return (TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(next, DateTimeKind.Unspecified), zone), isOpen);
    }

    private static string SamlResponse(IConfiguration config, UserSettings user, string partner, string username, string destination)
    {
        XNamespace p = "urn:oasis:names:tc:SAML:2.0:protocol", a = "urn:oasis:names:tc:SAML:2.0:assertion";
        var now = DateTime.UtcNow;
        var until = now.AddMinutes(config.GetValue("SsoTokenMinutes", 5));
        XElement Attribute(string name, string value) => new(a + "Attribute", new XAttribute("Name", name), new XElement(a + "AttributeValue", value));
        return new XElement(p + "Response", new XAttribute(XNamespace.Xmlns + "samlp", p), new XAttribute(XNamespace.Xmlns + "saml", a),
            new XAttribute("ID", "_" + Guid.NewGuid().ToString("N")), new XAttribute("Version", "2.0"),
            new XAttribute("IssueInstant", now.ToString("o")), new XAttribute("Destination", destination),
            new XElement(a + "Issuer", "garvolin-api"),
            new XElement(a + "Assertion", new XAttribute("ID", "_" + Guid.NewGuid().ToString("N")), new XAttribute("IssueInstant", now.ToString("o")),
                new XElement(a + "Subject", new XElement(a + "NameID", username)),
                new XElement(a + "Conditions", new XAttribute("NotBefore", now.ToString("o")), new XAttribute("NotOnOrAfter", until.ToString("o")),
                    new XElement(a + "AudienceRestriction", new XElement(a + "Audience", partner))),
                new XElement(a + "AttributeStatement", Attribute("email", user.Email),
                    Attribute("token", Tokens.ForUser(user, partner, until, new { username })))))
            .ToString(SaveOptions.DisableFormatting);
    }
}
