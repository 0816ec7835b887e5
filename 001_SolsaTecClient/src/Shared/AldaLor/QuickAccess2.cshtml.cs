/*
 * Renders a grid of quick-access tiles that open single sign-on sessions or plain links, with each
 * tile's image and login URL read from IConfiguration. OnInitializedAsync reads two feature flags,
 * loads the current user, and checks that user's effective organization roles on one fixed tenant.
 * BuildRenderTree then uses the stored results to choose the tile order and each tile's
 * attributes. Until the user account has loaded, the component shows a loader instead of the
 * tiles. Each Add*Item helper wraps one child component in a render-tree region, so the child's
 * sequence numbers can restart at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BIPermissions.Models;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.FeatureManagement;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Components;

// ReSharper disable once CheckNamespace

namespace SolsaTec.Client.Shared.AldaLor
{
    [Authorize]
    public class QuickAccess2 : ComponentBase
    {
        [Inject] private IPermissionsService UsersClient { get; set; } = null!;
        [Inject] private IHttpFeatureFlagService FeatureFlagService { get; set; } = null!;
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private IUserProvider UserProvider { get; set; } = null!;
        [Inject] private IConfiguration Configuration { get; set; } = null!;

        private static readonly List<string> InternalEmailDomains = new List<string> { "corp-one.example", "corp-two.example", "corp-three.example"};

        /// <summary>
        /// The same disclaimer text is passed to every tile.
        /// </summary>
        private static string Tooltip =>
            "Hyperlinks are provided as a courtesy.  When you follow a link to a 3rd party website, you are leaving this firm's website and assume total responsibility for your use at these sites.";

        private const string LoaderMarkup =
            "<div style=\"display: flex; justify-content: center; align-items: center; height: 100%;\">" +
            "<div class=\"loader mt-5\">" +
            "<div style=\"background-color: #051d43\" class=\"loader-dot dot1\"></div>\n            " +
            "<div style=\"background-color: #051d43\" class=\"loader-dot dot2\"></div>\n            " +
            "<div style=\"background-color: #051d43\" class=\"loader-dot dot3\"></div>" +
            "</div></div>";

        /// <summary>
        /// Null until OnInitializedAsync loads it. BuildRenderTree treats null as the signal to
        /// render the loader.
        /// </summary>
        private UserAccount? _userAccount;
        private bool _hasIasAdvisorRole;
        
        /// <summary>
        /// Holds a configuration key name, not a URL. AddNetXItem appends it to its fixed section
        /// name to look up the image.
        /// </summary>
        private string _pershingImageConfig = "";
        private const string ImageConfig = "IntegrityImageUrl";
        private bool _isNewNetXSsoMethodEnabled;

        protected override async Task OnInitializedAsync()
        {
            // With the flag on, the image key is "IntegrityImageUrl", the same key the other tiles
            // use. With it off, the key becomes "OldIntegrityImageUrl".
            var isNetXImageEnabled = await FeatureFlagService.IsEnabledAsync("BB-469-Netx360Plus-Logo");
            _pershingImageConfig = isNetXImageEnabled ? ImageConfig : "OldIntegrityImageUrl";
            
            _userAccount = await UserProvider.GetCurrentUser();
            
            // Uses _userAccount.UserId, so this call must come after GetCurrentUser.
            var organizationRoleStubPagedResult = 
                await UsersClient.ListEffectiveOrganizationRolesForUserOnTenantAsync(new Guid("AFE0FC4C-DC82-422B-8274-E4DF8B13D88F"), _userAccount.UserId);
            
            // Only an exact, case-sensitive Id match grants the advisor layout.
            _hasIasAdvisorRole = organizationRoleStubPagedResult.Items.Any(x => x.Id == "IASAdvisor");            
            // Read last, and stored so AddNetXItem can choose whether the tile submits through a
            // frame.
            _isNewNetXSsoMethodEnabled = await FeatureFlagService.IsEnabledAsync("GARVOLIN-490-NetX360-SSO-Login");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Rendered in both the loading state and the loaded state, so it exists before any
            // tile does.
            builder.OpenComponent<TelerikTooltip>(0);
            builder.AddAttribute(1, "TargetSelector", ".quickaccesscol[title]");
            builder.AddAttribute(2, "Width", "101px");
            builder.AddAttribute(3, "Height", "90px");
            builder.AddAttribute(4, "Class", "quickaccesstooltip");
            builder.AddAttribute(5, "Position", TooltipPosition.Top);
            builder.CloseComponent();

            if (_userAccount != null)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "row");
                // Both branches render the same ten tiles, differing only in order. The branches
                // use separate outer sequence numbers, 8–17 and 18–27, so the renderer sees each
                // branch's tiles as different frames.
                if (_hasIasAdvisorRole)
                {
                    AddSsoItem(builder, 8, BIFSSSOType.BlackDiamond, "BlackDiamondConfig");
                    AddSsoItem(builder, 9, BIFSSSOType.Docupace, "DocupaceConfig");
                    AddSsoItem(builder, 10, BIFSSSOType.Woven, "WOVE", accountRequired: true);
                    AddSsoItem(builder, 11, BIFSSSOType.QuestCE, "QuestCE");
                    AddSsoItem(builder, 12, BIFSSSOType.RedOak, "RedOak");
                    // This tile omits LoginUrl, so the child component keeps its own default for
                    // that parameter.
                    AddSsoItem(builder, 13, BIFSSSOType.Schwab, "Schwab", hasLoginUrl: false, accountRequired: true);
                    AddSsoItem(builder, 14, BIFSSSOType.Gentech, "Gentech");
                    AddNetXItem(builder, 15);
                    AddLinkItem(builder, 16, "FINRA");
                    AddLinkItem(builder, 17, "DstVision");
                }
                else
                {
                    AddSsoItem(builder, 18, BIFSSSOType.Schwab, "Schwab", hasLoginUrl: false, accountRequired: true);
                    AddNetXItem(builder, 19);
                    AddSsoItem(builder, 20, BIFSSSOType.BlackDiamond, "BlackDiamondConfig");
                    AddSsoItem(builder, 21, BIFSSSOType.Woven, "WOVE", accountRequired: true);
                    AddSsoItem(builder, 22, BIFSSSOType.Docupace, "DocupaceConfig");
                    AddSsoItem(builder, 23, BIFSSSOType.Gentech, "Gentech");
                    AddSsoItem(builder, 24, BIFSSSOType.RedOak, "RedOak");
                    AddSsoItem(builder, 25, BIFSSSOType.QuestCE, "QuestCE");
                    AddLinkItem(builder, 26, "FINRA");
                    AddLinkItem(builder, 27, "DstVision");
                }
                builder.CloseElement();
            }
            else
            {
                // Shown while OnInitializedAsync is still awaiting, because Blazor renders once
                // the first await yields.
                builder.AddMarkupContent(28, LoaderMarkup);
            }
        }

        /// <summary>
        /// Builds each tile's configuration keys from configSection. For example, "RedOak" becomes
        /// "RedOak:IntegrityImageUrl" and "RedOak:LoginUrl". The IConfiguration indexer returns
        /// null when a key is absent.
        /// </summary>
        private void AddSsoItem(RenderTreeBuilder builder, int sequence, BIFSSSOType ssoType, string configSection,
            bool hasLoginUrl = true, bool accountRequired = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<QuickAccessItem>(0);
            builder.AddAttribute(1, "SsoType", ssoType);
            builder.AddAttribute(2, "ImageUrl", Configuration[configSection + ":IntegrityImageUrl"]);
            // Leaving an attribute out, rather than passing null or false, lets QuickAccessItem
            // keep its parameter default.
            if (hasLoginUrl)
            {
                builder.AddAttribute(3, "LoginUrl", Configuration[configSection + ":LoginUrl"]);
            }
            builder.AddAttribute(4, "UserAccount", _userAccount);
            if (accountRequired)
            {
                builder.AddAttribute(5, "AccountRequired", true);
            }
            builder.AddAttribute(6, "Tooltip", Tooltip);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void AddNetXItem(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<QuickAccessItem>(0);
            builder.AddAttribute(1, "SsoType", BIFSSSOType.Netxinvestor);
            // The section name is fixed here, and only the key name varies with the logo flag.
            builder.AddAttribute(2, "ImageUrl", Configuration["Pershing:" + _pershingImageConfig]);
            builder.AddAttribute(3, "LoginUrl", Configuration["Pershing:LoginUrl"]);
            builder.AddAttribute(4, "UserAccount", _userAccount);
            builder.AddAttribute(5, "Tooltip", Tooltip);
            // Inverted: the tile submits through a frame only while the new sign-on flag is off.
            builder.AddAttribute(6, "SubmitFrame", !_isNewNetXSsoMethodEnabled);
            // The product code is fixed for this tile and is not read from configuration.
            builder.AddAttribute(7, "ProductCode", "BROKERSFIN");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Link tiles receive no SsoType or UserAccount, only the image, URL and tooltip.
        /// </summary>
        private void AddLinkItem(RenderTreeBuilder builder, int sequence, string configSection)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<QuickAccessItemLink>(0);
            builder.AddAttribute(1, "ImageUrl", Configuration[configSection + ":IntegrityImageUrl"]);
            builder.AddAttribute(2, "LoginUrl", Configuration[configSection + ":LoginUrl"]);
            builder.AddAttribute(3, "Tooltip", Tooltip);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
