/*
 * Page that sends non-GARVOLIN tenants to another route and, for GARVOLIN tenants, downloads a
 * JSON list of card documents and shows them as a grid of clickable cards. OnInitializedAsync is
 * the only writer of _documents, and BuildRenderTree treats a null list as still loading. Content
 * sits inside AuthorizeView, with a plain message for users who are not logged in.
 */
using System.Collections.Generic;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Pages;

[Route("/important-updates")]
[Authorize]
public class ImportantUpdates : ComponentBase
{
    protected override async Task OnInitializedAsync()
    {
        if (!ClientConfigurationService.ClientConfiguration.IsGARVOLIN())
        {
            // Client-side navigation (no forced reload) that adds a history entry; returning here
            // skips the fetch, so _documents stays null and the loading text is what renders
            // meanwhile.
            NavigationManager.NavigateTo("/materials/importantupdates", false, false);
            return;
        }
        
        // The "ImportantUpdatesUrl" configuration value, when present, replaces the built-in
        // address. GetFromJsonAsync throws on a non-success status or malformed JSON, leaving
        // _documents null, and a body of JSON null also leaves it null.
        var response = await Http.GetFromJsonAsync<List<CardDocument>>(
            Configuration["ImportantUpdatesUrl"] ?? "https://storage.example/public/updates/portal/updates.json");
            
        _documents = response;
    }
    
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(0);
        __builder.AddAttribute(1, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
            // Null covers both the fetch still in flight and the redirect case; an empty list
            // instead renders the heading, message and an empty row.
            if (_documents == null) {
                __builder2.AddMarkupContent(2, "<p><em>Loading...</em></p>");
            }
            else {
                __builder2.OpenElement(3, "div");
                __builder2.AddMarkupContent(4, "<h4 id=\"page-heading\"><b>Communication Updates</b></h4>\n                ");
                __builder2.OpenElement(5, "h6");
                __builder2.AddContent(6, _message);
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(7, "\n            <hr style=\"height: 3px; border: none; border-radius: 3px;\">\n            ");
                __builder2.OpenElement(8, "div");
                __builder2.AddAttribute(9, "class", "row row-cols-2 row-cols-md-3 row-cols-lg-4");
                // Each document becomes one column holding a card: thumbnail image, optional link
                // and a bold title taken from DisplayName.
                foreach (var c in _documents) {
                    __builder2.OpenElement(10, "div");
                    __builder2.AddAttribute(11, "class", "col mb-4");
                    __builder2.OpenElement(12, "div");
                    __builder2.AddAttribute(13, "class", "card shadow-sm h-100");
                    __builder2.OpenElement(14, "img");
                    __builder2.AddAttribute(15, "class", "card-img-top");
                    __builder2.AddAttribute(16, "src", c.ThumbnailBlob);
                    __builder2.AddAttribute(17, "alt", c.DisplayName);
                    __builder2.CloseElement();
                    // An empty anchor with stretched-link is emitted only for a non-empty Url;
                    // with a null or empty Url the card has no link at all.
                    if(!string.IsNullOrEmpty(c.Url)){
                        __builder2.OpenElement(18, "a");
                        __builder2.AddAttribute(19, "href", c.Url);
                        __builder2.AddAttribute(20, "class", "stretched-link");
                        __builder2.CloseElement();
                    }
                    __builder2.OpenElement(21, "div");
                    __builder2.AddAttribute(22, "class", "card-body");
                    // A further anchor inside card-body, under the same non-empty Url condition.
                    if(!string.IsNullOrEmpty(c.Url)){
                        __builder2.OpenElement(23, "a");
                        __builder2.AddAttribute(24, "href", c.Url);
                        __builder2.AddAttribute(25, "class", "stretched-link");
                        __builder2.CloseElement();
                    }
                    __builder2.OpenElement(26, "h6");
                    __builder2.AddAttribute(27, "class", "card-title");
                    __builder2.OpenElement(28, "b");
                    __builder2.AddContent(29, c.DisplayName);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
            }
        }));
        __builder.AddAttribute(30, "NotAuthorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
            __builder2.AddMarkupContent(31, "<p>I\'m sorry, I can\'t display anything until you log in</p>");
        }));
        __builder.CloseComponent();
    }
    
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private HttpClient Http { get; set; }
    [Inject] private Microsoft.Extensions.Configuration.IConfiguration Configuration { get; set; }
    [Inject] private IClientConfigurationService ClientConfigurationService { get; set; }
    
    /// <summary>
    /// Wrapping the text in MarkupString makes Blazor insert it as raw HTML, so the Documents link
    /// renders as an anchor rather than escaped text.
    /// </summary>
    private readonly MarkupString _message = new MarkupString("Visit the <a class='text-decoration-underline' href='/documents'>Documents</a> page for all previous communications");

    /// <summary>
    /// Stays null until the download succeeds, which is what drives the loading text.
    /// </summary>
    private IEnumerable<CardDocument> _documents;
}
