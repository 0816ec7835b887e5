// Stands in for the Power BI catalog API: the report catalog (Data/powerBiCatalog.json: [{categoryId, categoryName,
// reports: [{reportId, reportGUID, reportName}]}]) and one report with a fresh embed token for the asking contact.
using System.Text.Json.Nodes;

namespace SolsaTec.StandIn;

public static class PowerBiCatalog
{
    public static void MapPowerBiCatalog(this WebApplication app)
    {
        // A category with "siteTypes" is listed on those kinds of site only.
        app.MapGet("/powerbicatalog-api/{wholesalerId}/Reports", (IConfiguration config, Store store, string wholesalerId) =>
            Results.Json(store.Array("powerBiCatalog").Where(c => c["siteTypes"] is not JsonArray sites
                || sites.Any(s => string.Equals(s?.ToString(), config.Tenant().SiteType, StringComparison.OrdinalIgnoreCase)))));

        app.MapGet("/powerbicatalog-api/{wholesalerId}/Reports/{id:int}",
            (IConfiguration config, Store store, string wholesalerId, int id, string contactIdGUID, string accountIdGUID) =>
            {
                var category = store.Array("powerBiCatalog")
                    .FirstOrDefault(c => c["reports"]!.AsArray().Any(r => (int)r["reportId"] == id));
                if (category == null) return Results.NotFound();
                var report = category["reports"]!.AsArray().First(r => (int)r["reportId"] == id);
                var expires = DateTimeOffset.UtcNow.AddMinutes(config.GetValue("PowerBiTokenMinutes", 60));
                var token = Tokens.ForUser(config.User(), "powerbi", expires, new
                {
                    wholesalerId, reportGUID = report["reportGUID"]?.ToString(), reportName = report["reportName"]?.ToString(),
                    contactId = contactIdGUID, accountId = accountIdGUID,
                });
                return Results.Json(new { token, tokenExpiration = expires.UtcDateTime, category = category["categoryName"]?.ToString(), report });
            });
    }
}
