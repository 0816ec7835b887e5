/*
 * Development page that fetches the current access token and debug data from two server endpoints
 * and shows them. OnInitializedAsync makes the two requests one after the other and sets _loaded
 * only after both finish. Until then the render method shows only "Loading...". Once loaded, it
 * shows the token's expiry, the raw token with a copy button, and tables of debug properties and
 * claims.
 */
using SolsaTec.Client.Components;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SolsaTec.Client.Pages.Dev;

[Microsoft.AspNetCore.Authorization.Authorize]
[Microsoft.AspNetCore.Components.Route("/dev/token")]
public class Token : Microsoft.AspNetCore.Components.ComponentBase
{
    private TokenWrapper _token;
    private SecureViewModel _debug;
    [Microsoft.AspNetCore.Components.Inject] private HttpClient http { get; set; }
    /// <summary>
    /// Set last in OnInitializedAsync. If either request throws, it is never set.
    /// </summary>
    private bool _loaded;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if(!_loaded)
        {
            __builder.AddMarkupContent(0, "<div>Loading...</div>");

            return;
        }

        __builder.OpenElement(1, "div");
        __builder.OpenElement(2, "p");
        __builder.OpenElement(3, "em");
        __builder.AddContent(4, "Expires: ");
        // Converts the expiry to the browser's local time and formats it with the short-time
        // pattern, such as "2:05 PM" or "14:05" depending on culture.
        __builder.AddContent(5, _token.Expires.ToLocalTime().ToString("t"));
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(6, "\n        ");
        __builder.OpenElement(7, "p");
        __builder.AddContent(8, _token.AccessToken);
        __builder.CloseElement();
        __builder.AddMarkupContent(9, "\n        ");
        __builder.OpenElement(10, "p");
        __builder.OpenComponent<SolsaTec.Client.Components.TextCopyButton>(11);
        // The copy button receives the same token string shown in the paragraph above it.
        __builder.AddAttribute(12, "TextToCopy", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_token.AccessToken));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(13, "\n        ");
        __builder.AddMarkupContent(14, "<h2>Debug Properties</h2>\n        ");
        __builder.OpenElement(15, "table");
        __builder.AddMarkupContent(16, "<thead><tr><th>Key</th>\n                <th>Value</th></tr></thead>\n            ");
        __builder.OpenElement(17, "tbody");

        // Each property entry becomes one row, with its key and value in two cells.
        foreach (var kvp in _debug.Properties)
        {
            __builder.OpenElement(18, "tr");
            __builder.OpenElement(19, "td");
            __builder.AddContent(20, kvp.Key);
            __builder.CloseElement();
            __builder.AddMarkupContent(21, "\n                        ");
            __builder.OpenElement(22, "td");
            __builder.AddContent(23, kvp.Value);
            __builder.CloseElement();
            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(24, "\n\n        ");
        __builder.AddMarkupContent(25, "<h2>Debug Claims</h2>\n        ");
        __builder.OpenElement(26, "table");
        __builder.AddMarkupContent(27, "<thead><tr><th>Key</th>\n                <th>Value</th></tr></thead>\n            ");
        __builder.OpenElement(28, "tbody");

        // Claims are listed the same way as the properties table above.
        foreach (var kvp in _debug.Claims)
        {
            __builder.OpenElement(29, "tr");
            __builder.OpenElement(30, "td");
            __builder.AddContent(31, kvp.Key);
            __builder.CloseElement();
            __builder.AddMarkupContent(32, "\n                        ");
            __builder.OpenElement(33, "td");
            __builder.AddContent(34, kvp.Value);
            __builder.CloseElement();
            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // The debug request starts only after the token response is deserialized.
        TokenWrapper tW = await http.GetFromJsonAsync<TokenWrapper>("api/dev/token");
        _token = tW;
        SecureViewModel svm = await http.GetFromJsonAsync<SecureViewModel>("api/dev/debug");
        _debug = svm;
        _loaded = true;
    }

    /// <summary>
    /// GetFromJsonAsync uses web defaults, so JSON fields such as "expires" and "accessToken" bind
    /// to these constructor parameters regardless of case.
    /// </summary>
    public record TokenWrapper(DateTimeOffset Expires, string AccessToken);
}
