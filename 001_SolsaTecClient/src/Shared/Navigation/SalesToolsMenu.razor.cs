/*
 * Builds a collapsible "Sales Tools" navigation menu by hand in the render tree. It shows eApp,
 * Annuity and Life tool groups, each filtered by the current user's permissions and by client
 * configuration. OnInitializedAsync runs the permission checks once and stores the results in
 * boolean flags. BuildRenderTree and the Render* helpers read those flags and decide which groups
 * and links to emit. Click handlers toggle expand state or open external tools through SSO
 * services or JS interop. When an SSO call reports failure, the handler shows the message as a
 * toast.
 */
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Configuration;
using SolsaTec.Client.Shared.SSO;
using SolsaTec.Data;
using SolsaTec.Shared.Services;
using BIUsers.Authorization.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FeatureManagement;
using Microsoft.JSInterop;
using Blazored.Toast.Services;

namespace SolsaTec.Client.Shared.Navigation;

[Authorize]
public class SalesToolsMenu : ComponentBase
{
    private bool _showSalesToolsMenu = false;

    /// <summary>
    /// Expand state for the top menu and the Annuity and Life categories. All start collapsed. Each
    /// flag is flipped by a click handler, and the EventCallback re-renders the component.
    /// </summary>
    private bool _expandSubMenu = false,
        _expandAnnuitySubMenu = false,
        _expandLifeSubMenu = false;

    private bool _hasAnnuityToolsSetting,
        _hasLifeToolsSetting,
        _hasEAppSetting,
        _hasAnnuityRateWatchPermission,
        _hasEnsightPermission;
    /// <summary>
    /// Visibility flags computed once in OnInitializedAsync. Because they default to false, nothing
    /// shows until the permission checks finish, even if a render happens at the first await.
    /// </summary>
    private bool _showAnnuitySalesToolsMenu = false,
        _salesToolsConditionsMet = false,
        _showAnnuityRateWatch = false,
        _showAnnuitySpecs = false,
        _showJourneyGuideDemo = false,
        _showJourneyGuideLogin = false;
    private bool _hasEnsightQuoteAccess = false,
        _hasEnsightPersentationAccess = false,
        _hasLifePipeQuoteAccess = false,
        _hasFinalExpenseAccess = false,
        _hasIPipelineFormsAccess = false,
        _hasWinflexAccess = false,
        _hasIPipelineProductsAccess = false,
        _hasIPipelineNeedsAnalysisLinkAccess = false,
        _showLifeSalesToolsMenu = false;
    private bool _showEAppSalesToolsMenu = false,
        _hasFireLightAccess = false,
        _hasIGoAccess = false,
        _hasWriteNowLinkAccess = false,
        _hasFirelightLinkAccess = false;

    /// <summary>
    /// Injected services are set by the framework before OnInitializedAsync runs, so the permission
    /// checks there can use them.
    /// </summary>
    [Inject]
    private IJSRuntime JsRuntime { get; set; }
    [Inject]
    private IFeatureManager FeatureManager { get; set; }
    [Inject]
    private AuthorizationHelper authHelper { get; set; }
    [Inject]
    private JourneyGuide JourneyGuide { get; set; }
    [Inject]
    private IClientConfigurationService Configuration { get; set; }
    [Inject]
    private IToastService ToastService { get; set; }
    [Inject]
    private FirelightSso FirelightSso { get; set; }
    [Inject]
    private EnsightSSO EnsightSSO { get; set; }
    [Inject]
    private WinflexSSO WinflexSSO { get; set; }
    [Inject]
    private IPipelineSSO IPipelineSSO { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The header is emitted only when at least one of the three groups has something to show;
        // see the end of OnInitializedAsync.
        if (_showSalesToolsMenu)
        {
            builder.OpenComponent<NavLink>(0);
            builder.AddAttribute(1, "class", "nav-link");
            // The receiver is this, so after the lambda flips _expandSubMenu the component
            // re-renders and the sub-list appears or disappears.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _expandSubMenu = !_expandSubMenu));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", "row");
                content.OpenElement(2, "div");
                content.AddAttribute(3, "class", "col-3");
                content.OpenComponent<BBIcon>(4);
                content.AddAttribute(5, "class", "nav-icon");
                content.AddAttribute(6, "Icon", "sales-tools-icon");
                content.CloseComponent();
                content.CloseElement();
                // A fixed label inserted as raw HTML, so it is not diffed element by element.
                content.AddMarkupContent(7, "<div class=\"pl-0 col-auto my-auto\"><span class=\"align-middle\">Sales Tools</span></div>");
                RenderExpandIcon(content, 8, _expandSubMenu);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        // _expandSubMenu can only become true through the header's click, and the header exists
        // only when _showSalesToolsMenu is set, so this list never appears without the header.
        if (_expandSubMenu)
        {
            // Sequence numbers 10 to 17 stay distinct from the header's 0 to 3, so the diff can
            // match the conditional blocks across renders.
            builder.OpenElement(10, "ul");
            builder.AddAttribute(11, "class", "list-group list-group-flush");
            builder.AddAttribute(12, "slot", "nav-group-items");

            if (_showEAppSalesToolsMenu)
            {
                // eApp is handed to the SubMenu component with a header text. Annuity and Life
                // instead use RenderCategory, whose expansion is driven by this component's own
                // flags.
                builder.OpenComponent<SubMenu>(13);
                builder.AddAttribute(14, "HeaderText", "eApp");
                builder.AddAttribute(15, "ChildContent", (RenderFragment)RenderEAppLinks);
                builder.CloseComponent();
            }

            if (_showAnnuitySalesToolsMenu)
            {
                // The lambda flips the field itself. RenderCategory only receives the current
                // value, so it cannot change the state on its own.
                RenderCategory(builder, 16, "Annuity", _expandAnnuitySubMenu,
                    () => _expandAnnuitySubMenu = !_expandAnnuitySubMenu, RenderAnnuityLinks);
            }

            if (_showLifeSalesToolsMenu)
            {
                RenderCategory(builder, 17, "Life", _expandLifeSubMenu,
                    () => _expandLifeSubMenu = !_expandLifeSubMenu, RenderLifeLinks);
            }

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Sequence numbers 0 to 5 are fixed per link, so any subset can be rendered while unchanged
    /// links still match in the diff.
    /// </summary>
    private void RenderEAppLinks(RenderTreeBuilder builder)
    {
        // _hasFireLightAccess is true for an eApp agent, reviewer or admin, or for a WriteNow or
        // Firelight link user. The inner checks then decide which individual links appear.
        if (_hasFireLightAccess)
        {
            if (_hasFirelightLinkAccess)
            {
                RenderExternalNavLink(builder, 0, "Firelight", OpenFirelightLink);
            }
            if (_hasWriteNowLinkAccess)
            {
                RenderExternalNavLink(builder, 1, "WriteNow", WriteNowSso);
            }
            // These three role links need the Firelight setting to be enabled. Each one is also
            // wrapped in a permission check done by BIAuthorizeView at render time, so a
            // reviewer-only user sees the base link plus " Reviewer", but not " Admin".
            if (Configuration.ClientConfiguration.IsSettingEnabled(ClientSettingType.Firelight))
            {
                RenderAuthorizedExternalNavLink(builder, 2, BIPermissions.Models.PermissionType.BBEappAgent,
                    Configuration.ClientConfiguration.FirelightLinkText, FirelightAgentSso);
                RenderAuthorizedExternalNavLink(builder, 3, BIPermissions.Models.PermissionType.BBEappReviewer,
                    Configuration.ClientConfiguration.FirelightLinkText + " Reviewer", FirelightReviewerSso);
                RenderAuthorizedExternalNavLink(builder, 4, BIPermissions.Models.PermissionType.BBEappAdmin,
                    Configuration.ClientConfiguration.FirelightLinkText + " Admin", FirelightAdminSso);
            }
        }
        if (_hasIGoAccess)
        {
            RenderExternalNavLink(builder, 5, "iGO", IGoSso);
        }
    }

    /// <summary>
    /// Internal pages use href navigation inside the app. The JourneyGuide entries take their text
    /// and click handlers from the injected JourneyGuide service.
    /// </summary>
    private void RenderAnnuityLinks(RenderTreeBuilder builder)
    {
        if (_showAnnuityRateWatch)
        {
            RenderInternalListItem(builder, 0, "Annuity Rate Watch", "/sales-tools/annuity/annuity-rate-watch");
        }
        if (_showAnnuitySpecs)
        {
            RenderInternalListItem(builder, 1, "Annuity Specs", "/sales-tools/annuity/annuity-specs");
        }
        if (_showJourneyGuideDemo)
        {
            RenderExternalNavLink(builder, 2, JourneyGuide.DemoLinkText, JourneyGuide.OpenDemoLink);
        }
        if (_showJourneyGuideLogin)
        {
            RenderExternalNavLink(builder, 3, JourneyGuide.LinkText, JourneyGuide.OpenLink);
        }
    }

    /// <summary>
    /// Life items are rendered as list items. The external ones get an external-link icon through
    /// RenderExternalListItem, unlike the ExternalNavLink component used for eApp and Annuity.
    /// </summary>
    private void RenderLifeLinks(RenderTreeBuilder builder)
    {
        if (_hasEnsightQuoteAccess)
        {
            RenderExternalListItem(builder, 0, "Ensight Quote", OpenEnsightQuote);
        }
        if (_hasEnsightPersentationAccess)
        {
            RenderExternalListItem(builder, 1, "Ensight Presentation", OpenEnsightPresentation);
        }
        if (_hasLifePipeQuoteAccess)
        {
            RenderExternalListItem(builder, 2, "LifePipe Quote", LifePipeSso);
        }
        if (_hasFinalExpenseAccess)
        {
            RenderInternalListItem(builder, 3, "Final Expense", "/sales-tools/life/fex-quote");
        }
        if (_hasIPipelineFormsAccess)
        {
            RenderExternalListItem(builder, 4, "Forms", FormsSso);
        }
        if (_hasWinflexAccess)
        {
            // Open is passed directly as the Func<Task>, so unlike the other items there is no
            // toast here when it fails.
            RenderExternalListItem(builder, 5, "Winflex", WinflexSSO.Open);
        }
        if (_hasIPipelineProductsAccess)
        {
            RenderExternalListItem(builder, 6, "Product List", ProductListSso);
        }
        if (_hasIPipelineNeedsAnalysisLinkAccess)
        {
            RenderExternalListItem(builder, 7, "Needs Analysis", NeedsAnalysisSso);
        }
    }

    /// <summary>
    /// Renders one collapsible category as an li. The header's click calls toggle, and the items
    /// fragment is rendered inside a nested ul only while expanded is true. OpenRegion gives the
    /// helper its own sequence space, so its numbers starting at 0 do not clash with the caller's.
    /// </summary>
    private void RenderCategory(RenderTreeBuilder builder, int sequence, string title, bool expanded, Action toggle, RenderFragment items)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", "nav-item");
        builder.OpenComponent<NavLink>(2);
        builder.AddAttribute(3, "class", "nav-link container");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, toggle));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "div");
            content.AddAttribute(1, "class", "row");
            content.OpenElement(2, "div");
            content.AddAttribute(3, "class", "col-auto");
            content.OpenElement(4, "span");
            content.AddAttribute(5, "class", "align-middle");
            content.AddContent(6, title);
            content.CloseElement();
            content.CloseElement();
            RenderExpandIcon(content, 7, expanded);
            content.CloseElement();
        }));
        builder.CloseComponent();
        // Collapsing removes the item list from the tree entirely rather than hiding it.
        if (expanded)
        {
            builder.OpenElement(6, "ul");
            builder.AddAttribute(7, "class", "list-group list-group-flush");
            builder.AddAttribute(8, "slot", "nav-group-items");
            // Adding a RenderFragment as content runs it inline with this builder, so the caller's
            // Render*Links method emits its items here.
            builder.AddContent(9, items);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Emits the right-aligned plus or minus icon used by the top header and each category header.
    /// It shows "plus-icon" while collapsed and "minus-icon" while expanded.
    /// </summary>
    private static void RenderExpandIcon(RenderTreeBuilder builder, int sequence, bool expanded)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-auto my-auto ml-auto");
        builder.OpenComponent<BBIcon>(2);
        builder.AddAttribute(3, "class", "category-icon");
        builder.AddAttribute(4, "Icon", expanded ? "minus-icon" : "plus-icon");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The link navigates through href with NavLink. There is no click handler, so nothing outside
    /// the app is opened.
    /// </summary>
    private static void RenderInternalListItem(RenderTreeBuilder builder, int sequence, string linkText, string href)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", "nav-item");
        builder.OpenComponent<NavLink>(2);
        builder.AddAttribute(3, "class", "nav-link ml-4");
        builder.AddAttribute(4, "href", href);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, linkText)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Unlike RenderInternalListItem, this link has no href. Clicking it runs onClick, which
    /// performs the SSO or window open, and the component re-renders afterwards because the
    /// receiver is this.
    /// </summary>
    private void RenderExternalListItem(RenderTreeBuilder builder, int sequence, string linkText, Func<Task> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", "nav-item");
        builder.OpenComponent<NavLink>(2);
        builder.AddAttribute(3, "class", "nav-link ml-4");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "div");
            content.AddAttribute(1, "class", "row");
            content.OpenElement(2, "div");
            content.AddAttribute(3, "class", "col-auto");
            content.OpenElement(4, "span");
            content.AddAttribute(5, "class", "align-middle");
            content.AddContent(6, linkText);
            content.CloseElement();
            content.CloseElement();
            content.OpenElement(7, "div");
            content.AddAttribute(8, "class", "col-auto my-auto ml-auto");
            content.OpenComponent<BBIcon>(9);
            // The inline size keeps the external-link marker smaller than the text beside it.
            content.AddAttribute(10, "Style", "height: 0.8em; width: 0.8em");
            content.AddAttribute(11, "Icon", "external-link-icon");
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wraps a single ExternalNavLink. The region keeps its fixed sequence numbers independent of
    /// where the caller places it.
    /// </summary>
    private void RenderExternalNavLink(RenderTreeBuilder builder, int sequence, string linkText, Func<Task> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ExternalNavLink>(0);
        builder.AddAttribute(1, "LinkText", linkText);
        builder.AddAttribute(2, "OnClickHandler", EventCallback.Factory.Create(this, onClick));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The permission is checked by BIAuthorizeView during rendering, not in OnInitializedAsync.
    /// The AuthenticationState context is ignored, and only the link is rendered when access is
    /// granted.
    /// </summary>
    private void RenderAuthorizedExternalNavLink(RenderTreeBuilder builder, int sequence, BIPermissions.Models.PermissionType permission, string linkText, Func<Task> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<BIAuthorizeView>(0);
        builder.AddAttribute(1, "RequiredPermission", (BIPermissions.Models.PermissionType?)permission);
        // The child fragment opens its own region, sequence 0 inside content, so it does not
        // depend on the sequence argument.
        builder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(context => content => RenderExternalNavLink(content, 0, linkText, onClick)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private async Task OpenFirelightLink()
    {
        // "open" resolves to window.open in the browser, and "_blank" opens the URL in a new tab.
        // The link is shown only when FirelightUrl is non-empty, as checked in OnInitializedAsync.
        await JsRuntime.InvokeVoidAsync("open", Configuration.ClientConfiguration.FirelightUrl, "_blank");
    }

    protected override async Task OnInitializedAsync()
    {
        _hasAnnuityToolsSetting = Configuration.ClientConfiguration.HasSettingCategory(ClientSettingCategory.Annuity);
        _hasEAppSetting = Configuration.ClientConfiguration.HasSettingCategory(ClientSettingCategory.EApp);
        _hasAnnuityRateWatchPermission = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBAnnuityWatchSalesTool);
        _hasEnsightPermission = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBEnsightSalesTool);

        // Each check is awaited in turn, one call per permission.
        _showAnnuityRateWatch = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBAnnuityWatchSalesTool);
        _showAnnuitySpecs = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBAnnuitySpecsSalesTool);
        _showJourneyGuideDemo = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBAnnuityJourneyGuideDemoSalesTool);
        _showJourneyGuideLogin = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBAnnuityJourneyGuideSalesTool);
        // A category header appears only if at least one of its items will. For example, a user
        // with only the specs permission gets an Annuity category holding one link.
        _showAnnuitySalesToolsMenu = _showAnnuityRateWatch || _showAnnuitySpecs || _showJourneyGuideDemo || _showJourneyGuideLogin;

        _hasEnsightQuoteAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBEnsightQuote);
        _hasEnsightPersentationAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBEnsightPresentation);
        _hasLifePipeQuoteAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBLifePipeQuote);
        _hasFinalExpenseAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBFinalExpense);
        _hasIPipelineFormsAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBIPipelineForms);
        _hasWinflexAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBWinflex);
        _hasIPipelineProductsAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBIPipelineProductList);
        _hasIPipelineNeedsAnalysisLinkAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBIPipelineNeedsAnalysis);
        // The Life category is shown if any one of its eight item flags is set.
        _showLifeSalesToolsMenu = _hasEnsightQuoteAccess || _hasEnsightPersentationAccess || _hasLifePipeQuoteAccess || _hasFinalExpenseAccess || _hasIPipelineFormsAccess || _hasWinflexAccess || _hasIPipelineProductsAccess || _hasIPipelineNeedsAnalysisLinkAccess;

        _hasWriteNowLinkAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBWriteNow);
        // The Firelight link needs both the permission and a configured URL. Without a URL there
        // is nothing for OpenFirelightLink to open.
        _hasFirelightLinkAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBFirelight) && !string.IsNullOrEmpty(Configuration.ClientConfiguration.FirelightUrl);
        // The admin check runs first, and the reviewer check runs only if it fails, so this
        // variable is true for either role.
        var hasEappReviewerAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBEappAdmin);
        if (!hasEappReviewerAccess)
        {
            hasEappReviewerAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBEappReviewer);
        }

        // Agent access is implied by admin or reviewer access. For example, a reviewer-only user
        // gets true here without the agent permission call being made.
        var hasEappAgentAccess = hasEappReviewerAccess;
        if (!hasEappAgentAccess)
        {
            hasEappAgentAccess = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBEappAgent);
        }
        _hasFireLightAccess = hasEappAgentAccess || _hasWriteNowLinkAccess || _hasFirelightLinkAccess;

        // Takes the value of the first SalesToolsIGo setting, or null when no such setting exists.
        string iGoValue = Configuration.ClientConfiguration.ClientConfigurationSettings.Where(x => x.Type == SolsaTec.Data.ClientConfigurationSettingTypes.SalesToolsIGo).FirstOrDefault()?.Value;
        var hasIGoPermission = await authHelper.CurrentUserHasPermissionAsync(BIPermissions.Models.PermissionType.BBIGo);
        // bool.ToString() yields "False". With the permission, a value of "True" shows iGO, while
        // "False", null or "" hides it. The comparison is case-sensitive, so only the exact text
        // "False" counts as off.
        _hasIGoAccess = hasIGoPermission && !string.IsNullOrEmpty(iGoValue) && !iGoValue.Equals(false.ToString());
        _showEAppSalesToolsMenu = _hasIGoAccess || _hasFireLightAccess;

        // The top-level menu needs at least one visible group, which in turn needs at least one
        // visible link.
        _showSalesToolsMenu = _showLifeSalesToolsMenu || _showEAppSalesToolsMenu || _showAnnuitySalesToolsMenu;
    }

    private void SetHasLifeToolsSetting()
    {
        if (Configuration.ClientConfiguration.Settings.Where(x => x.Category == ClientSettingCategory.Life && x.Enabled).Count() == 2
            && Configuration.ClientConfiguration.IsSettingEnabled(ClientSettingType.EnsightTool)
            && Configuration.ClientConfiguration.IsSettingEnabled(ClientSettingType.EnsightPresentationTool)
            && !_hasEnsightPermission)
        {
            _hasLifeToolsSetting = false;
            return;
        }

        _hasLifeToolsSetting = Configuration.ClientConfiguration.HasSettingCategory(ClientSettingCategory.Life);
    }

    /// <summary>
    /// EnsightSSO reports success as a boolean. On false the user sees an authorization toast, and
    /// the same text is written to the console.
    /// </summary>
    private async Task OpenEnsightQuote()
    {
        var result = await EnsightSSO.OpenQuote();
        if (result == false)
        {
            var error = "Unauthorized to access Ensight Quote";
            ToastService.ShowError(error, "Authorization Error");
            Console.WriteLine("Unauthorized to access Ensight Quote");
        }
    }

    private async Task OpenEnsightPresentation()
    {
        var result = await EnsightSSO.OpenPresentation();
        if (result == false)
        {
            var error = "Unauthorized to access Ensight Presentation";
            ToastService.ShowError(error, "Authorization Error");
            Console.WriteLine("Unauthorized to access Ensight Presentation");
        }
    }

    /// <summary>
    /// The SSO services return an error message, or null on success. A non-null message is shown as
    /// a toast titled after the tool. The WriteNow link uses FirelightSso's OpenForms.
    /// </summary>
    private async Task WriteNowSso()
    {
        var error = await FirelightSso.OpenForms();
        if (error is not null)
        {
            ToastService.ShowError(error, "WriteNow Error");
        }
    }

    /// <summary>
    /// The toast title uses the configured Firelight link text so it matches the label on the link
    /// that was clicked. The reviewer and admin handlers below follow the same pattern.
    /// </summary>
    private async Task FirelightAgentSso()
    {
        var error = await FirelightSso.OpenAgentView();
        if (error is not null)
        {
            ToastService.ShowError(error, $"{Configuration.ClientConfiguration.FirelightLinkText} Error");
        }
    }

    private async Task FirelightReviewerSso()
    {
        var error = await FirelightSso.OpenReviewerView();
        if (error is not null)
        {
            ToastService.ShowError(error, $"{Configuration.ClientConfiguration.FirelightLinkText} Error");
        }
    }

    private async Task FirelightAdminSso()
    {
        var error = await FirelightSso.OpenAdminView();
        if (error is not null)
        {
            ToastService.ShowError(error, $"{Configuration.ClientConfiguration.FirelightLinkText} Error");
        }
    }

    /// <summary>
    /// The IPipelineSSO handlers from here on share one pattern: call the service method, then
    /// toast any returned message under a title named for that link.
    /// </summary>
    private async Task IGoSso()
    {
        var error = await IPipelineSSO.OpenIGo();
        if (error is not null)
        {
            ToastService.ShowError(error, "iGO Error");
        }
    }

    private async Task LifePipeSso()
    {
        var error = await IPipelineSSO.OpenLifePipe();
        if (error is not null)
        {
            ToastService.ShowError(error, "LifePipe Error");
        }
    }

    private async Task NeedsAnalysisSso()
    {
        var error = await IPipelineSSO.OpenNeedsAnalysis();
        if (error is not null)
        {
            ToastService.ShowError(error, "Needs Analysis Error");
        }
    }

    private async Task ProductListSso()
    {
        var error = await IPipelineSSO.OpenProducts();
        if (error is not null)
        {
            ToastService.ShowError(error, "Product List Error");
        }
    }

    private async Task FormsSso()
    {
        var error = await IPipelineSSO.OpenForms();
        if (error is not null)
        {
            ToastService.ShowError(error, "Forms Error");
        }
    }
}
