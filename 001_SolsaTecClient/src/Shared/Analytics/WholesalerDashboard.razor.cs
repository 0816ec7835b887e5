/*
 * Builds an analytics dashboard as a Blazor component whose markup is written by hand in
 * BuildRenderTree rather than in a template. On start it checks the user's report permissions,
 * then runs nine analytics requests at once for the chosen date range and line of business, and
 * re-renders as each request finishes. The results are held in private fields that the render
 * fragments read, so cards and charts fill in one by one. Changing the line of business reloads at
 * once, while a new date range only takes effect when Apply is pressed. Chart references captured
 * during rendering are refreshed whenever the window is resized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.Layout;
using SolsaTec.Shared.Models.Interfaces;
using SolsaTec.Shared.Services;
using SolsaTec.Shared.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using MudBlazor;
using System.Text.Json;
using SolsaTec.Shared.Components.Inputs;
using SolsaTec.Shared.Enums;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using SolsaTec.Shared.Encrypt;
using SolsaTec.Client.Components.Dashboard;
using SolsaTec.Client.Shared.Cards;
using BIPolicy.DTO.Models;
using BICommission.DTO;

namespace SolsaTec.Client.Shared.Analytics
{
    /// <summary>
    /// The attribute only requires an authenticated user; the finer check against the BI report
    /// permissions happens in OnInitializedAsync and is stored in _authorized.
    /// </summary>
    [Authorize]
    public class WholesalerDashboard : ComponentBase, IDisposable
    {
        #region UI Properties

        /// <summary>
        /// All injected services are assigned by the framework before OnInitializedAsync runs; only
        /// AuthHelper and AnalyticsClient are used in the code below.
        /// </summary>
        [Inject] private IPowerBiCatalogService PowerBiCatalogService { get; set; }
        [Inject] private IHttpFeatureFlagService FeatureFlagsService { get; set; }
        [Inject] private IAuthorizationHelper AuthHelper { get; set; }
        [Inject] private IWebAssemblyHostEnvironment HostEnvironment { get; set; }
        [Inject] private IClientConfigurationService Configuration { get; set; }
        [Inject] private IAnalyticsService AnalyticsClient { get; set; }

        /// <summary>
        /// The three chart references are set by AddComponentReferenceCapture during rendering and
        /// are read only by ResizeCharts.
        /// </summary>
        private TelerikChart IssuedTotalByCarrierChart { get; set; }
        private TelerikChart Top5ProducersChart { get; set; }
        private TelerikChart SubmittedTotalByCarrierChart { get; set; }

        /// <summary>
        /// True while an Apply-triggered reload runs; it disables the Apply button and swaps its
        /// label for a spinner.
        /// </summary>
        private bool _processing;
        private SolsaTec.Client.Shared.Input.DateRangeInput.DateRange DateRange { get; set; }
        private static readonly IEnumerable<string> LineOfBusiness = new List<string>() { "Annuity", "Life" };
        /// <summary>
        /// Date range sent to every analytics request; both Start and End must have values, because
        /// GetDashboardKpis reads .Value on each.
        /// </summary>
        private MudBlazor.DateRange _dateRange;

        /// <summary>
        /// Each KPI field below is written by one background task in GetDashboardKpis; the nullable
        /// ones stay null when the service returns null, and their cards then render empty.
        /// </summary>
        private int? _uniqueProducingAgents;
        private List<TopProducers> _top5Producers;
        private List<TopProducts> _top5Products;
        private AverageDaysToIssue _averageDaysToIssue;
        private decimal? _averageCaseSize;

        private List<IssuedPremium> _issuedPremium;
        /// <summary>
        /// Recomputed on every access, so every render re-sums the list; for premiums of 100, null
        /// and 250 it skips the null and returns 350. It reads the list directly, so the
        /// issued-premium request must have returned a list before the premium cards render.
        /// </summary>
        private decimal _issuedPremiumTotal => _issuedPremium.Where(a => a.TotalPremium.HasValue).Select(a => a.TotalPremium.Value).ToList().Sum();

        private List<SubmittedPremium> _submittedPremium;
        /// <summary>
        /// Same rule as the issued total: null premiums are skipped and the list must be loaded
        /// before rendering.
        /// </summary>
        private decimal _submittedPremiumTotal => _submittedPremium.Where(a => a.TotalPremium.HasValue).Select(a => a.TotalPremium.Value).ToList().Sum();

        private decimal? _pendingPremium;

        private bool _authorized;
        /// <summary>
        /// Read only inside the BIAuthorizeView branch, so its fields are dereferenced only for
        /// users with the commissions revenue permission.
        /// </summary>
        private AnalyticsDTO _commissionsRevenue;

        /// <summary>
        /// Set only around the permission check, so a render during that await shows the loading
        /// text instead of the unauthorized message.
        /// </summary>
        private bool _loading;

        private List<string> _linesOfBusiness;
        /// <summary>
        /// Sent to every request as a one-element list, so the dashboard always filters on exactly
        /// one line of business.
        /// </summary>
        private string SelectedLineOfBusiness { get; set; }

        /// <summary>
        /// Format the value for a higher level like K, M or B
        /// https://stackoverflow.com/questions/18508308/format-double-value-to-k-m-b-t
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string FormatAmount(decimal value)
        {
            // Values below one hundred thousand, including zero and negatives, keep two decimals
            // with group separators. Larger values are divided down before formatting; for
            // example, 250000 falls in the second branch and becomes 250 formatted with a k
            // suffix.
            if (value < 100000)
                return string.Format("{0:##,###.00}", value);
            if ((value >= 100000) && (value < 1000000))
                return string.Format("{0:#,#.0,k}", value / 1000);
            if ((value >= 1000000) && (value < 1000000000))
                return string.Format("{0:#,#.0,m}", value / 1000000);

            // Anything from one billion upward, with no upper bound, is divided by a billion and
            // gets the b suffix.
            return string.Format("{0:#,#.0,b}", value / 1000000000);
        }
        #endregion

        #region Rendering

        /// <summary>
        /// The sequence numbers are fixed constants, because Blazor diffs renders by them. Gaps
        /// between blocks (20, 30, 40 and so on) leave room for the helpers, which use sequence
        /// plus offsets of up to seven.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The loading check must come before the permission check, because _authorized is
            // still false while the permission call is pending.
            if (_loading)
            {
                builder.AddMarkupContent(0, "<span>Loading...</span>");
                return;
            }

            if (!_authorized)
            {
                builder.AddMarkupContent(1, "<p>I'm sorry, I can't display anything until you log in</p>");
                return;
            }

            // The alert is rendered above the dashboard body for every authorized user.
            builder.OpenComponent<DashboardAlert>(2);
            builder.AddAttribute(3, "SiteType", WholesalerSiteTypes.Analytics);
            builder.CloseComponent();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "container-fluid h-100 d-flex flex-column");

            // filters
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row h-60 d-flex");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col d-flex flex-row");
            builder.OpenComponent<MudGrid>(10);
            // The filter row is a MudGrid whose items are produced by RenderFilters.
            builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderFilters);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row h-100");

            // production statistics
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-xl-6");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row pb-3");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col");
            // Each AddGroup call consumes sequence, sequence+1 and sequence+2, so the next block
            // here starts at 30.
            AddGroup(builder, 20, "UPAs, Days to Issue, and Case Size", RenderProductionKpis);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "row pt-3 pb-3");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "col-md-6 pt-3");
            AddGroup(builder, 34, "Top 5 Producers (by Submitted App Count)", RenderTopProducers);
            builder.CloseElement();
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "col-md-6 pt-3");
            AddGroup(builder, 42, "Top 5 Products (by Submitted App Count)", RenderTopProducts);
            builder.CloseElement();
            builder.CloseElement();

            // The commissions revenue block is wrapped in BIAuthorizeView, so it appears only when
            // the user holds the BiCommissionsRevenue permission; the other groups depend only on
            // _authorized.
            builder.OpenComponent<BIAuthorizeView>(50);
            builder.AddAttribute(51, "RequiredPermission", (PermissionType?)PermissionType.BiCommissionsRevenue);
            // The authentication state passed to the fragment is ignored; the lambda just returns
            // the method group, which converts to a RenderFragment.
            builder.AddAttribute(52, "Authorized", (RenderFragment<AuthenticationState>)(authorizedContext => RenderCommissionsRevenue));
            builder.CloseComponent();

            builder.CloseElement();

            // carrier summaries
            builder.OpenElement(60, "div");
            // The layout columns are 6 for statistics, 4 for carrier charts and 2 for premium,
            // which adds up to the full 12-column row at xl widths.
            builder.AddAttribute(61, "class", "col-xl-4");
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "row pt-3 pt-xl-0");
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "col");
            AddGroup(builder, 66, "Carrier Summaries", RenderCarrierSummaries);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // premium
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "col-xl-2 h-100");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "row pt-3");
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "col");
            AddGroup(builder, 76, "Premium", RenderPremium);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The xs widths 5, 2, 3, 1 and 1 add up to 12; the first and last items have no content
        /// and act as spacers that push the filters right.
        /// </summary>
        private void RenderFilters(RenderTreeBuilder grid)
        {
            grid.OpenComponent<MudItem>(0);
            grid.AddAttribute(1, "xs", 5);
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(2);
            grid.AddAttribute(3, "xs", 2);
            grid.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<BusinessBuilderSelector<string>>(0);
                // DefaultValue only seeds the selector; later selections come back through
                // ValueChanged.
                item.AddAttribute(1, "DefaultValue", SelectedLineOfBusiness);
                // LineOfBusinessChanged returns a Task, so the EventCallback awaits the reload and
                // then re-renders the component.
                item.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<string>(this, LineOfBusinessChanged));
                item.AddAttribute(3, "SelectionOptions", _linesOfBusiness);
                item.AddAttribute(4, "Label", "Line Of Business");
                item.AddAttribute(5, "AnchorPoint", MudBlazor.Origin.BottomCenter);
                item.AddAttribute(6, "Variant", MudBlazor.Variant.Outlined);
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(5);
            grid.AddAttribute(6, "xs", 3);
            grid.AddAttribute(7, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<BusinessBuilderDateRangePicker>(0);
                item.AddAttribute(1, "DateRange", _dateRange);
                // The callback only stores the new range; no data is fetched until Apply is
                // clicked.
                item.AddAttribute(2, "DateRangeChanged", EventCallback.Factory.Create<MudBlazor.DateRange>(this, value => _dateRange = value));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(8);
            grid.AddAttribute(9, "xs", 1);
            grid.AddAttribute(10, "Class", "align-self-center");
            grid.AddAttribute(11, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(0);
                item.AddAttribute(1, "Disabled", _processing);
                // HandleValidSubmit is async void, so the callback sees it return at its first
                // await. It re-renders then, which shows the spinner, but it does not wait for the
                // reload to finish.
                item.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleValidSubmit));
                item.AddAttribute(3, "Variant", MudBlazor.Variant.Filled);
                item.AddAttribute(4, "Color", MudBlazor.Color.Primary);
                item.AddAttribute(5, "class", "ml-2");
                item.AddAttribute(6, "ChildContent", (RenderFragment)(button =>
                {
                    // While processing, the button shows a small indeterminate spinner and the
                    // word Processing; otherwise it shows Apply. The return keeps both states from
                    // rendering.
                    if (_processing)
                    {
                        button.OpenComponent<MudProgressCircular>(0);
                        button.AddAttribute(1, "Class", "ms-n1");
                        button.AddAttribute(2, "Size", MudBlazor.Size.Small);
                        button.AddAttribute(3, "Indeterminate", true);
                        button.CloseComponent();
                        button.OpenComponent<MudText>(4);
                        button.AddAttribute(5, "Class", "ms-2");
                        button.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Processing")));
                        button.CloseComponent();
                        return;
                    }

                    button.OpenComponent<MudText>(7);
                    button.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Apply")));
                    button.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(12);
            grid.AddAttribute(13, "xs", 1);
            grid.CloseComponent();
        }

        private void RenderProductionKpis(RenderTreeBuilder group)
        {
            group.OpenElement(0, "div");
            group.AddAttribute(1, "class", "card-deck h-100");
            // AddKpiCard uses sequence up to sequence+4, which is why the three cards start at 2,
            // 10 and 20 and never overlap.
            AddKpiCard(group, 2, KPICard.CardType.Secondary, "Unique Producing Agents (UPAs)",
                card => card.AddContent(0, _uniqueProducingAgents));
            AddKpiCard(group, 10, KPICard.CardType.Secondary, "Average Days To Issue", card =>
            {
                if (_averageDaysToIssue != null)
                    card.AddContent(0, Math.Round(_averageDaysToIssue.AvgDaysToIssue, MidpointRounding.AwayFromZero));
            });
            AddKpiCard(group, 20, KPICard.CardType.Secondary, "Average Case Size", card =>
            {
                if (_averageCaseSize.HasValue)
                    card.AddContent(0, "$" + FormatAmount(_averageCaseSize.Value));
            });
            group.CloseElement();
        }

        private void RenderTopProducers(RenderTreeBuilder group)
        {
            group.OpenElement(0, "div");
            group.AddAttribute(1, "data-testid", "dashboard-top-producers-group");
            group.OpenComponent<TelerikChart>(2);
            group.AddAttribute(3, "Width", "100%");
            group.AddAttribute(4, "Height", "100%");
            group.AddAttribute(5, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<ChartCategoryAxes>(0);
                chart.AddAttribute(1, "ChildContent", (RenderFragment)(categoryAxes =>
                {
                    categoryAxes.OpenComponent<ChartCategoryAxis>(0);
                    categoryAxes.AddAttribute(1, "ChildContent", (RenderFragment)(categoryAxis =>
                    {
                        categoryAxis.OpenComponent<ChartCategoryAxisMajorGridLines>(0);
                        categoryAxis.AddAttribute(1, "Visible", (bool?)false);
                        categoryAxis.CloseComponent();
                    }));
                    categoryAxes.CloseComponent();
                }));
                chart.CloseComponent();

                chart.OpenComponent<ChartValueAxes>(2);
                chart.AddAttribute(3, "ChildContent", (RenderFragment)(valueAxes =>
                {
                    valueAxes.OpenComponent<ChartValueAxis>(0);
                    valueAxes.AddAttribute(1, "Visible", (bool?)false);
                    valueAxes.AddAttribute(2, "ChildContent", (RenderFragment)(valueAxis =>
                    {
                        valueAxis.OpenComponent<ChartValueAxisMajorGridLines>(0);
                        valueAxis.AddAttribute(1, "Visible", (bool?)false);
                        valueAxis.CloseComponent();
                    }));
                    valueAxes.CloseComponent();
                }));
                chart.CloseComponent();

                chart.OpenComponent<ChartSeriesItems>(4);
                chart.AddAttribute(5, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<Telerik.Blazor.Components.ChartSeries>(0);
                    items.AddAttribute(1, "Type", (ChartSeriesType?)ChartSeriesType.Bar);
                    // The list is cast to IEnumerable<object> because the chart's Data parameter
                    // takes objects; the Field and CategoryField strings must match property names
                    // on the producer items.
                    items.AddAttribute(2, "Data", (IEnumerable<object>)_top5Producers);
                    items.AddAttribute(3, "Field", "PolicyCount");
                    items.AddAttribute(4, "CategoryField", "ProducerName");
                    items.AddAttribute(5, "Gap", (double?)0.25);
                    items.AddAttribute(6, "ChildContent", (RenderFragment)(series =>
                    {
                        series.OpenComponent<ChartSeriesLabels>(0);
                        series.AddAttribute(1, "Visible", (bool?)true);
                        series.AddAttribute(2, "Background", "transparent");
                        series.AddAttribute(3, "Color", "white");
                        // Both axes and their grid lines are hidden, so the only numbers visible
                        // are these labels drawn inside the end of each bar.
                        series.AddAttribute(4, "Position", (ChartSeriesLabelsPosition?)ChartSeriesLabelsPosition.InsideEnd);
                        series.CloseComponent();
                    }));
                    items.CloseComponent();
                }));
                chart.CloseComponent();
            }));
            // Captures the chart instance after render so ResizeCharts can call Refresh on it.
            group.AddComponentReferenceCapture(6, value => Top5ProducersChart = (TelerikChart)value);
            group.CloseComponent();
            group.CloseElement();
        }

        private void RenderTopProducts(RenderTreeBuilder group)
        {
            group.OpenElement(0, "div");
            group.AddAttribute(1, "class", "d-flex flex-column h-100");
            group.AddAttribute(2, "style", "font-size: 0.95rem;");
            group.AddAttribute(3, "data-testid", "dashboard-top-products-group");
            // Blazor expects loop bodies to reuse the same sequence numbers on every iteration, so
            // each product row emits sequence 4 to 13 again. An empty list renders just the outer
            // container.
            foreach (var product in _top5Products)
            {
                group.OpenElement(4, "div");
                group.AddAttribute(5, "class", "row no-gutters border-primary flex-grow-1");
                group.AddAttribute(6, "style", "border-left: 5px solid; align-items: center;");
                group.OpenElement(7, "div");
                group.AddAttribute(8, "class", "col pl-1");
                group.OpenElement(9, "b");
                group.AddContent(10, product.ProductName);
                group.CloseElement();
                group.CloseElement();
                group.OpenElement(11, "div");
                group.AddAttribute(12, "class", "col text-right");
                // The count goes in a right-aligned column next to the bold product name.
                group.AddContent(13, product.ProductCount);
                group.CloseElement();
                group.CloseElement();
            }
            group.CloseElement();
        }

        /// <summary>
        /// Runs only inside BIAuthorizeView's Authorized content, so the user must have the
        /// commissions permission.
        /// </summary>
        private void RenderCommissionsRevenue(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row pt-3");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col");
            AddGroup(builder, 4, "Commissions Revenue", RenderCommissionsRevenueCards);
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderCommissionsRevenueCards(RenderTreeBuilder group)
        {
            group.OpenElement(0, "div");
            group.AddAttribute(1, "class", "row pb-1");

            group.OpenElement(2, "div");
            group.AddAttribute(3, "class", "col");

            group.OpenElement(4, "div");
            group.AddAttribute(5, "class", "row");
            group.OpenElement(6, "div");
            group.AddAttribute(7, "class", "col");
            AddKpiCard(group, 8, KPICard.CardType.Default, "Total Revenue",
                card => card.AddContent(0, $"{_commissionsRevenue.TotalRevenue:C}"));
            group.CloseElement();
            group.CloseElement();

            group.OpenElement(20, "div");
            group.AddAttribute(21, "class", "row pt-2");
            group.OpenElement(22, "div");
            group.AddAttribute(23, "class", "col-md-6 mb-1 mb-md-0");
            AddKpiCard(group, 24, KPICard.CardType.Default, "From Carrier",
                card => card.AddContent(0, $"{_commissionsRevenue.RevenueFromCarrier:C}"), "1.25rem");
            group.CloseElement();
            group.OpenElement(30, "div");
            group.AddAttribute(31, "class", "col-md-6 pl-md-1");
            AddKpiCard(group, 32, KPICard.CardType.Default, "From BI",
                card => card.AddContent(0, $"{_commissionsRevenue.RevenueFromBI + _commissionsRevenue.RevenueFromBonus:C}"), "1.25rem");
            group.CloseElement();
            group.CloseElement();

            group.CloseElement();

            group.OpenElement(40, "div");
            group.AddAttribute(41, "class", "col");
            AddKpiCard(group, 42, KPICard.CardType.Secondary, "Anticipated Revenue",
                card => card.AddContent(0, $"{_commissionsRevenue.AnticipatedRevenue:C}"));
            group.CloseElement();

            group.CloseElement();

            group.AddMarkupContent(50, "<div class=\"row pt-1\"><div class=\"col\"><small>*Commissions Revenue data is based on the carriers represented in the Commissions Statements on Business Builder</small></div></div>");
        }

        private void RenderCarrierSummaries(RenderTreeBuilder group)
        {
            // Each carrier chart uses sequence up to sequence+7, so the second chart starts at 20.
            // The setter lambda stores the captured chart for ResizeCharts.
            AddCarrierChart(group, 0, "dashboard-carrier-totals", "Submitted Total by Carrier", _submittedPremium,
                chart => SubmittedTotalByCarrierChart = chart);
            AddCarrierChart(group, 20, "dashboard-carrier-issued", "Issued Total by Carrier", _issuedPremium,
                chart => IssuedTotalByCarrierChart = chart);
        }

        private void RenderPremium(RenderTreeBuilder group)
        {
            group.OpenElement(0, "div");
            group.AddAttribute(1, "class", "row pb-1");
            group.OpenElement(2, "div");
            group.AddAttribute(3, "class", "col");
            AddKpiCard(group, 4, KPICard.CardType.Secondary, "Pending Premium", card =>
            {
                // Pending premium is left blank when the service returned no value, while the
                // submitted and issued cards always show a sum, which is 0 for an empty list.
                if (_pendingPremium.HasValue)
                    card.AddContent(0, "$" + FormatAmount(_pendingPremium.Value));
            });
            group.CloseElement();
            group.CloseElement();

            group.OpenElement(10, "div");
            group.AddAttribute(11, "class", "row pt-1 pb-1");
            group.OpenElement(12, "div");
            group.AddAttribute(13, "class", "col");
            AddKpiCard(group, 14, KPICard.CardType.Secondary, "Submitted Premium",
                card => card.AddContent(0, "$" + FormatAmount(_submittedPremiumTotal)));
            group.CloseElement();
            group.CloseElement();

            group.OpenElement(20, "div");
            group.AddAttribute(21, "class", "row pt-1");
            group.OpenElement(22, "div");
            group.AddAttribute(23, "class", "col");
            AddKpiCard(group, 24, KPICard.CardType.Secondary, "Issued Premium",
                card => card.AddContent(0, "$" + FormatAmount(_issuedPremiumTotal)));
            group.CloseElement();
            group.CloseElement();
        }

        /// <summary>
        /// Wraps any fragment in a titled Group component, using three consecutive sequence numbers
        /// starting at the one passed in.
        /// </summary>
        private static void AddGroup(RenderTreeBuilder builder, int sequence, string title, RenderFragment content)
        {
            builder.OpenComponent<Layout.Group>(sequence);
            builder.AddAttribute(sequence + 1, "Title", title);
            builder.AddAttribute(sequence + 2, "ChildContent", content);
            builder.CloseComponent();
        }

        private static void AddKpiCard(RenderTreeBuilder builder, int sequence, KPICard.CardType background, string title, RenderFragment content, string fontSize = null)
        {
            builder.OpenComponent<KPICard>(sequence);
            builder.AddAttribute(sequence + 1, "CardBackground", background);
            builder.AddAttribute(sequence + 2, "Title", title);
            // When no font size is given the attribute is skipped, so KPICard keeps its own
            // default. The content still uses sequence+4, so sequence numbers stay stable whether
            // or not the font size is passed.
            if (fontSize != null)
                builder.AddAttribute(sequence + 3, "CardTextFontSize", fontSize);
            builder.AddAttribute(sequence + 4, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds a pie chart of TotalPremium per CarrierName inside a tagged row, using sequence
        /// through sequence+7.
        /// </summary>
        private static void AddCarrierChart(RenderTreeBuilder builder, int sequence, string testId, string title, IEnumerable<object> data, Action<TelerikChart> captureChart)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "row");
            builder.AddAttribute(sequence + 2, "data-testid", testId);
            builder.OpenElement(sequence + 3, "div");
            builder.AddAttribute(sequence + 4, "class", "col");
            builder.OpenComponent<TelerikChart>(sequence + 5);
            builder.AddAttribute(sequence + 6, "ChildContent", (RenderFragment)(chart =>
            {
                chart.OpenComponent<ChartTitle>(0);
                chart.AddAttribute(1, "Text", title);
                chart.CloseComponent();

                chart.OpenComponent<ChartSeriesItems>(2);
                chart.AddAttribute(3, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<Telerik.Blazor.Components.ChartSeries>(0);
                    items.AddAttribute(1, "Type", (ChartSeriesType?)ChartSeriesType.Pie);
                    items.AddAttribute(2, "Data", data);
                    items.AddAttribute(3, "Field", "TotalPremium");
                    items.AddAttribute(4, "CategoryField", "CarrierName");
                    items.AddAttribute(5, "ChildContent", (RenderFragment)(series =>
                    {
                        series.OpenComponent<ChartSeriesLabels>(0);
                        series.AddAttribute(1, "Visible", (bool?)true);
                        series.AddAttribute(2, "Background", "transparent");
                        series.AddAttribute(3, "Color", "white");
                        // Slice labels show each slice's share as a whole percent; a fraction of
                        // 0.347 of the total is shown as 35%.
                        series.AddAttribute(4, "Template", "#= round(percentage*100, 0)#%");
                        series.CloseComponent();
                    }));
                    items.CloseComponent();
                }));
                chart.CloseComponent();
            }));
            // The captured component arrives as an object, so it is cast before the caller's
            // setter stores it.
            builder.AddComponentReferenceCapture(sequence + 7, value => captureChart((TelerikChart)value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        #endregion

        #region Event Handlers

        protected override async Task OnInitializedAsync()
        {
            // The permission check must succeed before anything else is shown. Either of the two
            // BI report permissions is enough.
            _loading = true;
            _authorized = await AuthHelper.CurrentUserHasAnyPermissionsAsync(new[]
                {
                    PermissionType.BiLifeReports,
                    PermissionType.BiFiaReports
                });
            _loading = false;
            // Loading starts right after the permission check and is awaited to completion before
            // the resize handler is attached.
            await UpdateKpis();
            await base.OnInitializedAsync();

            // The handler is added to a static event reached through the type name, so Dispose
            // must remove it to stop calls after the component is gone.
            WindowResizeDispatcher.WindowResize += ResizeCharts;
        }

        private async void HandleValidSubmit()
        {
            _processing = true;

            // Reloads with the current date range and line of business; UpdateKpis already renders
            // after each request finishes.
            await UpdateKpis();

            _processing = false;
            // Needed because the event callback rendered only when this async void method first
            // yielded. Without it, the button would stay in its Processing state after the reload.
            StateHasChanged();
        }

        private void HandleInvalidSubmit()
        {

        }

        public void Dispose()
        {
            WindowResizeDispatcher.WindowResize -= ResizeCharts;
        }

        /// <summary>
        /// Redraws each captured chart so it fits its container at the new window size. Nothing is
        /// awaited, so it returns a completed task.
        /// </summary>
        protected Task ResizeCharts()
        {
            IssuedTotalByCarrierChart.Refresh();
            Top5ProducersChart.Refresh();
            SubmittedTotalByCarrierChart.Refresh();

            return Task.CompletedTask;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Task.Run starts each request as the list is built, so a call to this method begins all
        /// nine requests at once. Each one reads the current date range and line of business and
        /// writes only its own field.
        /// </summary>
        private List<Task> GetDashboardKpis()
        {
            return new List<Task>()
            {
                // premium statistics
                Task.Run(async () =>
                {
                    // The null-conditional keeps the field null when the service returns no count
                    // object, instead of throwing.
                    _uniqueProducingAgents = (await AnalyticsClient.GetUniqueProducingAgentCount(_dateRange.Start.Value, _dateRange.End.Value, new List<string>{ SelectedLineOfBusiness }))?.UPACount;
                }),
                Task.Run(async () =>
                {
                    _top5Producers = await AnalyticsClient.GetTopProducers(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness });
                }),
                Task.Run(async () =>
                {
                    _top5Products = await AnalyticsClient.GetTopProducts(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness });
                }),
                Task.Run(async () =>
                {
                    _averageDaysToIssue = await AnalyticsClient.GetAverageDaysToIssue(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness });
                }),
                Task.Run(async () =>
                {
                    // Average case size and pending premium below use the same null-conditional
                    // pattern, so a missing response leaves the field null and the card blank.
                    _averageCaseSize = (await AnalyticsClient.GetAverageCaseSize(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness }))?.AvgCaseSize;
                }),
                Task.Run(async () =>
                {
                    _pendingPremium = (await AnalyticsClient.GetPendingPremium(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness }))?.Premium;
                }),
                Task.Run(async () =>
                {
                    // The premium lists feed both the carrier pie charts and the summed totals on
                    // the premium cards.
                    _issuedPremium = await AnalyticsClient.GetIssuedPremium(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness });
                }),
                Task.Run(async () =>
                {
                    _submittedPremium = await AnalyticsClient.GetSubmittedPremium(_dateRange.Start.Value, _dateRange.End.Value, new List<string> { SelectedLineOfBusiness });
                }),
                Task.Run(async () =>
                {
                    var commissionsRevenue = (await AnalyticsClient.GetRevenueTotals(_dateRange.Start.Value, _dateRange.End.Value, new List<string>{ SelectedLineOfBusiness }));
                    // The result is assigned whole, so the revenue cards read all their values
                    // from one response.
                    _commissionsRevenue = commissionsRevenue;
                })
            };
        }

        /// <summary>
        /// Stores the new selection first, because GetDashboardKpis reads SelectedLineOfBusiness
        /// when it builds the requests.
        /// </summary>
        private async Task LineOfBusinessChanged(string lineOfBusiness)
        {
            SelectedLineOfBusiness = lineOfBusiness;
            await UpdateKpis();
        }

        private async Task UpdateKpis()
        {
            // The requests are already running at this point; the loop below only waits for them.
            var tasks = GetDashboardKpis();

            while (tasks.Count > 0)
            {
                // WhenAny returns whichever task finished first without rethrowing its exception,
                // so a failed request leaves its field unchanged and the loop carries on.
                var task = await Task.WhenAny(tasks);
                tasks.Remove(task);
                // Rendering after each completion lets the cards and charts appear one at a time;
                // nine requests cause nine renders.
                StateHasChanged();
            }
        }
        #endregion
    }
}
