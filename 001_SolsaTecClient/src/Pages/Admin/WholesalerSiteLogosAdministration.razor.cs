/*
 * Lets an admin pick a wholesaler and preview its hosted logo images. OnInitializedAsync loads the
 * client list and clears the selection, and BuildRenderTree gates everything on the wholesaler
 * site logos view permission through BIAuthorizeView. RenderLogos shows a Telerik drop-down bound
 * to selectedClientClaim; once a claim is chosen it adds a four-column tile layout whose tiles
 * RenderTiles builds through AddLogoTile. Every image URL is built from the selected claim at
 * render time, so changing the selection re-points all tiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using SolsaTec.Client.Authorization;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Serilog;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Pages.Admin
{
    [Authorize]
    [Route("/admin/wholesaler-site-logos-administration")]
    public class WholesalerSiteLogosAdministration : ComponentBase
    {
        private const string LogoBaseUrl = "https://assets.example/sites/";

        /// <summary>
        /// Base CSS class for every tile; the white logo tile appends blackBg to it.
        /// </summary>
        private const string TileItemClass = "pt-1 shadow-sm border-secondary-2";

        /// <summary>
        /// Each size has a matching xN class in LogoStyles that fixes the image box to N by N
        /// pixels, so a new size also needs a CSS rule there.
        /// </summary>
        private static readonly int[] IconSizes = { 48, 72, 96, 120, 144, 152, 167, 180, 192 };

        private const string LogoStyles = @"<style>
            .wholesalerTileHLnk {
                width: 100%;
                height: 100%;
            }

            .wholesalerTileImg {
                max-width: 95%;
                position: absolute;
                top: 50%;
                transform: translate(-50%, -50%);
            }

            .contentDiv {
                width: 100%;
                height: 100%;
                justify-content: center;
                align-items: center;
                text-align: center;
                position: relative;
            }

            .blackBg {
                background-color: black;
            }

            .k-card-header {
                margin-top: -4px;
            }

            .x48 {
                width: 48px;
                height: 48px;
            }

            .x72 {
                width: 72px;
                height: 72px;
            }

            .x96 {
                width: 96px;
                height: 96px;
            }

            .x120 {
                width: 120px;
                height: 120px;
            }

            .x144 {
                width: 144px;
                height: 144px;
            }

            .x152 {
                width: 152px;
                height: 152px;
            }

            .x167 {
                width: 167px;
                height: 167px;
            }

            .x180 {
                width: 180px;
                height: 180px;
            }

            .x192 {
                width: 192px;
                height: 192px;
            }
        </style>

        ";

        private bool isLoading { get; set; }

        /// <summary>
        /// Holds the ClientClaim of the chosen wholesaler; null means nothing is selected and no
        /// tiles are drawn.
        /// </summary>
        private string selectedClientClaim { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        private IEnumerable<ClientConfigurationViewModel> clients;

        protected override async Task OnInitializedAsync()
        {
            // While the request is pending, the first render shows the loading placeholder because
            // isLoading is already true.
            isLoading = true;
            clients = await Http.GetFromJsonAsync<IEnumerable<ClientConfigurationViewModel>>($"ClientConfiguration/Clients");
            selectedClientClaim = null;
            isLoading = false;
        }

        /// <summary>
        /// Returns a non-negative int as text from a Random seeded with the current millisecond. It
        /// is appended as a query string so the image URLs change on each render and browsers do
        /// not reuse cached copies.
        /// </summary>
        private string GetRandom() => new Random(DateTime.Now.Millisecond).Next().ToString();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BIAuthorizeView>(0);
            builder.AddAttribute(1, "RequiredPermission", (PermissionType?)PermissionType.WholesalerSiteLogos_Admin_View);
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => RenderLogos));
            builder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => RenderNotAuthorized));
            builder.CloseComponent();
        }

        private void RenderLogos(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, LogoStyles);
            builder.AddMarkupContent(1, "<h3 style=\"margin-bottom: 30px;\">Wholesaler Logos</h3>");

            if (isLoading)
            {
                builder.AddMarkupContent(2, "<span>Loading...</span>");
                return;
            }

            builder.OpenElement(3, "p");
            // The list shows WholesalerName and binds ClientClaim as the value; the component's
            // string value type matches that field.
            builder.OpenComponent<TelerikDropDownList<ClientConfigurationViewModel, string>>(4);
            builder.AddAttribute(5, "Data", clients);
            builder.AddAttribute(6, "TextField", "WholesalerName");
            builder.AddAttribute(7, "ValueField", "ClientClaim");
            builder.AddAttribute(8, "Width", "500px");
            builder.AddAttribute(9, "DefaultText", "Select a wholesaler");
            builder.AddAttribute(10, "Value", selectedClientClaim);
            // Created with this as receiver, the callback re-renders the page after storing the
            // new claim, which is what makes the tile layout appear.
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedClientClaim = value; }));
            // ValueExpression names the bound property, as Blazor input components expect when
            // Value and ValueChanged are wired by hand.
            builder.AddAttribute(12, "ValueExpression", (Expression<Func<string>>)(() => selectedClientClaim));
            builder.AddAttribute(13, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(14);
                settings.AddAttribute(15, "Height", "310px");
                settings.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            if (selectedClientClaim != null)
            {
                builder.OpenComponent<TelerikTileLayout>(16);
                builder.AddAttribute(17, "Columns", 4);
                builder.AddAttribute(18, "RowHeight", "150px");
                // With 11 tiles (nine icon sizes plus two logos) and 4 columns, the layout fills
                // three rows, and the last row holds three tiles.
                builder.AddAttribute(19, "TileLayoutItems", (RenderFragment)RenderTiles);
                builder.CloseComponent();
            }
        }

        private void RenderTiles(RenderTreeBuilder builder)
        {
            foreach (var size in IconSizes)
            {
                // For size 48 this builds file name 48x48.png and image classes wholesalerTileImg
                // x48.
                AddLogoTile(builder, $"{size}x{size}.png", TileItemClass, $"wholesalerTileImg x{size}", null);
            }

            // Full logos have no fixed size class, so an inline max-height keeps them within the
            // tile; the white logo gets the black background.
            AddLogoTile(builder, "color-logo.png", TileItemClass, "wholesalerTileImg", "max-height: 95%;");
            AddLogoTile(builder, "white-logo.png", TileItemClass + " blackBg", "wholesalerTileImg", "max-height: 95%;");
        }

        private void AddLogoTile(RenderTreeBuilder builder, string fileName, string itemClass, string imageClass, string imageStyle)
        {
            builder.OpenComponent<TileLayoutItem>(0);
            builder.AddAttribute(1, "Class", itemClass);
            builder.AddAttribute(2, "HeaderText", fileName);
            builder.AddAttribute(3, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(4, "div");
                content.AddAttribute(5, "class", "contentDiv");
                content.OpenElement(6, "img");
                // For claim abc and 48x48.png, the path is LogoBaseUrl followed by
                // abc/images/abc-48x48.png and a random query value.
                content.AddAttribute(7, "src", LogoBaseUrl + selectedClientClaim + "/images/" + selectedClientClaim + "-" + fileName + "?" + GetRandom());
                content.AddAttribute(8, "class", imageClass);
                if (imageStyle != null)
                {
                    content.AddAttribute(9, "style", imageStyle);
                }
                // A missing file hides its image instead of showing a broken icon. A later
                // successful load, for example after another wholesaler is chosen, makes it
                // visible again.
                content.AddAttribute(10, "onerror", "this.style.display='none';");
                content.AddAttribute(11, "onload", "this.style.display='';");
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        private static void RenderNotAuthorized(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<p>I'm sorry, you are not authorized to view this page.</p>");
        }
    }
}
