// Stands in for the GARVOLIN API gateway (/garvolin-api): the next market event (FMP, computed from the clock and
// settings "Market"), quotes and charts (Data/fmpQuotes.json), the live partners (Data/partners.json), the signed-in
// user's SSO user names (settings "User:ssoAccounts") and the SAML form that signs the user in to a partner, the
// partners' alerts (Data/garvolinAlerts.json, dated daysAgo/time before today), Schwab enrollment and passcode state
// (Data/schwabEnrollments.json; /sso-landing/schwab/enroll stands in for Schwab's enrollment page) and Gentech: forms
// and their documents, the guided support tree, clients, accounts, workflow tickets with attachments, Form CRS requests.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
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

        // Only the live partners are listed.
        app.MapGet(Base("GarvolinGatewayEndpoint") + "PartnerStatus", (Store store) =>
            Results.Json(new { partners = store.Array("partners").Where(p => Store.Text(p, "isLive") == "true")
                .Select(p => new { id = Store.Text(p, "id"), name = Store.Text(p, "name"), ssoAuthUrl = Store.Text(p, "ssoAuthUrl") }) }));
        app.MapGarvolinData(Base);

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

    private static void MapGarvolinData(this WebApplication app, Func<string, string> Base)
    {
        string gateway = Base("GarvolinGatewayEndpoint"), fmp = Base("FmpEndpoint"), schwab = Base("SchwabEndpoint"), gentech = Base("GentechEndpoint");

        app.MapGet(fmp + "retrievequotefull", (Store store, string[] symbol) =>
            Results.Json(symbol.Select(s => Quote(store, s)).Where(q => q != null)
                .Select(q => new { name = Store.Text(q, "name"), price = Num(q, "price"), change = Num(q, "change"), changesPercentage = Num(q, "changesPercentage") })));
        app.MapGet(fmp + "retrievechartdata", (Store store, string symbol) => Results.Json(Quote(store, symbol)?["chart"] ?? new JsonArray()));

        app.MapGet(gateway + "retrievealertsummary", (HttpContext context, Store store, string company, bool restrictByDate) =>
        {
            if (Bff.Current(context) == null) return Results.Unauthorized();
            var user = context.RequestServices.GetRequiredService<IConfiguration>().User();
            var status = UserStatus(store, user, company, null);
            if (status != null) return Results.Json(new { numAlertsToday = 0, numAlerts = 0, errorCode = status });
            if (company.Equals("GENTECH", StringComparison.OrdinalIgnoreCase))
            {
                var open = store.Array("gentechTickets").Where(t => t["closed"] == null).ToList();
                return Results.Json(new { numAlertsToday = open.Count(t => Date(t, "opened") >= DateTime.Today), numAlerts = open.Count });
            }
            var alerts = Alerts(store, user, company, null, restrictByDate);
            return Results.Json(new { numAlertsToday = alerts.Count(a => (DateTime)a["received"] >= DateTime.Today), numAlerts = alerts.Count });
        });
        app.MapGet(gateway + "retrievealertsummarybysubscription", (HttpContext context, IConfiguration config, Store store, string company, string[] alertSubscription, bool restrictByDate) =>
        {
            if (Bff.Current(context) == null) return Results.Unauthorized();
            var alerts = Alerts(store, config.User(), company, alertSubscription, restrictByDate);
            return Results.Json(new
            {
                alertSummaryBySubscriptionItems = alertSubscription.Select(s => new
                {
                    alertSubscription = s,
                    numAlertsToday = alerts.Count(a => Store.Text(a, "alertSubscription") == s && (DateTime)a["received"] >= DateTime.Today),
                    numAlerts = alerts.Count(a => Store.Text(a, "alertSubscription") == s),
                }),
            });
        });
        app.MapGet(gateway + "retrievealertdetailbysubscription", (HttpContext context, IConfiguration config, Store store, string company, string[] alertSubscription, bool restrictByDate) =>
        {
            if (Bff.Current(context) == null) return Results.Unauthorized();
            var items = Alerts(store, config.User(), company, alertSubscription.Contains("All") ? null : alertSubscription, restrictByDate);
            if (company.Equals("PERSHING", StringComparison.OrdinalIgnoreCase))
                foreach (var a in items) a["timestamp"] = a["received"].DeepClone();
            return Results.Json(new { alertDetailBySubscriptionItems = items });
        });
        app.MapGet(gateway + "retrieveuserstatus", (HttpContext context, IConfiguration config, Store store, string company, string otpCode) =>
        {
            if (Bff.Current(context) == null) return Results.Unauthorized();
            var code = UserStatus(store, config.User(), company, otpCode);
            return Results.Json(new { errorCode = code, errorDescription = code switch
            {
                "RRBI1503" => "The user is not enrolled.", "SEC-008" => "A one time passcode is needed.",
                "SEC-010" => "The one time passcode is not valid.", _ => null,
            } });
        });

        // The signed page that enrolls the user at Schwab (SchwabApiFunctions.OpenWindow posts it to the enrollment URL).
        app.MapGet(schwab + "retrieveenrollmentpage", (HttpContext context, IConfiguration config) =>
        {
            if (Bff.Current(context) == null || config.User().SsoUsername("SCHWAB") is not { } username) return Results.Unauthorized();
            var source = $"userid={username}&timestamp={DateTime.UtcNow:o}";
            var signature = Convert.ToHexString(HMACSHA256.HashData(SchwabKey, Encoding.UTF8.GetBytes(source)));
            return Results.Json(new
            {
                userId = username, enrollmentUrl = "/sso-landing/schwab/enroll",
                sourceDataRaw = source, sourceDataEncoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(source)),
                digitalSignatureRaw = signature, digitalSignatureEncoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(signature)),
            });
        });
        app.MapPost("/sso-landing/schwab/enroll", async (HttpRequest request, Store store) =>
        {
            var form = await request.ReadFormAsync();
            string source, signature;
            try
            {
                source = Encoding.UTF8.GetString(Convert.FromBase64String(form["SourceData"]));
                signature = Encoding.UTF8.GetString(Convert.FromBase64String(form["DigitalSignature"]));
            }
            catch (FormatException) { return Results.BadRequest("Not a signed enrollment request."); }
            if (signature != Convert.ToHexString(HMACSHA256.HashData(SchwabKey, Encoding.UTF8.GetBytes(source))))
                return Results.BadRequest("The enrollment request's signature is not valid.");
            var username = Regex.Match(source, "userid=([^&]*)").Groups[1].Value;
            lock (store.Lock)
                (Enrollment(store, username) ?? Add(store.Array("schwabEnrollments"), new JsonObject { ["username"] = username }))["enrolled"] = true;
            return Results.Content($"<!DOCTYPE html><html><body style=\"font-family:sans-serif\"><h1>Schwab (stand-in)</h1><p>{WebUtility.HtmlEncode(username)} is enrolled.</p></body></html>", "text/html");
        });

        app.MapGet(gentech + "retrieveform", (Store store) => Results.Json(store.Array("gentechForms")));
        app.MapGet(gentech + "retrieveguidedsupportmenutree", (Store store) => Results.Json(store.Array("gentechSupportTree")));
        app.MapGet(gentech + "retrieveworkflowclients", (Store store) =>
            Results.Json(store.Array("gentechClients").Select(c => new { nexus_account_id = Num(c, "nexus_account_id"), full_name = Store.Text(c, "full_name") })));
        app.MapGet(gentech + "retrieveworkflowcustodianaccounts", (Store store, int accountId) =>
            Results.Json(Client(store, accountId)?["accounts"] ?? new JsonArray()));
        app.MapGet(gentech + "retrieveworkflowtickets", (HttpContext context, Store store, string ticketCondition) =>
        {
            if (Bff.Current(context) == null) return Results.Unauthorized();
            var closed = string.Equals(ticketCondition, "closed", StringComparison.OrdinalIgnoreCase);
            lock (store.Lock)
                return Results.Json(store.Array("gentechTickets").Where(t => (t["closed"] != null) == closed).Select(t =>
                {
                    var ticket = t.DeepClone().AsObject();
                    var client = Client(store, (int)Num(t, "account_id"));
                    var account = client?["accounts"]?.AsArray().FirstOrDefault(a => Num(a, "custodian_account_id") == Num(t, "custodian_account_id"));
                    ticket["custodianAccount"] = Store.Text(account, "full_name");
                    ticket["custodianaccountDto"] = account == null ? new JsonArray() : new JsonArray(account.DeepClone());
                    return ticket;
                }).ToList());
        });
        app.MapPost(gentech + "createworkflowticketv2", (HttpContext context, Store store, JsonObject request) =>
        {
            if (Bff.Current(context) == null) return Results.Unauthorized();
            if (string.IsNullOrWhiteSpace(Store.Text(request, "workgroup")) || string.IsNullOrWhiteSpace(Store.Text(request, "ticket_type"))
                || string.IsNullOrWhiteSpace(Store.Text(request, "details")))
                return Results.Json(new { success = false, message = "Workgroup, ticket type and details are required.", ticket_id = (string)null });
            lock (store.Lock)
            {
                var tickets = store.Array("gentechTickets");
                var id = tickets.Select(t => (int)Num(t, "id")).DefaultIfEmpty(40000).Max() + 1;
                var ticket = request.DeepClone().AsObject();
                ticket.Remove("workgroup"); ticket.Remove("ticket_type");
                ticket["id"] = id; ticket["workgroup"] = Store.Text(request, "workgroup"); ticket["tickettype"] = Store.Text(request, "ticket_type");
                ticket["opened"] = DateTime.Now; ticket["closed"] = null; ticket["priority"] = "Normal"; ticket["attachments"] = new JsonArray();
                tickets.Add(ticket);
                return Results.Json(new { success = true, message = "Created", ticket_id = id.ToString() });
            }
        });
        app.MapPost(gentech + "addworkflowattachmentsv2", async (HttpRequest request, Store store) =>
        {
            if (Bff.Current(request.HttpContext) == null) return Results.Unauthorized();
            var form = await request.ReadFormAsync();
            lock (store.Lock)
            {
                var ticket = store.Array("gentechTickets").FirstOrDefault(t => Store.Text(t, "id") == form["TicketId"]);
                if (ticket == null || form.Files.Count == 0) return Results.BadRequest("Unknown ticket or no file.");
                foreach (var file in form.Files)
                    ticket["attachments"]!.AsArray().Add(new JsonObject { ["name"] = file.FileName, ["size"] = file.Length });
            }
            return Results.Ok();
        });
        app.MapPost(gentech + "formcrsdeliveryrequest", (HttpContext context, Store store, JsonObject request) =>
        {
            if (Bff.Current(context) == null) return Results.Unauthorized();
            var email = Store.Text(request, "email");
            if (email == null || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return Results.BadRequest("A valid email is required.");
            lock (store.Lock) store.Array("crsDeliveryRequests").Add(new JsonObject { ["email"] = email, ["requested"] = DateTime.UtcNow });
            return Results.Ok();
        });
        // A document is fetched by the browser through a short-lived token naming it.
        app.MapPost(gentech + "createtoken/{id:int}", (HttpContext context, IConfiguration config, Store store, int id, bool download) =>
            Bff.Current(context) == null ? Results.Unauthorized()
            : Document(store, id) == null ? Results.NotFound()
            : Results.Json(new { token = Tokens.ForUser(config.User(), "gentech-document", DateTimeOffset.UtcNow.AddMinutes(5), new { id, download }) }));
        app.MapGet(gentech + "retrievedocument/{token}", (Store store, string token) =>
        {
            var claims = Tokens.Read(token);
            if (claims?["aud"]?.ToString() != "gentech-document" || Document(store, (int)claims["id"]) is not { } document) return Results.NotFound();
            var title = Store.Text(document, "text");
            var name = Regex.Replace(title, "[^a-zA-Z0-9]", "") + "." + Store.Text(document, "icon").ToLowerInvariant();
            var pdf = name.EndsWith(".pdf");
            var body = pdf ? Content.Pdf(title, Store.Text(document, "description")) : Encoding.UTF8.GetBytes($"{title}\n\n{Store.Text(document, "description")}\n");
            return Results.File(body, pdf ? "application/pdf" : "application/octet-stream", (bool)claims["download"] ? name : null);
        });
    }

    private static readonly byte[] SchwabKey = RandomNumberGenerator.GetBytes(32);

    private static double Num(JsonNode node, string property) => double.TryParse(Store.Text(node, property), out var n) ? n : 0;

    private static DateTime Date(JsonNode node, string property) => DateTime.TryParse(Store.Text(node, property), out var d) ? d : DateTime.MinValue;

    private static JsonNode Add(JsonArray array, JsonNode node) { array.Add(node); return node; }

    private static JsonNode Quote(Store store, string symbol) =>
        store.Array("fmpQuotes").FirstOrDefault(q => string.Equals(Store.Text(q, "symbol"), symbol, StringComparison.OrdinalIgnoreCase));

    private static JsonNode Client(Store store, int id) => store.Array("gentechClients").FirstOrDefault(c => Num(c, "nexus_account_id") == id);

    private static JsonNode Document(Store store, int gentechId) => store.Array("gentechForms").FirstOrDefault(d => Num(d, "gentechId") == gentechId);

    private static JsonNode Enrollment(Store store, string username) =>
        store.Array("schwabEnrollments").FirstOrDefault(e => string.Equals(Store.Text(e, "username"), username, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The user's alerts at the company (its user name there), of the given subscriptions (null: all), newest first, each
    /// with its "received" time; restrictByDate keeps the last 30 days.
    /// </summary>
    private static List<JsonObject> Alerts(Store store, UserSettings user, string company, string[] subscriptions, bool restrictByDate)
    {
        var username = user.SsoUsername(company);
        lock (store.Lock)
            return store.Array("garvolinAlerts").Where(a => string.Equals(Store.Text(a, "company"), company, StringComparison.OrdinalIgnoreCase)
                    && username != null && string.Equals(Store.Text(a, "username"), username, StringComparison.OrdinalIgnoreCase)
                    && (subscriptions == null || subscriptions.Contains(Store.Text(a, "alertSubscription"))))
                .Select(a =>
                {
                    var alert = a.DeepClone().AsObject();
                    alert["received"] = DateTime.Today.AddDays(-Num(a, "daysAgo")) + TimeSpan.Parse(Store.Text(a, "time") ?? "00:00");
                    return alert;
                })
                .Where(a => !restrictByDate || (DateTime)a["received"] >= DateTime.Today.AddDays(-30))
                .OrderByDescending(a => (DateTime)a["received"]).ToList();
    }

    /// <summary>
    /// The user's status at Schwab as a fault code (null: normal): not enrolled, or enrolled and waiting for the one time
    /// passcode (a passcode given is checked and, when right, ends the wait). Other companies need neither.
    /// </summary>
    private static string UserStatus(Store store, UserSettings user, string company, string otpCode)
    {
        if (!string.Equals(company, "SCHWAB", StringComparison.OrdinalIgnoreCase)) return null;
        lock (store.Lock)
        {
            var enrollment = Enrollment(store, user.SsoUsername("SCHWAB"));
            if (enrollment == null || Store.Text(enrollment, "enrolled") != "true") return "RRBI1503";
            if (Store.Text(enrollment, "otpVerified") == "true") return null;
            if (string.IsNullOrEmpty(otpCode)) return "SEC-008";
            if (otpCode.Trim() != Store.Text(enrollment, "otpCode")) return "SEC-010";
            enrollment["otpVerified"] = true;
            return null;
        }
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
