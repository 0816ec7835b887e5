// Stands in for the Business Builder API (/bb-api) as far as the shell calls it: the sales tools' single sign-on
// tokens (iPipeline, Winflex, Ensight, Firelight; made fresh per call, refused with 422 when the user lacks the tool's
// permission), the contacts (Data/contacts.json) and the dashboard alert text by site type (Data/dashboardAlerts.json).

namespace SolsaTec.StandIn;

public static class BbApi
{
    public static void MapBbApi(this WebApplication app)
    {
        var sso = "/bb-api" + app.Configuration.Client("ClientConfiguration:SSOEndpoint");

        app.MapGet(sso + "/IPipeline/{gaid?}", (HttpContext context, IConfiguration config, string gaid) =>
            SsoToken(context, config, "ipipeline", new { gaid }, "BBIGo", "BBLifePipeQuote", "BBIPipelineNeedsAnalysis",
                "BBIPipelineProductList", "BBIPipelineForms"));
        app.MapGet(sso + "/winflex", (HttpContext context, IConfiguration config) =>
            SsoToken(context, config, "winflex", null, "BBWinflex"));
        app.MapGet(sso + "/Firelight", (HttpContext context, IConfiguration config) =>
            SsoToken(context, config, "firelight", new { brandingId = config.Tenant().FirelightBrandingId }, "BBFirelight", "BBWriteNow"));
        app.MapGet(sso + "/Wholesalers/{wholesalerId}/Firelight/{role}", (HttpContext context, IConfiguration config, string wholesalerId, string role) =>
            SsoToken(context, config, "firelight", new { wholesalerId, role }, "BBEapp" + role));
        app.MapGet(sso + "/Ensight/{product}", (HttpContext context, IConfiguration config, string product) =>
        {
            var permission = product.Equals("quote", StringComparison.OrdinalIgnoreCase) ? "BBEnsightQuote" : "BBEnsightPresentation";
            return Refusal(context, config, "ensight", permission) ?? Results.Json(new
            {
                ssoUrl = $"{Bff.LocalUrl(config["EnsightUrl"])}/{Uri.EscapeDataString(product)}?token={NewToken(config, "ensight", new { product })}",
            });
        });

        app.MapGet("/bb-api/Contacts/{id:guid}", (Store store, Guid id) =>
            store.Array("contacts").FirstOrDefault(c => Guid.TryParse(Store.Text(c, "id"), out var g) && g == id) is { } contact
                ? Results.Json(contact) : Results.NotFound());

        app.MapGet(app.Configuration.Client("DashboardAlertUrl") + "/{siteType}", (Store store, string siteType) =>
            Store.Text(store["dashboardAlerts"], siteType) is { Length: > 0 } text ? Results.Text(text) : Results.NoContent());
    }

    private static IResult SsoToken(HttpContext context, IConfiguration config, string audience, object claims, params string[] anyOf) =>
        Refusal(context, config, audience, anyOf) ?? Results.Text(NewToken(config, audience, claims));

    /// <summary>401 with no session, 422 when the user has none of the permissions, else null.</summary>
    private static IResult Refusal(HttpContext context, IConfiguration config, string audience, params string[] anyOf) =>
        Bff.Current(context) == null ? Results.Unauthorized()
        : anyOf.Any(p => config.User().Permissions.Contains(p, StringComparer.OrdinalIgnoreCase)) ? null
        : Results.Text($"You are not authorized to use {audience}.", statusCode: 422);

    private static string NewToken(IConfiguration config, string audience, object claims) =>
        Tokens.ForUser(config.User(), audience, DateTimeOffset.UtcNow.AddMinutes(config.GetValue("SsoTokenMinutes", 5)), claims);
}
