/*
 * Renders the signed-in dashboard, but only for users who meet the "RequireMfa" policy; everyone
 * else sees a short login message. The stock ticker row renders at once. OnInitializedAsync runs
 * in this order: it reads the banner feature flag, loads the current user, awaits the
 * partner-status call and counts the user's SSO accounts. Only then does it set _isVisible, which
 * reveals the commentary, alerts, quick-access and portfolio rows. The Company Alerts panel
 * appears only when that SSO count is above zero.
 */
using System.Threading.Tasks;
using SolsaTec.Client.Components.Dashboard;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Client.Shared.AldaLor.Pages;
using SolsaTec.Client.Shared.Layout;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using SolsaTec.Shared.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using Microsoft.FeatureManagement;
using System.Collections.Generic;
using SolsaTec.Shared.Services;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;

namespace SolsaTec.Client.Shared.Analytics;

/// <summary>
/// This attribute sits on the class, but the render tree below also wraps all content in an
/// AuthorizeView with the RequireMfa policy, so a user who fails that policy gets only the
/// NotAuthorized paragraph.
/// </summary>
[Authorize]
public class GarvolinDashboard : ComponentBase
{
    [Inject]
    private IHttpFeatureFlagService FeatureFlagService { get; set; }
    [Inject]
    private IFeatureManager _featureManager { get; set; }
    [Inject]
    private IGarvolinGateway _garvolinGateway { get; set; }
    [Inject]
    private PartnerStatusCache _partnerStatusCache { get; set; }
    [Inject]
    private IUserProvider _userProvider { get; set; }
    [Inject]
    private IBIFSUserService _userService { get; set; }
    [Inject]
    private IConfiguration _configuration { get; set; }
    [Inject]
    private NavigationManager _navigationManager { get; set; }

    /// <summary>
    /// Stays false until every await in OnInitializedAsync has finished, so the lower panels never
    /// render against a user that hasn't loaded; if any of those awaits throws, it stays false and
    /// only the ticker shows.
    /// </summary>
    private bool _isVisible = false;
    /// <summary>
    /// Only a value above zero adds the Company Alerts column; the default of 0 keeps it hidden
    /// before initialization and for users without SSO accounts.
    /// </summary>
    private int _ssoCount = 0;
    /// <summary>
    /// The same list instance goes to StockTicker on every render.
    /// </summary>
    private List<string> Symbols { get; set; } = new List<string> { "^DJI", "^IXIC", "^GSPC", "AGG" };

    /// <summary>
    /// Starts false, so the banner image is absent until the feature flag service reports it
    /// enabled.
    /// </summary>
    private bool _isBannerEnabled = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers in this method must stay fixed literals, one per call site, because
        // Blazor diffs renders by them; computing them or reusing one at two sites breaks the
        // diff.
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddAttribute(1, "Policy", "RequireMfa");
        builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            if (_isBannerEnabled)
            {
                content.AddMarkupContent(3, "<div class=\"w-100 px-3 py-3\" style=\"margin-bottom: 1em;\"><img id=\"name-change-banner\" class=\"mw-100\" src=\"https://assets.example/sites/partner/images/name-change-banner.jpg\" alt=\"Northwind Advisors is becoming Summit Partners as part of Summit Group\"></div>");
            }

            content.OpenComponent<DashboardAlert>(4);
            content.AddAttribute(5, "SiteType", WholesalerSiteTypes.BrokersFinancial);
            content.CloseComponent();

            content.OpenElement(7, "div");
            content.AddAttribute(8, "class", "container-fluid h-100 d-flex flex-column");

            content.OpenElement(9, "div");
            content.AddAttribute(10, "class", "row align-items-center pt-3 pb-3");
            content.OpenElement(11, "div");
            content.AddAttribute(12, "class", "col justify-content-center");
            content.OpenComponent<Group>(13);
            content.AddAttribute(14, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<StockTicker>(15);
                group.AddAttribute(16, "Symbols", Symbols);
                group.CloseComponent();
            }));
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();

            // Everything below the ticker row is gated by this flag.
            if (_isVisible)
            {
                content.OpenElement(17, "div");
                content.AddAttribute(18, "class", "row h-100 justify-content-start");
                content.OpenElement(19, "div");
                content.AddAttribute(20, "class", "col-md-12");
                content.OpenComponent<GroupGarvolin>(21);
                content.AddAttribute(22, "Title", "Market Commentary");
                content.AddAttribute(23, "TitleStyle", "font-size: .75rem");
                content.AddAttribute(24, "ChildContent", (RenderFragment)(group =>
                {
                    group.OpenComponent<MarketCommentaryDashboardComponent>(25);
                    group.CloseComponent();
                }));
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();

                content.OpenElement(27, "div");
                content.AddAttribute(28, "class", "row h-100 justify-content-start");
                // The row div is emitted even when the alerts column is left out, so the empty row
                // still takes its place in the column flex layout.
                if (_ssoCount > 0)
                {
                    content.OpenElement(29, "div");
                    content.AddAttribute(30, "class", "col-md-auto");
                    content.OpenComponent<GroupGarvolin>(31);
                    content.AddAttribute(32, "Title", "Company Alerts");
                    content.AddAttribute(33, "TitleStyle", "font-size: .75rem");
                    content.AddAttribute(34, "ChildContent", (RenderFragment)(group =>
                    {
                        group.OpenComponent<AlertSummaryComponent>(35);
                        group.CloseComponent();
                    }));
                    content.CloseComponent();
                    content.CloseElement();
                }
                content.CloseElement();

                content.OpenElement(37, "div");
                content.AddAttribute(38, "class", "row h-100 justify-content-start");
                content.OpenElement(39, "div");
                content.AddAttribute(40, "class", "col-md-6");
                content.OpenComponent<GroupGarvolin>(41);
                content.AddAttribute(42, "Title", "Quick Access");
                content.AddAttribute(43, "TitleStyle", "font-size: .75rem");
                content.AddAttribute(44, "ChildContent", (RenderFragment)(group =>
                {
                    group.OpenComponent<QuickAccess2>(45);
                    group.CloseComponent();
                }));
                content.CloseComponent();
                content.CloseElement();

                content.OpenElement(47, "div");
                content.AddAttribute(48, "class", "col-md-6");
                content.AddAttribute(49, "style", "max-width: 575px");
                content.OpenComponent<GroupGarvolin>(50);
                content.AddAttribute(51, "Title", "Summit Group Portfolios");
                content.AddAttribute(52, "TitleStyle", "font-size: .75rem");
                content.AddAttribute(53, "ChildContent", (RenderFragment)(group =>
                {
                    group.OpenComponent<IntegrityPortfoliosDashboard>(54);
                    group.CloseComponent();
                }));
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
            }

            // Closes the container-fluid div opened before the ticker row.
            content.CloseElement();
        }));
        builder.AddAttribute(55, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.AddMarkupContent(56, "<p>I'm sorry, I can't display anything until you log in</p>");
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // The flag is read first; if this call throws, initialization stops here and the panels
        // stay hidden.
        _isBannerEnabled = await FeatureFlagService.IsEnabledAsync("GARVOLIN-496-Name-Change-Banner");
        UserAccount currentUser = await _userProvider.GetCurrentUser();
        // The result is not used here; the call is awaited so it finishes before the panels are
        // shown.
        await _garvolinGateway.PartnerStatus();
        // This count alone decides whether the Company Alerts panel is rendered.
        _ssoCount = currentUser.SsoAccounts.SsoCount();
        _isVisible = true;

        // Queues a render so the flags set above take effect in the output.
        StateHasChanged();

        await base.OnInitializedAsync();
    }
}
