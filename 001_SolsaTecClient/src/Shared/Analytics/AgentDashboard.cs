/*
 * Renders an agent analytics dashboard as a Blazor component built by hand in BuildRenderTree,
 * with filters, KPI cards, a totals grid, two carrier donut charts, quick links and an
 * announcements image. OnInitializedAsync first runs a permission check that decides whether
 * anything beyond a log-in message is drawn, then loads the KPIs. UpdateKpis starts the five fetch
 * tasks from GetDashboardKpis and re-renders each time one finishes, so panels fill in one by one.
 * Every fetch reads the shared SelectedLineOfBusiness and _dateRange and writes its result into a
 * private field that the render code reads.
 */
using BIPolicy.DTO.Models;
using SolsaTec.Client.Components.Dashboard;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared;
using SolsaTec.Shared.Components.Inputs;
using SolsaTec.Shared.Enums;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using SolsaTec.Client.Shared.Cards;
using TelerikComponents = Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Analytics;

/// <summary>
/// Besides this attribute, the markup itself is gated on _authorized, which the permission check in
/// OnInitializedAsync sets.
/// </summary>
[Authorize]
public class AgentDashboard : ComponentBase
{

    #region Page Variables

    /// <summary>
    /// Set only by the line-of-business selector callback, and sent to every analytics call wrapped
    /// in a one-element list; until the user picks a value it is null, so the first load sends a
    /// list holding null.
    /// </summary>
    private string SelectedLineOfBusiness { get; set; }

    private Input.DateRangeInput.DateRange DateRange { get; set; }

    [Inject]
    private IHttpFeatureFlagService FeatureFlagsService { get; set; }

    /// <summary>
    /// Used once, in OnInitializedAsync, to decide whether the current user holds either of two
    /// permission types.
    /// </summary>
    [Inject]
    private Authorization.IAuthorizationHelper AuthHelper { get; set; }

    [Inject]
    private Microsoft.AspNetCore.Components.WebAssembly.Hosting.IWebAssemblyHostEnvironment HostEnvironment { get; set; }

    [Inject]
    private HttpClient HttpClient { get; set; }

    /// <summary>
    /// Read only in the announcements panel, to decide whether the announcements image is wrapped
    /// in a link.
    /// </summary>
    [Inject]
    private IClientConfigurationService Configuration { get; set; }

    /// <summary>
    /// Source of every KPI value on the page; each call takes the line-of-business list, and all
    /// but the pending policy count also take the selected start and end dates.
    /// </summary>
    [Inject]
    private IAnalyticsService AnalyticsClient { get; set; }

    private static readonly IEnumerable<string> LineOfBusiness = new List<string> { "Annuity", "Life" };

    #endregion

    /// <summary>
    /// Runs when the Apply button is clicked; _processing is true for the whole reload, so the
    /// button is disabled and shows a spinner, because UpdateKpis re-renders while it waits.
    /// </summary>
    private async void HandleValidSubmit()
    {
        // Must be set before awaiting, because the first re-render inside UpdateKpis is what swaps
        // the button label for the spinner.
        _processing = true;
        await UpdateKpis();
        _processing = false;
        // Needed after _processing is cleared, because the last render inside UpdateKpis still saw
        // it as true and showed the spinner.
        StateHasChanged();
    }

    private void HandleInvalidSubmit()
    {
        return;
    }

    /// <summary>
    /// Drives both the button's Disabled state and its spinner-versus-"Apply" content.
    /// </summary>
    private bool _processing;
    /// <summary>
    /// Bound to the date range picker and read by every dated fetch; the fetches read Start.Value
    /// and End.Value, so both ends must be set before a load runs.
    /// </summary>
    private MudBlazor.DateRange _dateRange = new();
    /// <summary>
    /// The KPI fields stay null until their fetch completes; the cards then render empty instead of
    /// showing zero.
    /// </summary>
    private int? _pendingPolicies;
    private decimal? _pendingPremium;
    private decimal? _averageDaysToIssue;
    private int? _policyAnniversaries;
    /// <summary>
    /// These per-carrier counts are summed into the "Policies" row of _policyTotals, and nothing
    /// else on the page reads them.
    /// </summary>
    private List<CountByCarrier> _issuedPolicyCountByCarrier;
    private List<CountByCarrier> _submittedPolicyCountByCarrier;
    /// <summary>
    /// The average case sizes are copied straight into the "Average Case Size" row of the totals
    /// grid.
    /// </summary>
    private decimal? _averageSubmittedCaseSize;
    private decimal? _averageIssuedCaseSize;
    private bool _authorized = false;
    private bool _loading = false;
    /// <summary>
    /// Holds exactly three rows, "Policies", "Premium" and "Average Case Size", rebuilt at the end
    /// of the fifth fetch task; it is null until that task first completes.
    /// </summary>
    private List<PolicyTotals> _policyTotals;
    /// <summary>
    /// Per-carrier premium lists feed the two donut charts and are also summed into the "Premium"
    /// totals row.
    /// </summary>
    private List<IssuedPremium> _issuedPremium;
    private List<SubmittedPremium> _submittedPremium;
    private List<string> _linesOfBusiness;

    /// <summary>
    /// Picks a scale by size: below 100000 the full amount is shown with two decimals (54321.5
    /// becomes "54,321.50"), 250000 takes the second arm and is divided by 1000 before the "k"
    /// format, and 3500000 takes the third arm and is divided by 1000000. Negative amounts are
    /// below 100000, so they use the first arm. A null value matches none of the relational arms
    /// and falls to the last one, where the division is also null and formats as empty text.
    /// </summary>
    private static string FormatAmount(decimal? value) =>
        value switch
        {
            < 100000 => $"{value:##,###.00}",
            >= 100000 and < 1000000 => $"{value / 1000:#,#.0,k}",
            >= 1000000 and < 1000000000 => $"{value / 1000000:#,#.0,m}",
            _ => $"{value / 1000000000:#,#.0,b}"
        };

    /// <summary>
    /// Builds the whole markup in code; each sequence number is a fixed literal tied to its call
    /// site, so Blazor's diffing can match frames between renders, and reusing or computing them
    /// would break that matching.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // _authorized starts false, and Blazor renders once while OnInitializedAsync is still
        // awaiting the permission check, so this message also shows briefly to users who do have
        // access.
        if (!_authorized)
        {
            builder.AddMarkupContent(233, "<p>I'm sorry, I can't display anything until you log in</p>");
            return;
        }

        // The alert sits outside the layout container and appears above the dashboard.
        builder.OpenComponent<DashboardAlert>(0);
        builder.AddAttribute(1, "SiteType", WholesalerSiteTypes.Agent);
        builder.CloseComponent();

        // Outer layout: a filter row, then three columns of widths 5, 5 and 2, which fill the
        // 12-column grid.
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "container-fluid h-100 d-flex flex-column");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row h-100");

        // Filters
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row h-60 d-flex");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col d-flex flex-row");
        // The item widths are 5, 2, 3, 1 and 1, which sum to 12; the first and last items have no
        // content and act as spacers that push the selector, picker and button into place.
        builder.OpenComponent<MudGrid>(10);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(filters =>
        {
            filters.OpenComponent<MudItem>(12);
            filters.AddAttribute(13, "xs", 5);
            filters.CloseComponent();

            filters.OpenComponent<MudItem>(15);
            filters.AddAttribute(16, "xs", 2);
            filters.AddAttribute(17, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<BusinessBuilderSelector<string>>(18);
                item.AddAttribute(19, "DefaultValue", SelectedLineOfBusiness);
                // Choosing a line of business reloads all KPIs at once through
                // LineOfBusinessChanged, without waiting for Apply.
                item.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, LineOfBusinessChanged));
                item.AddAttribute(21, "SelectionOptions", _linesOfBusiness);
                item.AddAttribute(22, "Label", "Line Of Business");
                item.AddAttribute(23, "AnchorPoint", Origin.BottomCenter);
                item.AddAttribute(24, "Variant", Variant.Outlined);
                item.CloseComponent();
            }));
            filters.CloseComponent();

            filters.OpenComponent<MudItem>(26);
            filters.AddAttribute(27, "xs", 3);
            filters.AddAttribute(28, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<BusinessBuilderDateRangePicker>(29);
                item.AddAttribute(30, "DateRange", _dateRange);
                // A date change only stores the new range; the KPIs are not refetched until Apply
                // is pressed.
                item.AddAttribute(31, "DateRangeChanged", EventCallback.Factory.Create<MudBlazor.DateRange>(this, value => _dateRange = value));
                item.CloseComponent();
            }));
            filters.CloseComponent();

            filters.OpenComponent<MudItem>(33);
            filters.AddAttribute(34, "xs", 1);
            filters.AddAttribute(35, "Class", "align-self-center");
            filters.AddAttribute(36, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(37);
                item.AddAttribute(38, "Disabled", _processing);
                // The handler is async void, so the callback does not await the reload; the
                // button's state is managed by _processing and the explicit StateHasChanged calls
                // instead.
                item.AddAttribute(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleValidSubmit));
                item.AddAttribute(40, "Variant", Variant.Filled);
                item.AddAttribute(41, "Color", Color.Primary);
                item.AddAttribute(42, "class", "ml-2");
                item.AddAttribute(43, "ChildContent", (RenderFragment)(button =>
                {
                    // Returning early skips the "Apply" text, so exactly one of the two labels is
                    // rendered.
                    if (_processing)
                    {
                        button.OpenComponent<MudProgressCircular>(44);
                        button.AddAttribute(45, "Class", "ms-n1");
                        button.AddAttribute(46, "Size", Size.Small);
                        button.AddAttribute(47, "Indeterminate", true);
                        button.CloseComponent();

                        button.OpenComponent<MudText>(49);
                        button.AddAttribute(50, "Class", "ms-2");
                        button.AddAttribute(51, "ChildContent", (RenderFragment)(text => text.AddContent(52, "Processing")));
                        button.CloseComponent();
                        return;
                    }

                    button.OpenComponent<MudText>(53);
                    button.AddAttribute(54, "ChildContent", (RenderFragment)(text => text.AddContent(55, "Apply")));
                    button.CloseComponent();
                }));
                item.CloseComponent();
            }));
            filters.CloseComponent();

            filters.OpenComponent<MudItem>(57);
            filters.AddAttribute(58, "xs", 1);
            filters.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Quick look and quick links
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "col-5 h-100");
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "row pb-3");
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "col");
        builder.OpenComponent<Layout.Group>(66);
        builder.AddAttribute(67, "Title", "Quick Look");
        builder.AddAttribute(68, "ChildContent", (RenderFragment)(quickLook =>
        {
            quickLook.OpenElement(69, "div");
            quickLook.AddAttribute(70, "class", "row pb-3");
            quickLook.OpenElement(71, "div");
            quickLook.AddAttribute(72, "class", "col");
            quickLook.OpenElement(73, "div");
            quickLook.AddAttribute(74, "class", "card-deck h-100");

            // Each card deck holds two KPI cards side by side, with a Secondary card first and a
            // Default card second.
            quickLook.OpenComponent<KPICard>(75);
            quickLook.AddAttribute(76, "CardBackground", KPICard.CardType.Secondary);
            quickLook.AddAttribute(77, "Title", "Pending Policies");
            // A null count renders as empty content, so the card is blank until the fetch
            // completes.
            quickLook.AddAttribute(78, "ChildContent", (RenderFragment)(card => card.AddContent(79, _pendingPolicies)));
            quickLook.CloseComponent();

            quickLook.OpenComponent<KPICard>(81);
            quickLook.AddAttribute(82, "CardBackground", KPICard.CardType.Default);
            quickLook.AddAttribute(83, "Title", "Pending Premium");
            quickLook.AddAttribute(84, "ChildContent", (RenderFragment)(card =>
            {
                // Guarded so that the "$" prefix does not appear on its own before the premium is
                // loaded.
                if (_pendingPremium.HasValue)
                {
                    card.AddContent(85, "$" + FormatAmount(_pendingPremium.Value));
                }
            }));
            quickLook.CloseComponent();

            quickLook.CloseElement();
            quickLook.CloseElement();
            quickLook.CloseElement();

            quickLook.OpenElement(87, "div");
            quickLook.AddAttribute(88, "class", "row pt-3 pb-3");
            quickLook.OpenElement(89, "div");
            quickLook.AddAttribute(90, "class", "col");
            quickLook.OpenElement(91, "div");
            quickLook.AddAttribute(92, "class", "card-deck h-100");

            quickLook.OpenComponent<KPICard>(93);
            quickLook.AddAttribute(94, "CardBackground", KPICard.CardType.Secondary);
            quickLook.AddAttribute(95, "Title", "Average Days to Issue");
            quickLook.AddAttribute(96, "ChildContent", (RenderFragment)(card =>
            {
                if (_averageDaysToIssue.HasValue)
                {
                    // Rounds to a whole number of days, with halves rounded up in size: 12.5 shows
                    // as 13, where the default banker's rounding would show 12.
                    card.AddContent(97, Math.Round(_averageDaysToIssue.Value, MidpointRounding.AwayFromZero));
                }
            }));
            quickLook.CloseComponent();

            quickLook.OpenComponent<KPICard>(99);
            quickLook.AddAttribute(100, "CardBackground", KPICard.CardType.Default);
            quickLook.AddAttribute(101, "Title", "Policy Anniversaries in Next 30 Days");
            // The value shown is the sum of AnniversaryCount across everything the anniversary
            // fetch returned.
            quickLook.AddAttribute(102, "ChildContent", (RenderFragment)(card => card.AddContent(103, _policyAnniversaries)));
            quickLook.CloseComponent();

            quickLook.CloseElement();
            quickLook.CloseElement();
            quickLook.CloseElement();

            quickLook.OpenElement(105, "div");
            quickLook.AddAttribute(106, "class", "row pt-3");
            quickLook.OpenElement(107, "div");
            quickLook.AddAttribute(108, "class", "col");
            // Shows the three _policyTotals rows with a Submitted column and an Issued column; the
            // "Type" column has an empty title, so the row names act as labels.
            quickLook.OpenComponent<TelerikComponents.TelerikGrid<PolicyTotals>>(109);
            quickLook.AddAttribute(110, "Data", _policyTotals);
            quickLook.AddAttribute(111, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<TelerikComponents.GridColumn>(112);
                columns.AddAttribute(113, "Field", "Type");
                columns.AddAttribute(114, "Title", "");
                columns.CloseComponent();

                columns.OpenComponent<TelerikComponents.GridColumn>(116);
                columns.AddAttribute(117, "Field", "SubmittedAmount");
                columns.AddAttribute(118, "Title", "Submitted");
                columns.AddAttribute(119, "Template", (RenderFragment<object>)(context => cell =>
                {
                    // The template receives the row as object, so it is cast back; any row whose
                    // Type is not "Policies" is treated as money and gets "$" with the
                    // FormatAmount scaling.
                    var totals = context as PolicyTotals;
                    if (totals != null && !totals.Type.Equals("Policies"))
                    {
                        cell.AddContent(120, "$" + FormatAmount(totals.SubmittedAmount));
                        return;
                    }

                    // The "Policies" row holds counts, so it is printed as a plain number with no
                    // currency formatting.
                    if (totals != null)
                    {
                        cell.AddContent(121, totals.SubmittedAmount);
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<TelerikComponents.GridColumn>(123);
                columns.AddAttribute(124, "Field", "IssuedAmount");
                columns.AddAttribute(125, "Title", "Issued");
                columns.AddAttribute(126, "Template", (RenderFragment<object>)(context => cell =>
                {
                    // Same rule as the Submitted column: money for every row except "Policies",
                    // which is shown as a raw count.
                    var totals = context as PolicyTotals;
                    if (totals != null && !totals.Type.Equals("Policies"))
                    {
                        cell.AddContent(127, "$" + FormatAmount(totals.IssuedAmount));
                        return;
                    }

                    if (totals != null)
                    {
                        cell.AddContent(128, totals.IssuedAmount);
                    }
                }));
                columns.CloseComponent();
            }));
            quickLook.CloseComponent();
            quickLook.CloseElement();
            quickLook.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(130, "div");
        builder.AddAttribute(131, "class", "row pt-3 h-25");
        builder.OpenElement(132, "div");
        builder.AddAttribute(133, "class", "col");
        builder.OpenComponent<Layout.Group>(134);
        builder.AddAttribute(135, "Title", "Quick Links");
        builder.AddAttribute(136, "ChildContent", (RenderFragment)(links =>
        {
            links.OpenElement(137, "div");
            links.AddAttribute(138, "class", "row align-items-center");

            links.OpenElement(139, "div");
            links.AddAttribute(140, "class", "col-6");
            // Each quick link is a NavLink placed inside a full-width button, so navigation goes
            // through the Blazor router instead of a full page load.
            links.OpenComponent<TelerikComponents.TelerikButton>(141);
            links.AddAttribute(142, "Class", "w-100");
            links.AddAttribute(143, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<NavLink>(144);
                button.AddAttribute(145, "href", "/sales-tools/annuity/annuity-specs");
                button.AddAttribute(146, "ChildContent", (RenderFragment)(link => link.AddContent(147, "ANNUITY SPECS")));
                button.CloseComponent();
            }));
            links.CloseComponent();
            links.CloseElement();

            links.OpenElement(149, "div");
            links.AddAttribute(150, "class", "col-6");
            links.OpenComponent<TelerikComponents.TelerikButton>(151);
            links.AddAttribute(152, "Class", "w-100");
            links.AddAttribute(153, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<NavLink>(154);
                button.AddAttribute(155, "href", "/reports/contract-status-updates");
                button.AddAttribute(156, "ChildContent", (RenderFragment)(link => link.AddContent(157, "CONTRACT STATUS")));
                button.CloseComponent();
            }));
            links.CloseComponent();
            links.CloseElement();

            links.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Carrier summaries
        builder.OpenElement(159, "div");
        builder.AddAttribute(160, "class", "col-5 h-100");
        builder.OpenElement(161, "div");
        builder.AddAttribute(162, "class", "row");
        builder.OpenElement(163, "div");
        builder.AddAttribute(164, "class", "col");
        builder.OpenComponent<Layout.Group>(165);
        builder.AddAttribute(166, "Title", "Carrier Summaries");
        builder.AddAttribute(167, "ChildContent", (RenderFragment)(summaries =>
        {
            summaries.OpenElement(168, "div");
            summaries.AddAttribute(169, "class", "row");
            summaries.OpenElement(170, "div");
            summaries.AddAttribute(171, "class", "col");
            // Shows one donut slice per carrier, sized by TotalPremium and labelled by
            // CarrierName; the chart reads these properties by their names from the
            // _submittedPremium items.
            summaries.OpenComponent<TelerikComponents.TelerikChart>(172);
            summaries.AddAttribute(173, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<TelerikComponents.ChartTitle>(174);
                chart.AddAttribute(175, "Text", "Submitted Total by Carrier");
                chart.CloseComponent();

                chart.OpenComponent<TelerikComponents.ChartSeriesItems>(177);
                chart.AddAttribute(178, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<TelerikComponents.ChartSeries>(179);
                    items.AddAttribute(180, "Type", (Telerik.Blazor.ChartSeriesType?)Telerik.Blazor.ChartSeriesType.Donut);
                    // The cast is needed because the series Data parameter is typed as a sequence
                    // of object.
                    items.AddAttribute(181, "Data", (IEnumerable<object>)_submittedPremium);
                    items.AddAttribute(182, "Field", "TotalPremium");
                    items.AddAttribute(183, "CategoryField", "CarrierName");
                    items.AddAttribute(184, "HoleSize", (double?)60);
                    items.AddAttribute(185, "ChildContent", (RenderFragment)(series =>
                    {
                        series.OpenComponent<TelerikComponents.ChartSeriesLabels>(186);
                        series.AddAttribute(187, "Visible", (bool?)true);
                        series.AddAttribute(188, "Background", "transparent");
                        series.AddAttribute(189, "Color", "white");
                        // Each slice label shows that slice's share as a whole percent: a share of
                        // 0.347 becomes 35%.
                        series.AddAttribute(190, "Template", "#= round(percentage*100, 0)#%");
                        series.CloseComponent();
                    }));
                    items.CloseComponent();
                }));
                chart.CloseComponent();
            }));
            summaries.CloseComponent();
            summaries.CloseElement();
            summaries.CloseElement();

            summaries.OpenElement(192, "div");
            summaries.AddAttribute(193, "class", "row");
            summaries.OpenElement(194, "div");
            summaries.AddAttribute(195, "class", "col");
            // Same donut setup as the submitted chart, but fed from _issuedPremium.
            summaries.OpenComponent<TelerikComponents.TelerikChart>(196);
            summaries.AddAttribute(197, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<TelerikComponents.ChartTitle>(198);
                chart.AddAttribute(199, "Text", "Issued Total by Carrier");
                chart.CloseComponent();

                chart.OpenComponent<TelerikComponents.ChartSeriesItems>(201);
                chart.AddAttribute(202, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<TelerikComponents.ChartSeries>(203);
                    items.AddAttribute(204, "Type", (Telerik.Blazor.ChartSeriesType?)Telerik.Blazor.ChartSeriesType.Donut);
                    items.AddAttribute(205, "Data", (IEnumerable<object>)_issuedPremium);
                    items.AddAttribute(206, "Field", "TotalPremium");
                    items.AddAttribute(207, "CategoryField", "CarrierName");
                    items.AddAttribute(208, "HoleSize", (double?)60);
                    items.AddAttribute(209, "ChildContent", (RenderFragment)(series =>
                    {
                        series.OpenComponent<TelerikComponents.ChartSeriesLabels>(210);
                        series.AddAttribute(211, "Visible", (bool?)true);
                        series.AddAttribute(212, "Background", "transparent");
                        series.AddAttribute(213, "Color", "white");
                        series.AddAttribute(214, "Template", "#= round(percentage*100, 0)#%");
                        series.CloseComponent();
                    }));
                    items.CloseComponent();
                }));
                chart.CloseComponent();
            }));
            summaries.CloseComponent();
            summaries.CloseElement();
            summaries.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Announcements
        builder.OpenElement(216, "div");
        builder.AddAttribute(217, "class", "col-2 h-100");
        builder.OpenElement(218, "div");
        builder.AddAttribute(219, "class", "row pt-3");
        builder.OpenElement(220, "div");
        builder.AddAttribute(221, "class", "col");
        builder.OpenComponent<Layout.Group>(222);
        builder.AddAttribute(223, "Title", "Product/Rate Announcements");
        builder.AddAttribute(224, "ChildContent", (RenderFragment)(announcements =>
        {
            announcements.OpenElement(225, "div");
            announcements.AddAttribute(226, "class", "card");
            // Outside demo mode the image links to the announcements document in a new tab; in
            // demo mode the same image is shown with no link.
            if (!Configuration.ClientConfiguration.IsDemo())
            {
                announcements.OpenComponent<NavLink>(227);
                announcements.AddAttribute(228, "href", "https://updates.example/public/updates/CarrierUpdates.pdf");
                announcements.AddAttribute(229, "target", "_blank");
                announcements.AddAttribute(230, "ChildContent", (RenderFragment)(link =>
                    link.AddMarkupContent(231, "<img class=\"card-img-top\" src=\"https://updates.example/public/updates/CarrierUpdates.jpg\" alt=\"Product & Rate Announcements\">")));
                announcements.CloseComponent();
            }
            else
            {
                announcements.AddMarkupContent(232, "<img class=\"card-img-top\" src=\"https://updates.example/public/updates/CarrierUpdates.jpg\" alt=\"Product & Rate Announcements\">");
            }
            announcements.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The permission check runs before the first KPI load, and Blazor renders whenever these
    /// awaits yield, so the log-in message shows until _authorized is set.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        // Passes if the user holds either of the two permission types, not both.
        _authorized = await AuthHelper.CurrentUserHasAnyPermissionsAsync(BIPermissions.Models.PermissionType.AGENTS, BIPermissions.Models.PermissionType.POLICY_SUMMARY);
        _loading = false;
        // The KPIs are loaded with whatever line of business and date range are set when the
        // component starts.
        await UpdateKpis();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Builds five tasks, which Task.Run starts as soon as the list is created. Each one writes its
    /// results into fields the render code reads, and the fifth runs its calls one after another
    /// because its last step combines their results.
    /// </summary>
    private List<Task> GetDashboardKpis()
    {
        return new List<Task>
        {
            Task.Run(async () =>
            {

                // The pending policy count is filtered by line of business only; no dates are
                // passed.
                var policies =  await AnalyticsClient.GetAgentPendingPolicyCount(new List<string>{SelectedLineOfBusiness});
                _pendingPolicies = policies?.PolicyCount;

            }),
            Task.Run(async () =>
            {
                var premium =  await AnalyticsClient.GetAgentPendingPremium(_dateRange.Start.Value, _dateRange.End.Value,  new List<string> {SelectedLineOfBusiness});
                _pendingPremium = premium?.Premium;
            }),
            Task.Run(async () =>
            {
                var daysToIssue = await AnalyticsClient.GetAgentAverageDaysToIssue(_dateRange.Start.Value, _dateRange.End.Value,  new List<string> {SelectedLineOfBusiness});
                _averageDaysToIssue = daysToIssue?.AvgDaysToIssue;
            }),
            Task.Run(async () =>
            {
                var anniversaries = await AnalyticsClient.GetAgentAnniversaryCount(_dateRange.Start.Value, _dateRange.End.Value,  new List<string> {SelectedLineOfBusiness});
                // Adds up AnniversaryCount over all returned entries: entries of 4 and 6 give 10.
                // An empty result sums to 0, and a null result leaves the field null.
                _policyAnniversaries = anniversaries?.Select(a => a.AnniversaryCount).Sum();
            }),
            Task.Run(
                async () =>
                {
                    // These awaits run in sequence so that all six results are available before
                    // _policyTotals is built below.
                    _issuedPolicyCountByCarrier = await AnalyticsClient.GetAgentIssuedPolicyCount(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness });
                    _submittedPolicyCountByCarrier = await AnalyticsClient.GetAgentSubmittedPolicyCount(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness });
                    
                    var averageSubmittedCaseSize = await AnalyticsClient.GetAgentAverageSubmittedCaseSize(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness }); 
                    _averageSubmittedCaseSize = averageSubmittedCaseSize?.AvgCaseSize;
                    var averageIssuedCaseSize = await AnalyticsClient.GetAgentAverageIssuedCaseSize(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness });
                    _averageIssuedCaseSize = averageIssuedCaseSize?.AvgCaseSize;
                    
                    _submittedPremium = await AnalyticsClient.GetAgentSubmittedPremium(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness });
                    _issuedPremium = await AnalyticsClient.GetAgentIssuedPremium(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness });
                    
                    // Sums each per-carrier list into one total: issued counts of 3 and 5 give an
                    // Issued "Policies" value of 8. A null list gives null, and an empty list
                    // gives 0. The averages are copied unchanged.
                    _policyTotals = new List<PolicyTotals>
                    {
                        new()
                        {
                            Type = "Policies", 
                            IssuedAmount = _issuedPolicyCountByCarrier?
                                .Select(a => a.PolicyCount)
                                .Sum(), 
                            SubmittedAmount = _submittedPolicyCountByCarrier?
                                .Select(a => a.PolicyCount)
                                .Sum()
                        },
                        new()
                        {
                            Type = "Premium", 
                            IssuedAmount = _issuedPremium?
                                .Select(a => a.TotalPremium)
                                .Sum(), 
                            SubmittedAmount = _submittedPremium?
                                .Select(a => a.TotalPremium)
                                .Sum()
                        },
                        new()
                        {
                            Type = "Average Case Size", 
                            IssuedAmount = _averageIssuedCaseSize, 
                            SubmittedAmount = _averageSubmittedCaseSize
                        }
                    };
                })
        };
    }

    /// <summary>
    /// Stores the selection before reloading, because every fetch reads SelectedLineOfBusiness
    /// while it runs.
    /// </summary>
    private async Task LineOfBusinessChanged(string lineOfBusiness)
    {
        SelectedLineOfBusiness = lineOfBusiness;
        await UpdateKpis();
    }

    /// <summary>
    /// Re-renders each time any fetch finishes, so quick KPIs show up without waiting for the slow
    /// fifth task. The last StateHasChanged renders once more after all tasks are done.
    /// </summary>
    private async Task UpdateKpis()
    {
        var tasks = GetDashboardKpis();

        while (tasks.Count > 0)
        {
            // WhenAny returns the finished task without rethrowing its exception, so a failed
            // fetch is simply removed and its fields keep their previous values.
            var doneTask = await Task.WhenAny(tasks);
            // Removing the finished task lets the next WhenAny wait only on the tasks still
            // running; the loop runs once for each of the five tasks.
            tasks.Remove(doneTask);
            StateHasChanged();
        }
        
        StateHasChanged();
    }

    /// <summary>
    /// One row of the totals grid; the Type text decides how the grid formats the two amounts, with
    /// "Policies" shown as a count and every other value as money.
    /// </summary>
    public class PolicyTotals
    {
        public string Type { get; set; }

        /// <summary>
        /// Holds a count for the "Policies" row and a dollar amount for the other rows; it is null
        /// when the source data was null.
        /// </summary>
        public decimal? SubmittedAmount { get; set; }

        public decimal? IssuedAmount { get; set; }
    }
}
