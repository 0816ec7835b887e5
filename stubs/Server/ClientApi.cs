// Stands in for the portal's own web API: the tenant's configuration (/ClientConfiguration and its logo), the client's
// configuration keys (/api/FeatureFlagConfiguration, settings section ClientSettings), the LaunchDarkly flags
// (/api/featureflagconfiguration/all, settings section FeatureFlags), the developer pages' token and debug data, the
// log intake (/ingest), the menu icons and the hand-offs to outside sites (/docebo, /demo-site).
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace SolsaTec.StandIn;

public static class ClientApi
{
    public static void MapClientApi(this WebApplication app)
    {
        app.MapGet("/ClientConfiguration", (HttpRequest request, IConfiguration config) =>
        {
            var t = config.Tenant();
            return Results.Json(new
            {
                t.Id, t.WholesalerId, t.WholesalerName,
                siteType = Settings.EnumValue("SolsaTec.Shared.Enums.WholesalerSiteTypes", t.SiteType),
                logoUrl = t.LogoUrl ?? "/ClientConfiguration/Logo",
                t.AccentColor, firelightUrl = SsoLanding.Outside(request, config, t.FirelightUrl), t.FirelightLinkText, t.FirelightPrefix, t.FirelightBrandingId,
                settings = t.Settings.Select(s => new
                {
                    type = Settings.EnumValue("SolsaTec.Data.ClientSettingType", s.Type),
                    category = Settings.EnumValue("SolsaTec.Data.ClientSettingCategory", s.Category),
                    s.Enabled,
                }),
                clientConfigurationSettings = t.ClientConfigurationSettings.Select(s => new
                {
                    type = Settings.EnumValue("SolsaTec.Data.ClientConfigurationSettingTypes", s.Type), s.Value,
                }),
            });
        });

        // The tenant's logo: its name in its accent colour.
        app.MapGet("/ClientConfiguration/Logo", (IConfiguration config) =>
        {
            var t = config.Tenant();
            var name = WebUtility.HtmlEncode(t.WholesalerName);
            return Results.Text($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{40 + name.Length * 14}\" height=\"60\">"
                + $"<text x=\"20\" y=\"40\" font-family=\"sans-serif\" font-size=\"24\" font-weight=\"bold\" fill=\"{WebUtility.HtmlEncode(t.AccentColor ?? "#333")}\">{name}</text></svg>",
                "image/svg+xml");
        });

        // The menu icons (BBIcon: icons/{name}.svg) are not in the first commit: each is drawn as a badge with the
        // initials of its name. A real file in wwwroot/icons/ is served instead.
        app.MapGet("/icons/{name}.svg", (string name) =>
        {
            var initials = string.Concat(name.Replace("-icon", "").Split('-', StringSplitOptions.RemoveEmptyEntries).Take(2).Select(w => char.ToUpper(w[0])));
            return Results.Text("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\"><rect width=\"24\" height=\"24\" rx=\"5\" fill=\"#2e4650\"/>"
                + $"<text x=\"12\" y=\"16\" text-anchor=\"middle\" font-family=\"sans-serif\" font-size=\"10\" fill=\"#fff\">{WebUtility.HtmlEncode(initials)}</text></svg>", "image/svg+xml");
        });

        app.MapGet("/api/FeatureFlagConfiguration", (HttpRequest request, IConfiguration config) =>
            Results.Json(config.GetSection("ClientSettings").AsEnumerable(makePathsRelative: true)
                .Where(kv => kv.Value != null).OrderBy(kv => kv.Key)
                .Select(kv => new { key = kv.Key, value = SsoLanding.Outside(request, config, kv.Value) })));

        app.MapGet("/api/featureflagconfiguration/all", (IConfiguration config) =>
        {
            var state = new JsonObject();
            var meta = new JsonObject();
            foreach (var flag in config.GetSection("FeatureFlags").GetChildren())
            {
                state[flag.Key] = bool.TryParse(flag.Value, out var on) ? on : flag.Value;
                meta[flag.Key] = new JsonObject { ["variation"] = on ? 0 : 1, ["version"] = 1 };
            }
            state["$flagsState"] = meta;
            state["$valid"] = true;
            return Results.Json(state);
        });

        app.MapGet("/api/dev/token", (HttpContext context, IConfiguration config) =>
        {
            if (Bff.Current(context) is not { } session) return Results.Unauthorized();
            var expires = DateTimeOffset.UtcNow.AddMinutes(config.GetValue("AccessTokenMinutes", 60));
            return Results.Json(new { expires, accessToken = Tokens.ForUser(config.User(), "bb-api", expires, new { sid = session.Sid }) });
        });

        app.MapGet("/api/dev/debug", (HttpContext context, IConfiguration config) =>
        {
            if (Bff.Current(context) is not { } session) return Results.Unauthorized();
            var properties = new Dictionary<string, string>
            {
                [".issued"] = session.Issued.ToString("R"), [".expires"] = session.Expires.ToString("R"),
                ["session_id"] = session.Sid, ["tenant"] = config.TenantName(),
            };
            return Results.Json(new
            {
                properties = properties.Select(kv => new { key = kv.Key, value = kv.Value }),
                claims = Bff.Claims(config.User(), session).Select(kv => new { key = kv.Key, value = kv.Value }),
            });
        });

        // Serilog's CLEF lines from the browser go to this server's log; the answer sets the client's level switch.
        app.MapPost("/ingest", async (HttpRequest request, IConfiguration config, ILoggerFactory loggers) =>
        {
            var logger = loggers.CreateLogger("Client");
            using var reader = new StreamReader(request.Body);
            while (await reader.ReadLineAsync() is { } line)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;
                var e = JsonNode.Parse(line)!.AsObject();
                var level = e["@l"]?.ToString() switch
                {
                    "Verbose" => LogLevel.Trace, "Debug" => LogLevel.Debug, "Warning" => LogLevel.Warning,
                    "Error" => LogLevel.Error, "Fatal" => LogLevel.Critical, _ => LogLevel.Information,
                };
                var text = Regex.Replace(e["@mt"]?.ToString() ?? e["@m"]?.ToString() ?? "",
                    @"\{@?(\w+)(:[^}]*)?\}", m => e[m.Groups[1].Value] is { } v ? (v is JsonValue ? v.ToString() : v.ToJsonString()) : m.Value);
                logger.Log(level, "{Time} {Message}{Exception}", e["@t"]?.ToString(), text, e["@x"] is { } x ? "\n" + x : "");
            }
            return Results.Json(new { MinimumLevelAccepted = config["IngestMinimumLevel"] ?? "Information" },
                new JsonSerializerOptions());
        });

        // Training (Docebo) and the demo site are outside sites: they are reached with a fresh token.
        app.MapGet("/docebo", (IConfiguration config) => Results.Redirect(
            Bff.LocalUrl(config["DoceboUrl"]) + "?token=" + Tokens.ForUser(config.User(), "docebo", DateTimeOffset.UtcNow.AddMinutes(5))));
        app.MapGet("/demo-site", (IConfiguration config) => Results.Redirect(Bff.LocalUrl(config.Client("DemoConfig:DemoSiteUrl"))));
    }
}
