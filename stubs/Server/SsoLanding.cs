// Stands in for the outside web sites that the settings link to (iPipeline, Winflex, Firelight, Ensight, Docupace,
// Gentech, Docebo, the demo site, partner images, ...): every such link points at /sso-landing/{site}/... on this
// server. A page says which site was reached, as whom (checking the token or SAML response it was sent) and with
// what data; an address ending in an image type answers a placeholder picture naming it.
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace SolsaTec.StandIn;

public static class SsoLanding
{
    private static readonly string[] Images = [".png", ".jpg", ".jpeg", ".gif", ".svg"];

    public static void MapSsoLanding(this WebApplication app)
    {
        app.MapMethods("/sso-landing/{**path}", ["GET", "POST"], async (HttpRequest request, string path) =>
        {
            path ??= "";
            if (Images.Any(e => path.EndsWith(e, StringComparison.OrdinalIgnoreCase)))
                return Results.Text($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"640\" height=\"360\"><rect width=\"100%\" height=\"100%\" fill=\"#dde3ea\"/>"
                    + $"<text x=\"50%\" y=\"50%\" text-anchor=\"middle\" font-family=\"sans-serif\" font-size=\"22\">{WebUtility.HtmlEncode(path)}</text></svg>", "image/svg+xml");

            var fields = request.Query.Select(q => (q.Key, Value: q.Value.ToString())).ToList();
            if (request.HasFormContentType)
                fields.AddRange((await request.ReadFormAsync()).Select(f => (f.Key, Value: f.Value.ToString())));
            var html = new StringBuilder($"<!DOCTYPE html><html><head><title>{WebUtility.HtmlEncode(path)}</title></head>"
                + $"<body style=\"font-family:sans-serif\"><h1>{WebUtility.HtmlEncode(path)}</h1><p>Outside site (stand-in), reached by {request.Method}.</p><table>");
            foreach (var (key, value) in fields)
                html.Append($"<tr><th style=\"text-align:left\">{WebUtility.HtmlEncode(key)}</th><td>{WebUtility.HtmlEncode(Describe(key, value))}</td></tr>");
            return Results.Content(html.Append("</table></body></html>").ToString(), "text/html");
        });
    }

    /// <summary>What a field says: for a token its checked claims, for a SAML response its user.</summary>
    private static string Describe(string key, string value)
    {
        if (Tokens.Read(value) is { } claims)
            return $"valid token for {claims["name"]} ({claims["aud"]}): {claims.ToJsonString()}";
        if (key.Equals("SAMLResponse", StringComparison.OrdinalIgnoreCase))
        {
            try
            {
                var saml = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(value)));
                var name = saml.Descendants().FirstOrDefault(e => e.Name.LocalName == "NameID")?.Value;
                var token = saml.Descendants().FirstOrDefault(e => e.Name.LocalName == "AttributeValue" && Tokens.Read(e.Value) != null);
                return $"SAML response for {name}, {(token != null ? "signed by the portal" : "not valid")}";
            }
            catch (Exception e) when (e is FormatException or System.Xml.XmlException) { return "not a SAML response"; }
        }
        return value;
    }
}
