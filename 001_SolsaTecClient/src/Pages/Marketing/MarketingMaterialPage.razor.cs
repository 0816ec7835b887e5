/*
 * Lists marketing materials as clickable cards for users holding the MarketingMaterials
 * permission, and opens a chosen file in a new tab. OnInitializedAsync sets the demo-mode cursor
 * style and loads the list into marketingMaterials, which BuildRenderTree reads: null shows a
 * loading line, otherwise one card is drawn per item. A card click calls GetMarketingMaterial with
 * that item's file and blob names, which downloads the content through the marketing service and
 * hands the bytes, name and content type to the file helper. In demo mode the cards show a default
 * cursor and clicks do nothing.
 */
using BIApiGateway.DTO;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Client.Pages.Marketing
{
    [Authorize]
    [Route("/marketing/material")]
    public class Material : ComponentBase
    {
        /// <summary>
        /// CSS cursor value written into every card's style; OnInitializedAsync switches it to
        /// "default" in demo mode, where GetMarketingMaterial ignores clicks.
        /// </summary>
        private string cursorStyle = "pointer";

        [Inject]
        private IClientConfigurationService Configuration { get; set; } = null!;

        [Inject]
        private IFileHelper FileHelper { get; set; } = null!;

        [Inject]
        private IMarketingService MarketingClient { get; set; } = null!;

        /// <summary>
        /// Null until GetMarketingMaterials completes, which the render treats as still loading; an
        /// empty result renders the heading and an empty card row.
        /// </summary>
        private IEnumerable<MarketingMaterialDTO>? marketingMaterials;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BIAuthorizeView>(0);
            builder.AddAttribute(1, "RequiredPermission", (PermissionType?)PermissionType.MarketingMaterials);
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                if (marketingMaterials == null)
                {
                    authorizedBuilder.AddMarkupContent(3, "<p><em>Loading...</em></p>");
                    return;
                }

                authorizedBuilder.AddMarkupContent(4, "<div><h4><b>Marketing Materials</b></h4>\n                <h6>Specifically designed to help you build your business. Download and use them today!</h6></div>\n            <hr style=\"height: 3px; border: none; border-radius: 3px;\">\n            ");
                authorizedBuilder.OpenElement(5, "div");
                authorizedBuilder.AddAttribute(6, "class", "row row-cols-2 row-cols-md-3 row-cols-lg-5");
                // Sequence numbers 7–23 repeat on every iteration, the usual pattern for loops;
                // with no @key set, the renderer matches cards by their position in the list.
                foreach (var document in marketingMaterials)
                {
                    authorizedBuilder.OpenElement(7, "div");
                    authorizedBuilder.AddAttribute(8, "class", "col mb-4");
                    authorizedBuilder.OpenElement(9, "div");
                    authorizedBuilder.AddAttribute(10, "class", "card h-100 shadow-sm");
                    authorizedBuilder.AddAttribute(11, "style", "cursor: " + cursorStyle);
                    // foreach gives each iteration its own document variable, so each card's
                    // lambda captures the file and blob names of its own item.
                    authorizedBuilder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetMarketingMaterial(document.FileName, document.BlobName)));
                    authorizedBuilder.OpenElement(13, "img");
                    authorizedBuilder.AddAttribute(14, "class", "card-img-top");
                    authorizedBuilder.AddAttribute(15, "src", document.ThumbnailBlob);
                    authorizedBuilder.AddAttribute(16, "alt", document.DisplayName);
                    authorizedBuilder.CloseElement();
                    authorizedBuilder.AddMarkupContent(17, "\n                            ");
                    authorizedBuilder.OpenElement(18, "div");
                    authorizedBuilder.AddAttribute(19, "class", "card-body");
                    authorizedBuilder.OpenElement(20, "h6");
                    authorizedBuilder.AddAttribute(21, "class", "card-title");
                    authorizedBuilder.OpenElement(22, "b");
                    authorizedBuilder.AddContent(23, document.DisplayName);
                    authorizedBuilder.CloseElement();
                    authorizedBuilder.CloseElement();
                    authorizedBuilder.CloseElement();
                    authorizedBuilder.CloseElement();
                    authorizedBuilder.CloseElement();
                }
                authorizedBuilder.CloseElement();
            }));
            builder.AddAttribute(24, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder =>
            {
                notAuthorizedBuilder.AddMarkupContent(25, "<p>I'm sorry, you are not authorized to view this page.</p>");
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            if (Configuration.ClientConfiguration.IsDemo())
            {
                cursorStyle = "default";
            }
            // The awaited call leaves marketingMaterials null during the first render, which shows
            // the loading text; the component renders again once this method's task completes.
            marketingMaterials = await MarketingClient.GetMarketingMaterials();
        }

        private async Task GetMarketingMaterial(string filename, string blobname)
        {
            // Demo mode returns before any request, so nothing is downloaded or opened.
            if (Configuration.ClientConfiguration.IsDemo())
            {
                return;
            }

            var response = await MarketingClient.GetMarketingMaterial(blobname);
            // The whole response body is read into a byte array and passed with the item's file
            // name and the text of the response's Content-Type header.
            await FileHelper.OpenInNewTab(await response.Content.ReadAsByteArrayAsync(), filename, response.Content.Headers.ContentType.ToString());
        }
    }
}
