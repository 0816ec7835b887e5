// Stands in for the content back ends of the Business Builder API (/bb-api): the site materials per category with
// their files, thumbnails, video links and outside links (Data/materials.json), the marketing and compliance blobs
// (Data/marketingMaterials.json, complianceMaterials.json; DisplayName of a compliance blob is URL-encoded, as that
// API sends it), the important update cards (Data/importantUpdates.json), the final expense carrier links
// (Data/fexCarriers.json), the Annuity Specs address and the Annuity Rate Watch key. Files are PDF pages made from
// each item's text; thumbnails are pictures naming the item. Outside sites are the /sso-landing stand-ins.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace SolsaTec.StandIn;

public static class Content
{
    private static readonly string[] Categories = ["Compliance", "Marketing", "ImportantUpdates", "SupportCenter", "Training", "ContractingTrainingMaterials"];

    public static void MapContent(this WebApplication app)
    {
        var materials = "/bb-api/Materials/Wholesalers/{wholesalerId}/{category}";

        app.MapGet(materials, (Store store, string wholesalerId, string category, string thumbnailImageHeight, string thumbnailImageWidth) =>
            !Categories.Contains(category, StringComparer.OrdinalIgnoreCase) ? Results.NotFound()
            : Results.Json(store.Array("materials").Where(m => Eq(Store.Text(m, "category"), category)).Select(m => new
            {
                documentId = (int)m["documentId"], displayName = Store.Text(m, "displayName"), description = Store.Text(m, "description"),
                categoryTier2 = Store.Text(m, "categoryTier2"), documentType = (int)m["documentType"],
                externalLinkUrl = Store.Text(m, "externalLinkUrl") ?? "",
                thumbnailUri = Thumbnail(Store.Text(m, "displayName"), category, Int(thumbnailImageHeight), Int(thumbnailImageWidth)),
            })));

        app.MapGet(materials + "/{id:int}/download", (Store store, string category, int id) =>
            Material(store, category, id) is { } m && (int)m["documentType"] == 0
                ? Results.File(Pdf(Store.Text(m, "displayName"), Store.Text(m, "text")), "application/pdf", Slug(Store.Text(m, "displayName")) + ".pdf")
                : Results.NotFound());

        // A video is watched on the video host through an address that is good for accessDurationSeconds.
        app.MapGet(materials + "/{id:int}/view", (IConfiguration config, Store store, string category, int id, int accessDurationSeconds) =>
        {
            if (Material(store, category, id) is not { } m || (int)m["documentType"] != 1) return Results.NotFound();
            if (accessDurationSeconds <= 0) return Results.BadRequest("accessDurationSeconds must be positive.");
            var token = Tokens.ForUser(config.User(), "video", DateTimeOffset.UtcNow.AddSeconds(accessDurationSeconds), new { documentId = id });
            return Results.Text($"/sso-landing/videos/{Slug(Store.Text(m, "displayName"))}?token={token}");
        });

        MapBlobs(app, "/bb-api" + app.Configuration.Client("ClientConfiguration:MarketingEndpoint"), "marketingMaterials");
        MapBlobs(app, "/bb-api" + app.Configuration.Client("ClientConfiguration:ComplianceMaterialEndpoint"), "complianceMaterials");

        app.MapGet("/bb-api" + app.Configuration.Client("ClientConfiguration:ImportantUpdatesEndpoint"), (Store store) =>
            Results.Json(store.Array("importantUpdates").Select(u => new
            {
                displayName = Store.Text(u, "displayName"), url = Store.Text(u, "url"), thumbnailBlob = Thumbnail(Store.Text(u, "displayName"), "Update", 300, 231),
            })));

        app.MapGet("/bb-api/SalesTools/Fex/Carriers", (Store store) =>
            Results.Json(store.Array("fexCarriers").Select(c => new
            {
                label = Store.Text(c, "label"), url = Store.Text(c, "url"), imageUrl = Thumbnail(Store.Text(c, "label"), "Carrier", 80, 200),
            })));

        // Annuity Specs is opened signed in: its address carries a token for the user.
        app.MapGet("/api/AnnuitySpecs", (HttpContext context, IConfiguration config) =>
            Bff.Current(context) == null ? Results.Unauthorized()
            : Results.Text("/sso-landing/annuity-specs?token=" + Tokens.ForUser(config.User(), "annuityspecs", DateTimeOffset.UtcNow.AddMinutes(config.GetValue("SsoTokenMinutes", 5)))));

        app.MapGet("/bb-api" + app.Configuration.Client("ClientConfiguration:AnnuityRateWatch") + "/v2/Key", (HttpContext context, IConfiguration config) =>
            Bff.Current(context) == null ? Results.Unauthorized()
            : Results.Text(Tokens.ForUser(config.User(), "annuityratewatch", DateTimeOffset.UtcNow.AddMinutes(config.GetValue("SsoTokenMinutes", 5)))));

        app.MapGet("/bb-api/Thumbnail", (string title, string label, int? height, int? width) =>
        {
            int h = height ?? 300, w = width ?? 231;
            var svg = new StringBuilder($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{w}\" height=\"{h}\"><rect width=\"100%\" height=\"100%\" fill=\"#e3eaf1\"/>"
                + $"<text x=\"12\" y=\"24\" font-family=\"sans-serif\" font-size=\"12\" fill=\"#55687a\">{WebUtility.HtmlEncode(label)}</text>");
            var lines = Wrap(title ?? "", Math.Max(8, w / 11));
            for (var i = 0; i < lines.Count; i++)
                svg.Append($"<text x=\"50%\" y=\"{h / 2 + (i - lines.Count / 2.0 + 0.7) * 20:0}\" text-anchor=\"middle\" font-family=\"sans-serif\" font-size=\"16\" font-weight=\"bold\" fill=\"#1f3346\">{WebUtility.HtmlEncode(lines[i])}</text>");
            return Results.Text(svg.Append("</svg>").ToString(), "image/svg+xml");
        });
    }

    /// <summary>GET {base}/v2/Materials lists the blobs, GET {base}/v2/Material?blobName= answers one blob's file.</summary>
    private static void MapBlobs(WebApplication app, string path, string data)
    {
        app.MapGet(path + "/v2/Materials", (Store store) => Results.Json(store.Array(data).Select(b => new
        {
            fileName = Store.Text(b, "fileName"), blobName = Store.Text(b, "blobName"), displayName = Store.Text(b, "displayName"),
            thumbnailBlob = Thumbnail(WebUtility.UrlDecode(Store.Text(b, "displayName")), data.StartsWith("marketing") ? "Marketing" : "Compliance", 300, 231),
        })));
        app.MapGet(path + "/v2/Material", (Store store, string blobName) =>
            store.Array(data).FirstOrDefault(b => Store.Text(b, "blobName") == blobName) is { } blob
                ? Results.File(Pdf(WebUtility.UrlDecode(Store.Text(blob, "displayName")), Store.Text(blob, "text")), "application/pdf", Store.Text(blob, "fileName"))
                : Results.NotFound());
    }

    private static JsonNode Material(Store store, string category, int id) =>
        store.Array("materials").FirstOrDefault(m => (int)m["documentId"] == id && Eq(Store.Text(m, "category"), category));

    private static string Thumbnail(string title, string label, int? height, int? width) =>
        $"/bb-api/Thumbnail?title={Uri.EscapeDataString(title ?? "")}&label={Uri.EscapeDataString(label)}&height={height ?? 300}&width={width ?? 231}";

    // The client sends an empty value for "no size".
    private static int? Int(string value) => int.TryParse(value, out var n) ? n : null;

    private static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    private static string Slug(string name) => string.Join('-', (name ?? "").ToLowerInvariant().Split(' ', '/', '&').Where(p => p.Length > 0));

    private static List<string> Wrap(string text, int width)
    {
        var lines = new List<string> { "" };
        foreach (var word in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            if (lines[^1].Length == 0 || lines[^1].Length + word.Length < width) lines[^1] = (lines[^1] + " " + word).Trim();
            else lines.Add(word);
        return lines;
    }

    /// <summary>A one-page PDF: the title, then the text wrapped to the page.</summary>
    public static byte[] Pdf(string title, string text)
    {
        static string Esc(string s) => new string(s.Where(c => c < 128).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var stream = new StringBuilder($"BT /F1 18 Tf 72 720 Td ({Esc(title)}) Tj /F1 11 Tf 16 TL 0 -12 Td");
        foreach (var line in Wrap(text ?? "", 90)) stream.Append($" T* ({Esc(line)}) Tj");
        stream.Append(" ET");
        string[] objects =
        [
            "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
            "<</Type/Page/Parent 2 0 R/MediaBox[0 0 612 792]/Resources<</Font<</F1 4 0 R>>>>/Contents 5 0 R>>",
            "<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>", $"<</Length {stream.Length}>>\nstream\n{stream}\nendstream",
        ];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<</Size {objects.Length + 1}/Root 1 0 R>>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
