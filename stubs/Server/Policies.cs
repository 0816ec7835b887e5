// Stands in for the policy API (/policy-api, the PolicyClient paths: pending and inforce cases of the wholesaler, of a
// subshop's downline or of one agent, and pending contracts) and for the Business Builder API's case documents
// (/bb-api/Policies), case notes (/bb-api/Cases) and commissions (/bb-api/Commissions: statements and carriers).
// Data: policyCases.json, caseAttachments.json (pages as text; uploads keep their bytes), caseNotes.json,
// commissionStatements.json, commissionCarriers.json. Their dates are moved so that 2026-12-18 reads as today.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace SolsaTec.StandIn;

public static class Policies
{
    public static void MapPolicies(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        MoveDates(store, (DateTime.Today - new DateTime(2026, 12, 18)).Days,
            "policyCases", "caseAttachments", "caseNotes", "commissionStatements");

        // GET {scope}cases/{pending|inforce}/{life|annuity}, {scope} = wholesalers/{id}/[subshops|agents/{contactId}/]
        app.MapGet("/policy-api/wholesalers/{wid}/cases/{status}/{lob}", (HttpContext c, IConfiguration config, string wid, string status, string lob) =>
            Cases(c, config, store, wid, null, null, status, lob));
        app.MapGet("/policy-api/wholesalers/{wid}/{tier:regex(^(subshops|agents)$)}/{cid:guid}/cases/{status}/{lob}",
            (HttpContext c, IConfiguration config, string wid, string tier, string cid, string status, string lob) =>
                Cases(c, config, store, wid, tier, cid, status, lob));
        app.MapGet("/policy-api/wholesalers/{wid}/contracts/{kind}", (HttpContext c, IConfiguration config, string wid, string kind) =>
            Contracts(c, config, store, wid, null, null, kind));
        app.MapGet("/policy-api/wholesalers/{wid}/{tier:regex(^(subshops|agents)$)}/{cid:guid}/contracts/{kind}",
            (HttpContext c, IConfiguration config, string wid, string tier, string cid, string kind) =>
                Contracts(c, config, store, wid, tier, cid, kind));
        app.MapGet("/policy-api/cache-freshness", () => Results.Ok());

        var docs = "/bb-api" + app.Configuration.Client("ClientConfiguration:PolicyEndpoint") + "/Wholesalers/{wid}/Case/{caseId:guid}/Attachments";
        app.MapGet(docs, (HttpContext c, Guid caseId) => Bff.Current(c) == null ? Results.Unauthorized()
            : Results.Json(Attachments(store, caseId).OrderByDescending(a => Store.Text(a, "createdOn")).Select(a => new
            {
                documentId = (int)a["documentId"], title = Store.Text(a, "title"), createdBy = Store.Text(a, "createdBy"),
                createdOn = Store.Text(a, "createdOn"), totalPages = a["pages"]?.AsArray().Count ?? 1,
            })));
        app.MapPost(docs, async (HttpContext c, IConfiguration config, Guid caseId) =>
        {
            if (Bff.Current(c) == null) return Results.Unauthorized();
            if (Case(store, caseId) == null) return Results.NotFound();
            if (!c.Request.HasFormContentType) return Results.BadRequest("No file was sent.");
            var form = await c.Request.ReadFormAsync();
            if (form.Files.Count == 0) return Results.BadRequest("No file was sent.");
            var user = config.User();
            var list = store.Array("caseAttachments");
            foreach (var file in form.Files)
            {
                using var buffer = new MemoryStream();
                await file.CopyToAsync(buffer);
                lock (store.Lock)
                    list.Add(new JsonObject
                    {
                        ["caseId"] = caseId.ToString(), ["documentId"] = list.Max(a => (int?)a["documentId"]) + 1 ?? 1,
                        ["title"] = file.FileName, ["createdBy"] = $"{user.GivenName} {user.FamilyName}",
                        ["createdOn"] = DateTime.UtcNow.ToString("s"), ["fileName"] = file.FileName,
                        ["contentType"] = ContentType(file), ["data"] = Convert.ToBase64String(buffer.ToArray()),
                        ["comments"] = form["Comments"].ToString(), ["lineOfBusiness"] = form["LineOfBusiness"].ToString(),
                    });
            }
            return Results.Ok();
        }).DisableAntiforgery();
        app.MapGet(docs + "/{documentId:int}/pages/{page:int}/preview", (HttpContext c, Guid caseId, int documentId, int page) =>
        {
            var doc = Attachments(store, caseId).FirstOrDefault(a => (int)a["documentId"] == documentId);
            var pages = doc?["pages"]?.AsArray();
            if (Bff.Current(c) == null) return Results.Unauthorized();
            if (doc == null || page < 1 || page > (pages?.Count ?? 1)) return Results.NotFound();
            if (pages == null && Store.Text(doc, "contentType").StartsWith("image/"))
                return Results.File(Convert.FromBase64String(Store.Text(doc, "data")), Store.Text(doc, "contentType"), $"page{page}");
            var lines = pages == null ? [Store.Text(doc, "fileName"), "No preview for this kind of file."] : pages[page - 1]!.ToString().Split('\n');
            var svg = new StringBuilder("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"612\" height=\"792\"><rect width=\"612\" height=\"792\" fill=\"white\" stroke=\"#999\"/>");
            svg.Append($"<text x=\"40\" y=\"50\" font-size=\"18\" font-weight=\"bold\">{WebUtility.HtmlEncode(Store.Text(doc, "title"))}</text>");
            for (var i = 0; i < lines.Length; i++)
                svg.Append($"<text x=\"40\" y=\"{90 + i * 24}\" font-size=\"14\">{WebUtility.HtmlEncode(lines[i])}</text>");
            svg.Append($"<text x=\"40\" y=\"760\" font-size=\"12\">Page {page} of {pages?.Count ?? 1}</text></svg>");
            return Results.File(Encoding.UTF8.GetBytes(svg.ToString()), "image/svg+xml", $"page{page}.svg");
        });
        app.MapGet(docs + "/{documentId:int}/download", (HttpContext c, Guid caseId, int documentId) =>
        {
            var doc = Attachments(store, caseId).FirstOrDefault(a => (int)a["documentId"] == documentId);
            if (Bff.Current(c) == null) return Results.Unauthorized();
            if (doc == null) return Results.NotFound();
            var bytes = doc["pages"] is JsonArray pages
                ? Encoding.UTF8.GetBytes(string.Join("\n\f", pages.Select(p => p!.ToString())))
                : Convert.FromBase64String(Store.Text(doc, "data"));
            return Results.File(bytes, Store.Text(doc, "contentType"), Store.Text(doc, "fileName"));
        });

        // POST {"caseId","note"}: a note on a pending case.
        app.MapPost("/bb-api/Cases/Cases/AddNote", (HttpContext c, IConfiguration config, JsonObject body) =>
        {
            if (Bff.Current(c) == null) return Results.Unauthorized();
            var note = Store.Text(body, "note");
            if (string.IsNullOrWhiteSpace(note)) return Results.BadRequest("A note is required.");
            if (!Guid.TryParse(Store.Text(body, "caseId"), out var caseId) || Case(store, caseId)?["status"]?.ToString() != "pending")
                return Results.NotFound();
            var user = config.User();
            lock (store.Lock)
                store.Array("caseNotes").Add(new JsonObject
                {
                    ["caseId"] = caseId.ToString(), ["note"] = note.Trim(), ["createdBy"] = $"{user.GivenName} {user.FamilyName}",
                    ["createdOn"] = DateTime.UtcNow.ToString("s"),
                });
            return Results.Ok();
        });

        var commissions = "/bb-api" + app.Configuration.Client("ClientConfiguration:CommissionsEndpoint");
        // Statements whose last pay date (or transaction date) lies in the range; Approved, NotApproved or All but void.
        app.MapGet(commissions + "/Statements", (HttpContext c, DateTime startDate, DateTime endDate, string dateFilterType, string paymentFilterType) =>
        {
            if (Bff.Current(c) == null) return Results.Unauthorized();
            if (endDate < startDate) return Results.BadRequest("The start date must be before the end date.");
            var dateField = dateFilterType == "TransactionDateRange" ? "transactionDate" : "lastPayDate";
            var items = store.Array("commissionStatements").Where(s =>
                    DateTime.TryParse(Store.Text(s, dateField), CultureInfo.InvariantCulture, out var d) && d.Date >= startDate.Date && d.Date <= endDate.Date)
                .Where(s => Store.Text(s, "status") is var status && paymentFilterType switch
                {
                    "Approved" => status.EndsWith("Approved"),
                    "NotApproved" => status == "PendingApproval",
                    _ => status != "Void",
                });
            return Results.Json(items);
        });
        app.MapGet(commissions + "/Carriers", () => Results.Json(store.Array("commissionCarriers").OrderBy(x => Store.Text(x, "name"))));
        app.MapPost(commissions + "/Carriers", (HttpContext c, JsonObject body) =>
        {
            if (Bff.Current(c) == null) return Results.Unauthorized();
            var name = Store.Text(body, "name")?.Trim();
            if (string.IsNullOrEmpty(name)) return Results.Text("A carrier name is required.", statusCode: 400);
            lock (store.Lock)
            {
                var list = store.Array("commissionCarriers");
                if (list.Any(x => string.Equals(Store.Text(x, "name"), name, StringComparison.OrdinalIgnoreCase)))
                    return Results.Text($"The carrier {name} is already in the list.", statusCode: 409);
                list.Add(new JsonObject { ["name"] = name });
            }
            return Results.Ok();
        });
        app.MapDelete(commissions + "/Carriers/{name}", (HttpContext c, string name) =>
        {
            if (Bff.Current(c) == null) return Results.Unauthorized();
            lock (store.Lock)
            {
                var list = store.Array("commissionCarriers");
                var carrier = list.FirstOrDefault(x => string.Equals(Store.Text(x, "name"), name, StringComparison.OrdinalIgnoreCase));
                return carrier != null && list.Remove(carrier) ? Results.NoContent() : Results.NotFound();
            }
        });
    }

    /// <summary>The cases of the scope, of that status and line of business; inforce ones by inforce date (startDate..endDate).</summary>
    private static IResult Cases(HttpContext c, IConfiguration config, Store store, string wid, string tier, string cid, string status, string lob)
    {
        if (Bff.Current(c) == null) return Results.Unauthorized();
        if (status is not ("pending" or "inforce") || lob is not ("life" or "annuity")) return Results.NotFound();
        var q = c.Request.Query;
        DateTime? start = DateTime.TryParse(q["startDate"], CultureInfo.InvariantCulture, out var s) ? s : null;
        DateTime? end = DateTime.TryParse(q["endDate"], CultureInfo.InvariantCulture, out var e) ? e : null;
        if (status == "inforce" && (start == null || end == null || end < start))
            return Results.BadRequest("startDate and endDate are required, and the end must not be before the start.");
        var items = InScope(config, store.Array("policyCases"), wid, tier, cid)
            .Where(x => Store.Text(x, "status") == status && Store.Text(x, "lineOfBusiness") == lob)
            .Where(x => status == "pending" || DateTime.TryParse(Store.Text(x, "inForceDate"), CultureInfo.InvariantCulture, out var d)
                && d.Date >= start.Value.Date && d.Date <= end.Value.Date);
        return Results.Json(items);
    }

    /// <summary>Contracts of the scope (the contracting stand-in fills "pendingContracts"): in progress, or active.</summary>
    private static IResult Contracts(HttpContext c, IConfiguration config, Store store, string wid, string tier, string cid, string kind)
    {
        if (Bff.Current(c) == null) return Results.Unauthorized();
        if (kind is not ("pending" or "active")) return Results.NotFound();
        var items = InScope(config, store.Array("pendingContracts"), wid, tier, cid)
            .Where(x => Store.Text(x, "contractStatus") is var status && (kind == "active" ? status == "Active"
                : status is not ("Active" or "Inactive" or "Withdrawn" or "Declined" or "Terminated")));
        return Results.Json(items);
    }

    /// <summary>All of the served wholesaler, a subshop's own and downline items (subshopContactId), or one agent's.</summary>
    private static IEnumerable<JsonNode> InScope(IConfiguration config, JsonArray items, string wid, string tier, string cid) =>
        !Guid.TryParse(wid, out var w) || w != Guid.Parse(config.Tenant().WholesalerId) ? []
        : items.Where(x => tier == null
            || Same(Store.Text(x, "agentContactId"), cid) || tier == "subshops" && Same(Store.Text(x, "subshopContactId"), cid)).ToList();

    /// <summary>The file's content type, else the one its extension tells.</summary>
    private static string ContentType(IFormFile file) =>
        !string.IsNullOrEmpty(file.ContentType) && file.ContentType != "application/octet-stream" ? file.ContentType
        : new Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider().TryGetContentType(file.FileName, out var type) ? type
        : "application/octet-stream";

    private static bool Same(string a, string b) => Guid.TryParse(a, out var x) && Guid.TryParse(b, out var y) && x == y;

    private static JsonNode Case(Store store, Guid caseId) =>
        store.Array("policyCases").FirstOrDefault(x => Same(Store.Text(x, "caseId"), caseId.ToString()));

    private static List<JsonNode> Attachments(Store store, Guid caseId)
    {
        lock (store.Lock) return store.Array("caseAttachments").Where(a => Same(Store.Text(a, "caseId"), caseId.ToString())).ToList();
    }

    /// <summary>Moves every date ("yyyy-MM-ddT...") of those arrays by that many days.</summary>
    private static void MoveDates(Store store, int days, params string[] names)
    {
        void Move(JsonNode node)
        {
            if (node is JsonArray array) foreach (var item in array) Move(item);
            else if (node is JsonObject o)
                foreach (var (key, value) in o.ToList())
                    if (value is JsonValue v && v.TryGetValue<string>(out var text) && text.Length >= 19 && text[10] == 'T'
                        && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                        o[key] = d.AddDays(days).ToString("s");
                    else Move(value);
        }
        if (days != 0) foreach (var name in names) Move(store.Array(name));
    }
}
