/*
 * Renders an issued-annuity report page by building its render tree by hand instead of from
 * markup. On initialization it loads the current user and checks report permissions. It then
 * fetches cases from the first of the current month through today, showing a loading message
 * meanwhile. The page shows a date-range form, two KPI cards, a download icon and a sortable,
 * filterable grid with a per-row detail panel. Submitting the form validates it and reloads cases
 * for the picked range. Export writes only the rows the grid currently shows after filtering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SolsaTec.Client.Shared.Validation;
using System.Linq;
using System.Threading.Tasks;
using BIPermissions.Models;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared;
using SolsaTec.Client.Shared.Cards;
using SolsaTec.Client.Shared.Exports;
using SolsaTec.Client.Shared.Grids;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using SolsaTec.Shared.Components.Inputs;
using SolsaTec.Shared.OpenApiClients.Policies;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Pages.Reports
{
    /// <summary>
    /// The attribute requires an authenticated user for the route; the finer permission checks
    /// happen in OnInitializedAsync and RefreshData.
    /// </summary>
    [Authorize]
    [Route("/reports/annuity/issued-annuity-business")]
    public class IssuedAnnuityBusiness : ComponentBase
    {

        [Inject]
        private IHttpFeatureFlagService FeatureFlagsService { get; set; }
        [Inject]
        private GridHelper GridHelper { get; set; }
        [Inject]
        private IUserProvider UserProvider { get; set; } = default!;

        [Inject]
        private IssuedAnnuityBusinessExport exporter { get; set; } = default!;

        [Inject]
        private IAuthorizationHelper AuthHelper { get; set; } = default!;
        [Inject]
        private IReportService ReportClient { get; set; } = default!;
        [Inject]
        private IFileHelper FileHelper { get; set; }

        /// <summary>
        /// Null until RefreshData finds a permitted query, so the grid and KPI cards render empty
        /// before then.
        /// </summary>
        private IReadOnlyList<InforceCase> _cases;

        private TelerikGrid<InforceCase> _grid;

        private bool _showReportsMenu;

        /// <summary>
        /// Null rather than zero while no cases are loaded, so the Issued Policies card shows
        /// nothing instead of 0.
        /// </summary>
        private Nullable<int> PolicyCount => _cases?.Count();

        /// <summary>
        /// Skips cases without a PremiumTarget before summing, so one null target cannot make the
        /// total null.
        /// </summary>
        private Nullable<decimal> _sumInforcePremium => _cases?.Where(a => a.PremiumTarget != null).Select(a => a.PremiumTarget.Value)?.Sum();

        private bool _showAgentName;

        private UserAccount _userAccount;

        private bool _showIssuedAnnuityReport;

        private bool _isLoading;

        private EditForm _editform;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // OnInitializedAsync sets this before its first await, so the first render shows only
            // the loading text until permissions and data arrive.
            if (_isLoading)
            {
                builder.AddMarkupContent(121, "<span>Loading...</span>");
                return;
            }
            // Rendered when the user has none of the four annuity report permissions checked in
            // OnInitializedAsync.
            if (!_showIssuedAnnuityReport)
            {
                builder.AddMarkupContent(120, "<p>I'm sorry, you are not authorized to view this page.</p>");
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid h-100 d-flex flex-column");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row pb-2");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-lg-6 pl-0");
            builder.OpenComponent<EditForm>(6);
            builder.AddAttribute(7, "Model", dateRange);
            // The picker binds to _dateRange, not to the form's Model; DateRangeChanged writes
            // each new pick back into that field.
            builder.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<BusinessBuilderDateRangePicker>(9);
                formBuilder.AddAttribute(10, "OnSubmitButtonClicked", EventCallback.Factory.Create(this, SubmitButtonClicked));
                formBuilder.AddAttribute(11, "DateRange", _dateRange);
                formBuilder.AddAttribute(12, "DateRangeChanged", EventCallback.Factory.Create<MudBlazor.DateRange>(this, value => _dateRange = value));
                formBuilder.CloseComponent();
            }));
            // The captured form is what SubmitButtonClicked validates, so the reference must exist
            // before the submit button can work.
            builder.AddComponentReferenceCapture(13, form => _editform = (EditForm)form);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col-4 col-lg-2 pl-0 mt-sm-4 mt-md-0 mt-lg-0");
            builder.OpenComponent<KPICard>(17);
            builder.AddAttribute(18, "CardBackground", KPICard.CardType.Default);
            builder.AddAttribute(19, "Title", "Issued Policies");
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(cardBuilder =>
                cardBuilder.AddContent(21, PolicyCount)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col-4 col-lg-3 pl-0 mt-sm-4 mt-md-0 mt-lg-0");
            builder.OpenComponent<KPICard>(25);
            builder.AddAttribute(26, "CardBackground", KPICard.CardType.Secondary);
            builder.AddAttribute(27, "Title", "Total Issued Premium");
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(cardBuilder =>
                cardBuilder.AddContent(29, _cases?.Where(a => a.Premium.HasValue).Select(a => a.Premium.Value).Sum().ToString("C2"))));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-lg-1 pl-0 mt-auto mb-auto pt-4 pt-lg-0 ml-auto pr-0 text-lg-right");
            builder.OpenComponent<BBIcon>(33);
            builder.AddAttribute(34, "Style", "width: 2.5rem; height: 2.5rem; cursor: pointer;");
            builder.AddAttribute(35, "Icon", "download-icon");
            builder.AddAttribute(36, "OnClickCallback", EventCallback.Factory.Create<MouseEventArgs>(this, HandleExport));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "row pt-2 flex-grow-1");
            builder.OpenComponent<GenericCard>(40);
            builder.AddAttribute(41, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenElement(42, "div");
                cardBuilder.AddAttribute(43, "class", "col p-0");
                cardBuilder.OpenComponent<TelerikGrid<InforceCase>>(44);
                // The grid reads _cases directly, so reassigning the list in RefreshData and
                // re-rendering replaces its rows.
                cardBuilder.AddAttribute(45, "Data", _cases);
                cardBuilder.AddAttribute(46, "Class", "smallerFont");
                cardBuilder.AddAttribute(47, "Height", "725px");
                cardBuilder.AddAttribute(48, "PageSize", 20);
                cardBuilder.AddAttribute(49, "Pageable", true);
                cardBuilder.AddAttribute(50, "Sortable", true);
                cardBuilder.AddAttribute(51, "FilterMode", GridFilterMode.FilterMenu);
                cardBuilder.AddAttribute(52, "Resizable", true);
                cardBuilder.AddAttribute(53, "Reorderable", true);
                cardBuilder.AddAttribute(54, "GridToolBar", (RenderFragment)(toolbarBuilder =>
                {
                    toolbarBuilder.OpenComponent<GridSearchBox>(55);
                    toolbarBuilder.AddAttribute(56, "DebounceDelay", 200);
                    toolbarBuilder.CloseComponent();
                }));
                cardBuilder.AddAttribute(57, "GridColumns", (RenderFragment)BuildGridColumns);
                // Called once per expanded row; the row's case is handed to BuildCaseDetail, whose
                // sequence numbers start at 84.
                cardBuilder.AddAttribute(83, "DetailTemplate", (RenderFragment<InforceCase>)(caseInfo => detailBuilder => BuildCaseDetail(detailBuilder, caseInfo)));
                // The captured grid lets HandleExport ask for the rows left after the user's
                // filters and search.
                cardBuilder.AddComponentReferenceCapture(119, grid => _grid = (TelerikGrid<InforceCase>)grid);
                cardBuilder.CloseComponent();
                cardBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildGridColumns(RenderTreeBuilder columnsBuilder)
        {
            // RefreshData sets the flag only for wholesaler, all-annuity or downline users, so
            // plain agents never see this column.
            if (_showAgentName)
            {
                columnsBuilder.OpenComponent<GridColumn>(58);
                columnsBuilder.AddAttribute(59, "Field", "FormedAgentName");
                columnsBuilder.AddAttribute(60, "Title", "Agent Name");
                columnsBuilder.AddAttribute(61, "Width", "150px");
                columnsBuilder.CloseComponent();
            }

            columnsBuilder.OpenComponent<GridColumn>(62);
            columnsBuilder.AddAttribute(63, "Field", "ClientName");
            columnsBuilder.AddAttribute(64, "Title", "Client Name");
            columnsBuilder.AddAttribute(65, "Width", "150px");
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(67);
            columnsBuilder.AddAttribute(68, "Field", "CarrierName");
            columnsBuilder.AddAttribute(69, "Title", "Carrier");
            columnsBuilder.AddAttribute(70, "Width", "150px");
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(72);
            columnsBuilder.AddAttribute(73, "Field", "PolicyNumber");
            columnsBuilder.AddAttribute(74, "Title", "Policy Number");
            columnsBuilder.AddAttribute(75, "Width", "150px");
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(77);
            columnsBuilder.AddAttribute(78, "Field", "InForceDate");
            columnsBuilder.AddAttribute(79, "Title", "Issued Date");
            columnsBuilder.AddAttribute(80, "Width", "150px");
            // The template receives the row as object, so it casts back to InforceCase. A failed
            // cast or a missing date gives an empty cell; otherwise the culture's short date
            // format is used.
            columnsBuilder.AddAttribute(81, "Template", (RenderFragment<object>)(inforceCaseContext => cellBuilder =>
                cellBuilder.AddContent(82, (inforceCaseContext as InforceCase)?.InForceDate?.ToString("d"))));
            columnsBuilder.CloseComponent();
        }

        /// <summary>
        /// Builds one row of four detail cards; each card uses seven sequence numbers, so starting
        /// points eight apart never overlap.
        /// </summary>
        private static void BuildCaseDetail(RenderTreeBuilder detailBuilder, InforceCase caseInfo)
        {
            detailBuilder.OpenElement(84, "div");
            detailBuilder.AddAttribute(85, "class", "container-fluid smallerFont pt-2 pb-2");
            detailBuilder.OpenElement(86, "div");
            detailBuilder.AddAttribute(87, "class", "row pb-1");
            AddDetailCard(detailBuilder, 88, "Product", caseInfo.Product);
            AddDetailCard(detailBuilder, 96, "Product Type", caseInfo.ProductType);
            AddDetailCard(detailBuilder, 104, "Premium", caseInfo.Premium?.ToString("C2"));
            AddDetailCard(detailBuilder, 112, "Received Date", caseInfo.ReceivedDate?.ToShortDateString());
            detailBuilder.CloseElement();
            detailBuilder.CloseElement();
        }

        /// <summary>
        /// Uses sequence through sequence + 6. For example, the Product card at 88 uses 88 to 94,
        /// and the next card starts at 96. A null value renders an empty span.
        /// </summary>
        private static void AddDetailCard(RenderTreeBuilder detailBuilder, int sequence, string title, object value)
        {
            detailBuilder.OpenElement(sequence, "div");
            detailBuilder.AddAttribute(sequence + 1, "class", "col");
            detailBuilder.OpenComponent<GridDetailCard>(sequence + 2);
            detailBuilder.AddAttribute(sequence + 3, "Title", title);
            detailBuilder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(sequence + 5, "span");
                contentBuilder.AddContent(sequence + 6, value);
                contentBuilder.CloseElement();
            }));
            detailBuilder.CloseComponent();
            detailBuilder.CloseElement();
        }

        protected async override Task OnInitializedAsync()
        {
            _isLoading = true;
            _userAccount = await UserProvider.GetCurrentUser();
            // The user passes if they hold any one of the four permissions; the same set is
            // re-checked branch by branch in RefreshData.
            _showIssuedAnnuityReport = await AuthHelper.CurrentUserHasAnyPermissionsAsync(new[] { PermissionType.ViewReportAnnuity, PermissionType.ViewReportMyDownlineAnnuity, PermissionType.ViewReportWholesalerAnnuity, PermissionType.ViewReportAllAnnuity });
            // The first load uses the picker's initial range, the first day of the current month
            // through today.
            await RefreshData(_dateRange.Start.Value, _dateRange.End.Value);
            _isLoading = false;
        }
        private async Task HandleExport()
        {
            // Takes the grid's filtered records, not all of _cases, so the export matches what the
            // user narrowed the grid to.
            var gridData = await GridHelper.GetGridFilteredRecords(_grid);
            // The second argument is true exactly when the agent column is hidden.
            var exportedData = exporter.CreateExcelFile(gridData, !_showAgentName);
            // The file name carries both range ends as MM_dd_yyyy; a null end leaves its segment
            // empty.
            await FileHelper.SaveFile(exportedData.ToArray(), $"PolicyInforceReport_{_dateRange.Start?.ToString("MM_dd_yyyy")}_{_dateRange.End?.ToString("MM_dd_yyyy")}.xlsx", ExportHelper.ExcelContentType);
        }

        // CompareDateAttribute: the one of Shared/Validation (a second copy of it stood here).

        public class DateRange
        {
            /// <summary>
            /// StartDate is compared against EndDate by property name. Required makes a null date
            /// fail validation.
            /// </summary>
            [CompareDate("EndDate", ErrorMessage = "The Start date must be before the End date.")]
            [Required()]
            public DateTime? StartDate { get; set; }
            [Required()]
            public DateTime? EndDate { get; set; }
        }
        /// <summary>
        /// The EditForm's Model; its EditContext is the one validated in SubmitButtonClicked.
        /// </summary>
        private DateRange dateRange { get; set; } = new DateRange();

        private async Task HandleValidSubmit()
        {
            // Relies on both dates being set; calling Value on a null DateTime? throws.
            await RefreshData(dateRange.StartDate.Value, dateRange.EndDate.Value);

            // Forces a re-render so the grid and KPI cards pick up the reassigned _cases.
            StateHasChanged();
        }

        private async Task HandleDateSubmit()
        {
            // Reloads from the picker's range rather than from the form model.
            await RefreshData(_dateRange.Start.Value, _dateRange.End.Value);

            StateHasChanged();
        }

        /// <summary>
        /// The branches run from the widest scope to the narrowest, so a user with several
        /// permissions gets the broadest list. If no branch matches, _cases keeps its previous
        /// value. The downline and agent queries read _userAccount, so OnInitializedAsync must have
        /// loaded it first.
        /// </summary>
        private async Task RefreshData(DateTime startDate, DateTime endDate)
        {
            if (await AuthHelper.CurrentUserHasAnyPermissionsAsync(new[] { PermissionType.ViewReportWholesalerAnnuity, PermissionType.ViewReportAllAnnuity }))
            {
                _showAgentName = true;
                // Wholesaler and all-annuity users get a list queried only by line of business and
                // dates, with no contact id.
                _cases = await ReportClient.ListInforceCasesForWholesalerAsync(LineOfBusinessType.AnnuityLOB, startDate, endDate);
            }
            else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewReportMyDownlineAnnuity))
            {
                _showAgentName = true;
                // Downline users are scoped by their session contact id and also see the agent
                // column.
                _cases = await ReportClient.ListInforceCasesForSubshopAsync(LineOfBusinessType.AnnuityLOB, _userAccount.GetSessionContactId(), startDate, endDate);
            }
            else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewReportAnnuity))
            {
                // Plain agents are scoped to their own contact id, and _showAgentName is left as
                // it was.
                _cases = await ReportClient.ListInforceCasesForAgentAsync(LineOfBusinessType.AnnuityLOB, _userAccount.GetSessionContactId(), startDate, endDate);
            }
        }

        protected async Task SubmitButtonClicked()
        {
            // Reloads only when the form's validators pass; otherwise the old cases stay on
            // screen.
            if (_editform.EditContext.Validate())
            {
                await HandleDateSubmit();
            }
        }

        /// <summary>
        /// Evaluated once when the component is constructed, so the default range ends on the day
        /// the page was created.
        /// </summary>
        private MudBlazor.DateRange _dateRange = new MudBlazor.DateRange(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), DateTime.Today);
    }
}
