// Stands in for the contracting back ends that the contract pages call at the host root (/api/wholesalers/.../contractstatus,
// /api/Contracting/..., /api/contracting/..., /api/contractdetail/..., /Contract/...) and for the contract attachments of the
// Business Builder API (/bb-api{ContractsEndpoint}). Data: contracts.json (the served wholesaler's contracts with their
// requirements, progress and documents), contractCarriers.json (carriers, logo colours, commission levels). The user's
// answers to requirements (level, upline, SureLC, comments, uploads) are kept, as the real service does, in a contract
// cache that the client lays over the contract until contracting takes them in. It also gives the reports their
// pending contracts (store "pendingContracts") when no data of their own was loaded.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;

namespace SolsaTec.StandIn;

public static class Contracting
{
    private const long MaxUpload = 50L * 1024 * 1024;
    private static readonly string[] AllContracts = ["AgentSearchViewAllContracts", "AgentSearchEmbeddedViewAllContracts"];

    public static void MapContracting(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        if (store["pendingContracts"] == null) store["pendingContracts"] = PendingContracts(store);

        app.MapGet("/api/wholesalers/{wid}/contractstatus", (HttpContext c, IConfiguration config, string wid) => List(c, config, store, wid, "all"));
        app.MapGet("/api/wholesalers/{wid}/{tier:regex(^(subshops|agents)$)}/contractstatus", (HttpContext c, IConfiguration config, string wid, string tier) =>
            List(c, config, store, wid, tier));
        // A contract the user may not see, or that does not exist, is answered empty, as the contract service does.
        app.MapGet("/api/wholesalers/{wid}/contractstatus/{id:guid}", (HttpContext c, IConfiguration config, string wid, Guid id) =>
            Bff.Current(c) == null ? Results.Unauthorized()
            : Results.Json(Visible(config, store, wid).FirstOrDefault(x => Same(x, "contractDetailId", id)) ?? new JsonObject()));
        app.MapGet("/api/wholesalers/{wid}/contractdetail/{id:guid}/levels", (HttpContext c, IConfiguration config, string wid, Guid id) =>
            Visible(config, store, wid).FirstOrDefault(x => Same(x, "contractDetailId", id)) is { } contract
                ? Results.Json(Carrier(store, contract)?["levels"] ?? new JsonArray()) : Results.NotFound());
        app.MapGet("/api/contractdetail/{id:guid}/documents", (HttpContext c, IConfiguration config, Guid id) =>
            Visible(config, store, config.Tenant().WholesalerId).FirstOrDefault(x => Same(x, "contractDetailId", id)) is { } contract
                ? Results.Json(new
                {
                    contractRequirementDocuments = contract["documents"],
                    contractRequirementDocumentCache = Uploads(store, id).Select(u => new
                    {
                        documentId = Store.Text(u, "documentId"), documentTitle = Store.Text(u, "documentTitle"), uploadedBy = Store.Text(u, "uploadedBy"),
                        contentType = Store.Text(u, "contentType"), createdOn = Store.Text(u, "createdOn"),
                    }),
                })
                : Results.NotFound());

        app.MapGet("/api/Contracting/GetContractCacheKeys", () => Results.Json(Caches(store).Select(p => p.Key).ToList()));
        app.MapGet("/api/Contracting/GetContractCache/{id:guid}", (Guid id) =>
        {
            lock (store.Lock) return Results.Text(Caches(store)[id.ToString()]?.ToJsonString() ?? "", "application/json");
        });
        app.MapDelete("/api/Contracting/DeleteContractCache/{id:guid}", (Guid id) =>
        {
            lock (store.Lock) Caches(store).Remove(id.ToString());
            return Results.NoContent();
        });
        app.MapPost("/api/Contracting/ClientLogos", ([FromBody] int?[] ids) =>
            Results.Json(store.Array("contractCarriers").Where(x => ids.Contains((int)x["carrierId"]))
                .ToDictionary(x => (int)x["carrierId"], x => $"/api/Contracting/CarrierLogo/{x["carrierId"]}")));
        app.MapGet("/api/Contracting/DetailLogo/{carrierId:int}", (int carrierId) =>
            store.Array("contractCarriers").Any(x => (int)x["carrierId"] == carrierId) ? Results.Text($"/api/Contracting/CarrierLogo/{carrierId}") : Results.NotFound());
        app.MapGet("/api/Contracting/CarrierLogo/{carrierId:int}", (int carrierId) =>
        {
            if (store.Array("contractCarriers").FirstOrDefault(x => (int)x["carrierId"] == carrierId) is not { } carrier) return Results.NotFound();
            var initials = string.Concat(Store.Text(carrier, "name").Split(' ').Take(2).Select(w => w[0]));
            return Results.Text($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"40\" height=\"40\"><rect width=\"40\" height=\"40\" rx=\"8\" fill=\"{Store.Text(carrier, "color")}\"/>"
                + $"<text x=\"20\" y=\"26\" text-anchor=\"middle\" font-family=\"sans-serif\" font-size=\"16\" font-weight=\"bold\" fill=\"#fff\">{initials}</text></svg>", "image/svg+xml");
        });

        var requirement = "/api/contracting/{contractId:guid}/requirements/{requirementId:guid}";
        app.MapPost(requirement + "/comments", (HttpContext c, IConfiguration config, Guid contractId, Guid requirementId, JsonObject body) =>
        {
            var text = Store.Text(body, "comment")?.Trim();
            if (Find(c, config, store, contractId, requirementId, null) is { } refusal) return refusal;
            if (string.IsNullOrEmpty(text) || text.Length > 500) return Results.BadRequest("A comment has 1 to 500 characters.");
            var user = config.User();
            var comment = new JsonObject
            {
                ["commentId"] = Guid.NewGuid().ToString(), ["requirementId"] = requirementId.ToString(), ["comment"] = text,
                ["timeStamp"] = DateTime.Now.ToString("s"), ["direction"] = 1, ["contactName"] = $"{user.GivenName} {user.FamilyName}",
            };
            lock (store.Lock) CacheRequirement(store, contractId, requirementId)["comments"]![Store.Text(comment, "commentId")] = comment.DeepClone();
            return Results.Json(comment);
        });
        app.MapPut(requirement + "/surelc", (HttpContext c, IConfiguration config, Guid contractId, Guid requirementId) =>
            Answer(c, config, store, contractId, requirementId, 3, null));
        app.MapPut(requirement + "/upline", (HttpContext c, IConfiguration config, Guid contractId, Guid requirementId, JsonObject body) =>
            Store.Text(body, "upline")?.Trim() is not { Length: > 0 and <= 100 } upline ? Results.BadRequest("An upline has 1 to 100 characters.")
            : Answer(c, config, store, contractId, requirementId, 2, new JsonObject { ["upline"] = upline }));
        app.MapPut(requirement + "/level", (HttpContext c, IConfiguration config, Guid contractId, Guid requirementId, JsonObject body) =>
        {
            var contract = Visible(config, store, config.Tenant().WholesalerId).FirstOrDefault(x => Same(x, "contractId", contractId));
            var level = (Carrier(store, contract)?["levels"] as JsonArray)?.FirstOrDefault(l => Store.Text(l, "commissionLevelId").Equals(Store.Text(body, "levelId"), StringComparison.OrdinalIgnoreCase));
            var name = Store.Text(body, "levelName");
            return level == null || name?.StartsWith(Store.Text(level, "commissionLevel")!) != true ? Results.BadRequest("That level is not one of the carrier's.")
                : Answer(c, config, store, contractId, requirementId, 1, new JsonObject { ["levelId"] = Store.Text(level, "commissionLevelId"), ["levelName"] = name });
        });

        // The blank form of a requirement (by requirement id) or a document named by a requirement (by document id).
        app.MapGet("/api/contracting/documents/{type}/{id:guid}", (HttpContext c, IConfiguration config, string type, Guid id) =>
        {
            var byRequirement = type is "RequirementId" or "RequirementDocument" or "1";
            if (!byRequirement && type is not ("DocumentId" or "Document" or "2")) return Results.BadRequest("Unknown file id type.");
            var req = Visible(config, store, config.Tenant().WholesalerId).SelectMany(x => x["contractRequirements"]!.AsArray())
                .FirstOrDefault(r => byRequirement ? Same(r, "requirementId", id) && Store.Text(r, "fileId") != null : Same(r, "documentId", id));
            if (Bff.Current(c) == null) return Results.Unauthorized();
            var title = Store.Text(req, "item");
            return req == null ? Results.NotFound()
                : Results.File(Content.Pdf(title + (byRequirement ? " (blank form)" : ""), PlainText(Store.Text(req, "detail"))), "application/pdf", title + ".pdf");
        });

        app.MapPost("/api/contracting/requirements/upload", async (HttpContext c, IConfiguration config, Guid id) =>
        {
            var contract = Visible(config, store, config.Tenant().WholesalerId)
                .FirstOrDefault(x => x["contractRequirements"]!.AsArray().Any(r => Same(r, "requirementId", id)));
            if (Bff.Current(c) == null) return Results.Unauthorized();
            if (contract == null) return Results.NotFound();
            if (!c.Request.HasFormContentType) return Results.BadRequest("No file was sent.");
            var form = await c.Request.ReadFormAsync();
            if (form.Files.Count == 0) return Results.BadRequest("No file was sent.");
            if (form.Files.FirstOrDefault(f => f.Length > MaxUpload) is { } big) return Results.BadRequest($"{big.FileName} is larger than 50 MB.");
            var user = config.User();
            var added = new List<object>();
            foreach (var file in form.Files)
            {
                using var buffer = new MemoryStream();
                await file.CopyToAsync(buffer);
                var doc = new
                {
                    documentId = Guid.NewGuid().ToString(), documentTitle = file.FileName, uploadedBy = $"{user.GivenName} {user.FamilyName}",
                    contentType = ContentType(file), createdOn = DateTime.Now.ToString("s"),
                };
                var stored = (JsonObject)JsonNode.Parse(System.Text.Json.JsonSerializer.Serialize(doc))!;
                stored["contractDetailId"] = Store.Text(contract, "contractDetailId");
                stored["requirementId"] = id.ToString();
                stored["data"] = Convert.ToBase64String(buffer.ToArray());
                lock (store.Lock) store.Array("contractUploads").Add(stored);
                added.Add(doc);
            }
            lock (store.Lock) ForReview(store, Guid.Parse(Store.Text(contract, "contractId")!), id);
            return Results.Json(added);
        }).DisableAntiforgery().WithMetadata(new RequestSizeLimitAttribute(4 * MaxUpload));

        app.MapGet("/Contract/{detailId:guid}/Document/{documentId:int}", (HttpContext c, IConfiguration config, Guid detailId, int documentId) =>
            Document(c, config, store, detailId, documentId) is { } doc
                ? Results.File(Content.Pdf(Store.Text(doc, "documentTitle"), $"Uploaded by {Store.Text(doc, "uploadedBy")} on {Store.Text(doc, "createdOn")}"), "application/pdf", Store.Text(doc, "documentTitle") + ".pdf")
                : Results.NotFound());
        app.MapGet("/Contract/{detailId:guid}/Document/{documentId:int}/Preview", (HttpContext c, IConfiguration config, Guid detailId, int documentId) =>
            Document(c, config, store, detailId, documentId) is { } doc ? Results.File(PagePicture(documentId), "image/png") : Results.NotFound());
        app.MapGet("/Contract/{detailId:guid}/CachedDocument/{documentId:guid}", (HttpContext c, Guid detailId, Guid documentId) =>
            Bff.Current(c) != null && Uploads(store, detailId).FirstOrDefault(u => Same(u, "documentId", documentId)) is { } doc
                ? Results.File(Convert.FromBase64String(Store.Text(doc, "data")!), Store.Text(doc, "contentType"), Store.Text(doc, "documentTitle"))
                : Results.NotFound());
        // Only pictures can be shown before the document store has taken an upload in.
        app.MapGet("/Contract/{detailId:guid}/CachedDocument/{documentId:guid}/Preview", (HttpContext c, Guid detailId, Guid documentId) =>
            Bff.Current(c) == null || Uploads(store, detailId).FirstOrDefault(u => Same(u, "documentId", documentId)) is not { } doc ? Results.NotFound()
            : Store.Text(doc, "contentType")!.StartsWith("image/") ? Results.File(Convert.FromBase64String(Store.Text(doc, "data")!), Store.Text(doc, "contentType"))
            : Results.Json(new { fileNotReady = true }, statusCode: 400));

        MapAttachments(app, store);
    }

    /// <summary>The contract attachments of the documents view: the contract's documents and the files attached there.</summary>
    private static void MapAttachments(WebApplication app, Store store)
    {
        var docs = "/bb-api" + app.Configuration.Client("ClientConfiguration:ContractsEndpoint") + "/Wholesalers/{wid}/Contract/{contractId:guid}/Attachments";
        app.MapGet(docs, (HttpContext c, IConfiguration config, string wid, Guid contractId) =>
            Bff.Current(c) == null ? Results.Unauthorized()
            : Results.Json(Attachments(config, store, wid, contractId).Select(a => new
            {
                documentId = (int)a["documentId"], title = Store.Text(a, "documentTitle"), createdBy = Store.Text(a, "uploadedBy"),
                createdOn = Store.Text(a, "createdOn"), totalPages = (int?)a["pageCount"] ?? 1,
            })));
        app.MapPost(docs, async (HttpContext c, IConfiguration config, string wid, Guid contractId) =>
        {
            if (Bff.Current(c) == null || c.Request.Headers["X-CSRF"] != "1") return Results.Unauthorized();
            if (Visible(config, store, wid).FirstOrDefault(x => Same(x, "contractId", contractId)) == null) return Results.NotFound();
            var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
            if (form == null || form.Files.Count == 0) return Results.BadRequest("No file was sent.");
            if (form.Files.Any(f => f.Length > MaxUpload)) return Results.BadRequest("A file is larger than 50 MB.");
            var user = config.User();
            foreach (var file in form.Files)
            {
                using var buffer = new MemoryStream();
                await file.CopyToAsync(buffer);
                lock (store.Lock)
                {
                    var list = store.Array("contractAttachments");
                    list.Add(new JsonObject
                    {
                        ["contractId"] = contractId.ToString(), ["documentId"] = 90000 + list.Count, ["documentTitle"] = file.FileName,
                        ["uploadedBy"] = $"{user.GivenName} {user.FamilyName}", ["createdOn"] = DateTime.Now.ToString("s"), ["pageCount"] = 1,
                        ["contentType"] = ContentType(file), ["data"] = Convert.ToBase64String(buffer.ToArray()),
                        ["comments"] = form["Comments"].ToString(), ["lineOfBusiness"] = form["LineOfBusiness"].ToString(),
                    });
                }
            }
            return Results.Ok();
        }).DisableAntiforgery().WithMetadata(new RequestSizeLimitAttribute(4 * MaxUpload));
        app.MapGet(docs + "/{documentId:int}/pages/{page:int}/preview", (HttpContext c, IConfiguration config, string wid, Guid contractId, int documentId, int page) =>
        {
            var doc = Attachments(config, store, wid, contractId).FirstOrDefault(a => (int)a["documentId"] == documentId);
            if (Bff.Current(c) == null) return Results.Unauthorized();
            if (doc == null || page < 1 || page > ((int?)doc["pageCount"] ?? 1)) return Results.NotFound();
            if (doc["data"] != null && Store.Text(doc, "contentType")!.StartsWith("image/"))
                return Results.File(Convert.FromBase64String(Store.Text(doc, "data")!), Store.Text(doc, "contentType"), $"page{page}");
            return Results.File(PagePicture(documentId * 100 + page), "image/png", $"page{page}.png");
        });
        app.MapGet(docs + "/{documentId:int}/download", (HttpContext c, IConfiguration config, string wid, Guid contractId, int documentId) =>
        {
            var doc = Attachments(config, store, wid, contractId).FirstOrDefault(a => (int)a["documentId"] == documentId);
            if (Bff.Current(c) == null) return Results.Unauthorized();
            if (doc == null) return Results.NotFound();
            return doc["data"] != null
                ? Results.File(Convert.FromBase64String(Store.Text(doc, "data")!), Store.Text(doc, "contentType"), Store.Text(doc, "documentTitle"))
                : Results.File(Content.Pdf(Store.Text(doc, "documentTitle"), $"Uploaded by {Store.Text(doc, "uploadedBy")}"), "application/pdf", Store.Text(doc, "documentTitle") + ".pdf");
        });
    }

    /// <summary>The contracts of the tier: all of the served wholesaler's, a subshop's (subshopContactId) or the agent's own.</summary>
    private static IResult List(HttpContext c, IConfiguration config, Store store, string wid, string tier)
    {
        if (Bff.Current(c) == null) return Results.Unauthorized();
        var user = config.User();
        var allowed = tier switch
        {
            "all" => AllContracts,
            "subshops" => ["AgentSearchViewContractsFromSubshop"],
            _ => new[] { "AgentSearchViewAssignedContracts" },
        };
        if (!allowed.Any(p => user.Permissions.Contains(p, StringComparer.OrdinalIgnoreCase))) return Results.StatusCode(403);
        return Results.Json(InTier(config, store, wid, tier).Select(Public));
    }

    private static IEnumerable<JsonNode> InTier(IConfiguration config, Store store, string wid, string tier)
    {
        if (!Guid.TryParse(wid, out var w) || w != Guid.Parse(config.Tenant().WholesalerId)) return [];
        var me = Guid.TryParse(config.User().ContactId, out var id) ? id : Guid.Empty;
        lock (store.Lock)
            return store.Array("contracts").Where(x => tier == "all" || Same(x, tier == "subshops" ? "subshopContactId" : "agentId", me)
                || tier == "subshops" && Same(x, "agentId", me)).ToList();
    }

    /// <summary>The contracts the user sees through the broadest tier their permissions give.</summary>
    private static IEnumerable<JsonNode> Visible(IConfiguration config, Store store, string wid)
    {
        var permissions = config.User().Permissions;
        bool Has(string p) => permissions.Contains(p, StringComparer.OrdinalIgnoreCase);
        var tier = AllContracts.Any(Has) ? "all" : Has("AgentSearchViewContractsFromSubshop") ? "subshops" : Has("AgentSearchViewAssignedContracts") ? "agents" : null;
        return tier == null ? [] : InTier(config, store, wid, tier);
    }

    /// <summary>The contract without the fields only this back end uses.</summary>
    private static JsonNode Public(JsonNode contract)
    {
        var copy = contract.DeepClone().AsObject();
        copy.Remove("subshopContactId");
        copy.Remove("documents");
        return copy;
    }

    private static JsonNode Carrier(Store store, JsonNode contract) =>
        contract == null ? null : store.Array("contractCarriers").FirstOrDefault(x => (int)x["carrierId"] == (int)contract["carrierId"]);

    /// <summary>Null when the user may act on that requirement of that contract, else the refusal.</summary>
    private static IResult Find(HttpContext c, IConfiguration config, Store store, Guid contractId, Guid requirementId, int? action)
    {
        if (Bff.Current(c) == null) return Results.Unauthorized();
        var contract = Visible(config, store, config.Tenant().WholesalerId).FirstOrDefault(x => Same(x, "contractId", contractId));
        var req = contract?["contractRequirements"]!.AsArray().FirstOrDefault(r => Same(r, "requirementId", requirementId));
        if (req == null) return Results.NotFound();
        return action == null || (int?)req["action"]?["value"] == action ? null : Results.BadRequest("The requirement asks for another action.");
    }

    /// <summary>Keeps the user's answer to the requirement and hands it to contracting for review.</summary>
    private static IResult Answer(HttpContext c, IConfiguration config, Store store, Guid contractId, Guid requirementId, int action, JsonObject answer)
    {
        if (Find(c, config, store, contractId, requirementId, action) is { } refusal) return refusal;
        lock (store.Lock)
        {
            ForReview(store, contractId, requirementId);
            if (answer != null) CacheRequirement(store, contractId, requirementId)["answer"] = answer;
        }
        return Results.NoContent();
    }

    private static void ForReview(Store store, Guid contractId, Guid requirementId)
    {
        var entry = CacheRequirement(store, contractId, requirementId);
        entry["responsibleParty"] = new JsonObject { ["value"] = 3, ["name"] = "Contracting" };
        entry["status"] = new JsonObject { ["value"] = 2, ["name"] = "Ready For Review" };
    }

    private static JsonObject Caches(Store store) => (JsonObject)(store["contractCache"] ??= new JsonObject());

    private static JsonObject CacheRequirement(Store store, Guid contractId, Guid requirementId)
    {
        var caches = Caches(store);
        var cache = (JsonObject)(caches[contractId.ToString()] ??= new JsonObject { ["requirements"] = new JsonObject() });
        cache["lastModifiedDate"] = DateTime.Now.ToString("s");
        var requirements = cache["requirements"]!.AsObject();
        return (JsonObject)(requirements[requirementId.ToString()] ??= new JsonObject { ["comments"] = new JsonObject() });
    }

    private static List<JsonNode> Uploads(Store store, Guid detailId)
    {
        lock (store.Lock) return store.Array("contractUploads").Where(u => Same(u, "contractDetailId", detailId)).ToList();
    }

    private static JsonNode Document(HttpContext c, IConfiguration config, Store store, Guid detailId, int documentId) =>
        Bff.Current(c) == null ? null
        : Visible(config, store, config.Tenant().WholesalerId).FirstOrDefault(x => Same(x, "contractDetailId", detailId))?["documents"]?.AsArray()
            .FirstOrDefault(d => (int)d["documentId"] == documentId);

    private static List<JsonNode> Attachments(IConfiguration config, Store store, string wid, Guid contractId)
    {
        var contract = Visible(config, store, wid).FirstOrDefault(x => Same(x, "contractId", contractId));
        if (contract == null) return [];
        lock (store.Lock)
            return contract["documents"]!.AsArray().Concat(store.Array("contractAttachments").Where(a => Same(a, "contractId", contractId))).ToList();
    }

    /// <summary>The contracts as the policy API's pending contracts list them.</summary>
    private static JsonArray PendingContracts(Store store) => new(store.Array("contracts").Select(x =>
    {
        var open = x["contractRequirements"]!.AsArray().Where(r => (int)r["crmRequirementStatus"]!["value"] != 3).ToList();
        return (JsonNode)new JsonObject
        {
            ["agentContactId"] = Store.Text(x, "agentId"), ["subshopContactId"] = Store.Text(x, "subshopContactId"), ["contractId"] = Store.Text(x, "contractId"),
            ["agentName"] = Store.Text(x, "agentName"), ["agentNumber"] = Store.Text(x, "agentNumber"), ["carrierName"] = Store.Text(x, "carrierName"),
            ["insuranceLine"] = Store.Text(x, "lineOfBusiness") == "Annuity" ? "ANN" : "LIF", ["contractType"] = Store.Text(x, "contractType"),
            ["npn"] = Store.Text(x, "npn"), ["level"] = Store.Text(x, "level"), ["immediateUpline"] = Store.Text(x, "immediateUpline"),
            ["contractStatus"] = Store.Text(x["currentStatus"], "name"), ["lastChangeDate"] = Store.Text(x, "lastModifiedDate"),
            ["requirementAlert"] = open.Any(r => (int)r["responsibleParty"]!["value"] <= 2),
            ["requirements"] = new JsonArray(open.Select(r => (JsonNode)new JsonObject
            {
                ["type"] = Store.Text(r, "item"), ["items"] = new JsonArray(PlainText(Store.Text(r, "detail"))),
            }).ToArray()),
        };
    }).ToArray());

    /// <summary>The part's type, or the one its file name gives when the browser sent none.</summary>
    private static string ContentType(IFormFile file) =>
        file.ContentType is { Length: > 0 } type && type != "application/octet-stream" ? type
        : new Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider().TryGetContentType(file.FileName, out var guessed) ? guessed : "application/octet-stream";

    private static bool Same(JsonNode node, string property, Guid id) => Guid.TryParse(Store.Text(node, property), out var g) && g == id;

    private static string PlainText(string html) =>
        WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(html ?? "", "<[^>]*>", "")).Trim();

    /// <summary>A page picture (PNG): a white sheet with a coloured heading band and grey text lines, drawn from the seed.</summary>
    private static byte[] PagePicture(int seed)
    {
        const int w = 306, h = 396;
        var band = new[] { (31, 78, 121), (122, 62, 157), (46, 125, 50), (179, 92, 0) }[Math.Abs(seed) % 4];
        var raw = new byte[h * (w * 3 + 1)];
        for (var y = 0; y < h; y++)
            for (var x = 0; x < w; x++)
            {
                var line = y >= 80 && (y - 80) % 18 < 6 && x >= 24 && x < w - 24 - (y * 7 + seed) % 90;
                var (r, g, b) = y is >= 24 and < 56 && x is >= 24 and < 220 ? band : line ? (200, 200, 200) : x == 0 || y == 0 || x == w - 1 || y == h - 1 ? (150, 150, 150) : (255, 255, 255);
                var i = y * (w * 3 + 1) + 1 + x * 3;
                (raw[i], raw[i + 1], raw[i + 2]) = ((byte)r, (byte)g, (byte)b);
            }
        using var png = new MemoryStream();
        png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        Chunk(png, "IHDR", [0, 0, w >> 8, w & 255, 0, 0, h >> 8, h & 255, 8, 2, 0, 0, 0]);
        using (var z = new MemoryStream())
        {
            using (var zlib = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) zlib.Write(raw);
            Chunk(png, "IDAT", z.ToArray());
        }
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        uint crc = 0xFFFFFFFF;
        foreach (var b in body)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
        }
        crc ^= 0xFFFFFFFF;
        png.Write([(byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length]);
        png.Write(body);
        png.Write([(byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc]);
    }
}
