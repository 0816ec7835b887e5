// Stands in for the outside web sites that the settings link to (iPipeline, Winflex, Firelight, Ensight, Docupace,
// Gentech, Docebo, the demo site, ...): every such link points at /sso-landing/{site}/... on this server, reached under
// the host name of the setting OutsideHost, so that the browser leaves the client for it as for another site.
// The page shows the path it was reached at and what was posted or passed to it.
using System.Net;
using System.Text;

namespace SolsaTec.StandIn;

public static class SsoLanding
{
    public static void MapSsoLanding(this WebApplication app)
    {
        app.MapMethods("/sso-landing/{**path}", ["GET", "POST"], async (HttpRequest request, string path) =>
        {
            var fields = request.Query.Select(q => (q.Key, Value: q.Value.ToString())).ToList();
            if (request.HasFormContentType)
                fields.AddRange((await request.ReadFormAsync()).Select(f => (f.Key, Value: f.Value.ToString())));
            var html = new StringBuilder($"<!DOCTYPE html><html><body><h1>{WebUtility.HtmlEncode(path)}</h1><p>{request.Method}</p><table>");
            foreach (var (key, value) in fields)
                html.Append($"<tr><th>{WebUtility.HtmlEncode(key)}</th><td>{WebUtility.HtmlEncode(value)}</td></tr>");
            return Results.Content(html.Append("</table></body></html>").ToString(), "text/html");
        });
    }

    /// <summary>An /sso-landing address made absolute under the outside host (same scheme and port as this request).</summary>
    public static string Outside(HttpRequest request, IConfiguration config, string url) =>
        url != null && url.StartsWith("/sso-landing/") && config["OutsideHost"] is { Length: > 0 } host
            ? $"{request.Scheme}://{host}{(request.Host.Port is { } port ? ":" + port : "")}{url}" : url;
}
