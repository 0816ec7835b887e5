/*
 * Renders a permission-gated report page that lists inforce life policies for a chosen date range,
 * with two KPI cards, an Excel export button and a Telerik grid with a per-row detail panel.
 * OnInitializedAsync loads the current user and checks four permissions to decide whether the page
 * may show; if it may, it calls RefreshData. RefreshData tests permissions in a fixed order, fills
 * _cases from the first matching report query and sets _showAgentName. BuildRenderTree reads those
 * shared fields and captures references to the form and the grid. SubmitButtonClicked and
 * HandleExport later rely on those captured references. Submitting the date form validates,
 * reloads and re-renders; exporting saves the grid's filtered rows as an .xlsx file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BIPermissions.Models;
using BIUsers.Authorization.Core;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared;
using SolsaTec.Client.Shared.Cards;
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
using Telerik.DataSource;

namespace SolsaTec.Client.Pages.Reports
{

    /// <summary>
    /// The Authorize attribute only requires an authenticated user; the report-specific permission
    /// check happens in OnInitializedAsync and gates rendering through _showInforceLifeReport.
    /// </summary>
    [Route("/reports/inforce-life-business")]
    [Authorize]
    public class InforceLifeBusiness : ComponentBase
    {
        [Inject] private IHttpFeatureFlagService FeatureFlagsService { get; set; }
        [Inject] private GridHelper GridHelper { get; set; }
        [Inject] private IUserProvider UserProvider { get; set; }
        [Inject] private Shared.Exports.InforceLifeBusinessExport exporter { get; set; }
        [Inject] private Authorization.IAuthorizationHelper AuthHelper { get; set; }
        [Inject] private IReportService ReportClient { get; set; }
        [Inject] private IFileHelper FileHelper { get; set; }
        
        /// <summary>
        /// Holds the rows from the most recent RefreshData call; it stays null until a query branch
        /// runs, and both KPI values and the grid read it directly.
        /// </summary>
        private IReadOnlyList<InforceCase> _cases;
        /// <summary>
        /// Yields null while _cases is null, so the card renders empty rather than 0 before any
        /// data arrives.
        /// </summary>
        private int? PolicyCount => _cases?.Count();
        /// <summary>
        /// Sums PremiumTarget, not Premium, and skips rows whose target is null; targets of 1000,
        /// null and 250.50 give 1250.50. It is null only when _cases is null; an empty list gives
        /// 0.
        /// </summary>
        private decimal? _sumInforcePremium => _cases?.Where(a => a.PremiumTarget != null).Sum(a => a.PremiumTarget.Value);
        private TelerikGrid<InforceCase> _grid;
        /// <summary>
        /// Set to true by every RefreshData branch except the broker branch; it controls the Agent
        /// Name column and the flag passed to the exporter.
        /// </summary>
        private bool _showAgentName;
        private UserAccount _userAccount;
        /// <summary>
        /// Defaults to false, so the unauthorized message is what renders unless the permission
        /// check in OnInitializedAsync succeeds.
        /// </summary>
        private bool _showInforceLifeReport = false;
        private bool _isLoading = false;
        private EditForm _editForm;
        /// <summary>
        /// Defaults to January 1 of the current year through today; the form edits this same object
        /// and the export filename reads it.
        /// </summary>
        DateRange _dateRange = new DateRange
        {
	        Start = new DateTime(DateTime.Now.Year, 1, 1),
	        End = DateTime.Today
        };     
        
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Checked before authorization, so the loading text shows while OnInitializedAsync is
            // still awaiting, instead of the unauthorized message that the false default would
            // otherwise produce.
            if (_isLoading)
            {
                builder.AddMarkupContent(0, "<span>Loading...</span>");
                return;
            }

            if (!_showInforceLifeReport)
            {
                builder.AddMarkupContent(1, "<p>I'm sorry, you are not authorized to view this page.</p>");
                return;
            }

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container-fluid h-100 d-flex flex-column");

            // summary row: date range, KPI cards and export
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row pb-2");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-lg-6 pl-0");
            // The EditForm validates _dateRange through its EditContext, which SubmitButtonClicked
            // reads via the reference captured below.
            builder.OpenComponent<EditForm>(8);
            builder.AddAttribute(9, "Model", _dateRange);
            builder.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<BusinessBuilderDateRangePicker>(11);
                formBuilder.AddAttribute(12, "OnSubmitButtonClicked", EventCallback.Factory.Create(this, SubmitButtonClicked));
                formBuilder.AddAttribute(13, "DateRange", _dateRange);
                // Replaces _dateRange with whatever object the picker reports; the next render
                // passes that new object back as the form Model.
                formBuilder.AddAttribute(14, "DateRangeChanged", EventCallback.Factory.Create<DateRange>(this, value => _dateRange = value));
                formBuilder.CloseComponent();
            }));
            // Captures the form instance so SubmitButtonClicked can reach its EditContext; the
            // field is unset until the form has rendered once.
            builder.AddComponentReferenceCapture(15, value => _editForm = (EditForm)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "col-6 col-lg-2 pl-0 mt-md-0 mt-lg-0");
            builder.OpenComponent<KPICard>(18);
            builder.AddAttribute(19, "CardBackground", KPICard.CardType.Default);
            builder.AddAttribute(20, "Title", "Inforce Policies");
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(cardBuilder => cardBuilder.AddContent(22, PolicyCount)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col-6 col-lg-3 pl-0 mt-md-0 mt-lg-0");
            builder.OpenComponent<KPICard>(25);
            builder.AddAttribute(26, "CardBackground", KPICard.CardType.Secondary);
            builder.AddAttribute(27, "Title", "Total Inforce Premium");
            // Formats the sum with the current culture's currency format at two decimals, so
            // 1250.5 shows as 1,250.50 with that culture's symbol.
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(cardBuilder => cardBuilder.AddContent(29, _sumInforcePremium?.ToString("C2"))));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col-lg-1 pl-0 mt-auto mb-auto pt-4 pt-lg-0 ml-auto pr-0 text-lg-right");
            builder.OpenComponent<BBIcon>(32);
            builder.AddAttribute(33, "Style", "width: 2.5rem; height: 2.5rem; cursor: pointer;");
            builder.AddAttribute(34, "Icon", "download-icon");
            // Clicking the icon runs HandleExport, which depends on the _grid reference captured
            // further down.
            builder.AddAttribute(35, "OnClickCallback", EventCallback.Factory.Create<MouseEventArgs>(this, HandleExport));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            // grid row
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "row pt-2 flex-grow-1");
            builder.OpenComponent<GenericCard>(38);
            builder.AddAttribute(39, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenElement(40, "div");
                cardBuilder.AddAttribute(41, "class", "col p-0");
                cardBuilder.OpenComponent<TelerikGrid<InforceCase>>(42);
                // Binds the whole in-memory list; paging, sorting, filtering and the search box
                // all run client-side over this collection.
                cardBuilder.AddAttribute(43, "Data", _cases);
                cardBuilder.AddAttribute(44, "Class", "smallerFont");
                cardBuilder.AddAttribute(45, "Height", "725px");
                cardBuilder.AddAttribute(46, "PageSize", 20);
                cardBuilder.AddAttribute(47, "Pageable", true);
                cardBuilder.AddAttribute(48, "Sortable", true);
                cardBuilder.AddAttribute(49, "FilterMode", GridFilterMode.FilterMenu);
                cardBuilder.AddAttribute(50, "Resizable", true);
                cardBuilder.AddAttribute(51, "Reorderable", true);
                cardBuilder.AddAttribute(52, "GridToolBar", (RenderFragment)(toolBarBuilder =>
                {
                    toolBarBuilder.OpenComponent<GridSearchBox>(53);
                    toolBarBuilder.AddAttribute(54, "DebounceDelay", 200);
                    toolBarBuilder.CloseComponent();
                }));
                cardBuilder.AddAttribute(55, "GridColumns", (RenderFragment)(columnsBuilder =>
                {
                    // The agent column is added only for the roles whose RefreshData branch sets
                    // _showAgentName, so broker users see one column fewer.
                    if (_showAgentName)
                    {
                        columnsBuilder.OpenComponent<GridColumn>(56);
                        columnsBuilder.AddAttribute(57, "Field", "FormedAgentName");
                        columnsBuilder.AddAttribute(58, "Title", "Agent Name");
                        columnsBuilder.AddAttribute(59, "Width", "150px");
                        columnsBuilder.CloseComponent();
                    }

                    columnsBuilder.OpenComponent<GridColumn>(60);
                    columnsBuilder.AddAttribute(61, "Field", "ClientName");
                    columnsBuilder.AddAttribute(62, "Title", "Client Name");
                    columnsBuilder.AddAttribute(63, "Width", "150px");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(64);
                    columnsBuilder.AddAttribute(65, "Field", "CarrierName");
                    columnsBuilder.AddAttribute(66, "Title", "Carrier");
                    columnsBuilder.AddAttribute(67, "Width", "150px");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(68);
                    columnsBuilder.AddAttribute(69, "Field", "PolicyNumber");
                    columnsBuilder.AddAttribute(70, "Title", "Policy Number");
                    columnsBuilder.AddAttribute(71, "Width", "150px");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(72);
                    columnsBuilder.AddAttribute(73, "Field", "InForceDate");
                    columnsBuilder.AddAttribute(74, "Title", "Inforce Date");
                    columnsBuilder.AddAttribute(75, "Width", "150px");
                    // The template context arrives as object and is cast back to InforceCase; a
                    // null date or a failed cast renders nothing, otherwise the culture's short
                    // date pattern.
                    columnsBuilder.AddAttribute(76, "Template", (RenderFragment<object>)(inforceCaseContext => templateBuilder =>
                        templateBuilder.AddContent(77, (inforceCaseContext as InforceCase)?.InForceDate?.ToString("d"))));
                    columnsBuilder.CloseComponent();
                }));
                // Each expanded row shows seven label/value cards; null values pass through the ?.
                // chains and render as empty spans.
                cardBuilder.AddAttribute(78, "DetailTemplate", (RenderFragment<InforceCase>)(caseInfo => detailBuilder =>
                {
                    detailBuilder.OpenElement(79, "div");
                    detailBuilder.AddAttribute(80, "class", "container-fluid smallerFont pt-2 pb-2");
                    detailBuilder.OpenElement(81, "div");
                    detailBuilder.AddAttribute(82, "class", "row pb-1");

                    AddDetailCard(detailBuilder, "Product", caseInfo.Product);
                    AddDetailCard(detailBuilder, "Product Type", caseInfo.ProductType);
                    AddDetailCard(detailBuilder, "Premium", caseInfo.Premium?.ToString("C2"));
                    AddDetailCard(detailBuilder, "Premium Mode", caseInfo.PremiumMode);
                    AddDetailCard(detailBuilder, "Premium Target", caseInfo.PremiumTarget?.ToString("C2"));
                    AddDetailCard(detailBuilder, "Face Amount", caseInfo.FaceAmount?.ToString("C2"));
                    AddDetailCard(detailBuilder, "Received Date", caseInfo.ReceivedDate?.ToShortDateString());

                    detailBuilder.CloseElement();
                    detailBuilder.CloseElement();
                }));
                cardBuilder.AddComponentReferenceCapture(83, value => _grid = (TelerikGrid<InforceCase>)value);
                cardBuilder.CloseComponent();
                cardBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            // Local static helper that wraps one value in a column div and GridDetailCard; it
            // takes no component state, only the builder, title and value it is given.
            static void AddDetailCard(RenderTreeBuilder detailBuilder, string title, object value)
            {
                detailBuilder.OpenElement(0, "div");
                detailBuilder.AddAttribute(1, "class", "col");
                detailBuilder.OpenComponent<GridDetailCard>(2);
                detailBuilder.AddAttribute(3, "Title", title);
                detailBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(valueBuilder =>
                {
                    valueBuilder.OpenElement(5, "span");
                    valueBuilder.AddContent(6, value);
                    valueBuilder.CloseElement();
                }));
                detailBuilder.CloseComponent();
                detailBuilder.CloseElement();
            }
        }
        
        /// <summary>
        /// The page renders first while this is still awaiting, so the flags set here decide what
        /// appears before and after loading.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Must be set before the first await so the first render shows the loading text.
            _isLoading = true;
            _userAccount = await UserProvider.GetCurrentUser();

           // Grants access when the user holds any one of the four APP_BB inforce-life
           // permissions; RefreshData later chooses among them in its own order.
           _showInforceLifeReport = await AuthHelper.CurrentUserHasAnyPermissionsAsync(
                PermissionType.APP_BB_INFORCE_LIFE_REPORT_BROKER,
                PermissionType.APP_BB_INFORCE_LIFE_REPORT_TERM_AGENT,
                PermissionType.APP_BB_INFORCE_LIFE_REPORT_SUBSHOP_WHOLESALER,
                PermissionType.APP_BB_INFORCE_LIFE_REPORT_SUBSHOP_REGIONAL_DIRECTOR
            );
            
            if(_showInforceLifeReport)
            {
                // Start and End are read with .Value; with the default range both are set.
                await RefreshData(_dateRange.Start.Value, _dateRange.End.Value);
            }
            
            // Cleared after loading; Blazor re-renders when OnInitializedAsync completes, so the
            // grid or the unauthorized message then replaces the loading text.
            _isLoading = false;
        }

        // CompareDateAttribute: the one of Shared/Validation (a second copy of it stood here).
        
        async Task HandleExport()
        {
            // Rows come from the captured grid reference rather than from _cases directly, letting
            // the helper work from the grid's current state.
            var gridItems = await GridHelper.GetGridFilteredRecords<InforceCase>(_grid);
            
            // The second argument is the inverse of _showAgentName, so it is true exactly when the
            // Agent Name column is not shown.
            var excelFile = exporter.CreateExcelFile(gridItems, !_showAgentName);
            // The file name embeds both range ends as MM_dd_yyyy; a range starting on January 1
            // gives a name beginning PolicyInforceReport_01_01_ followed by the four-digit year.
            await FileHelper.SaveFile(excelFile.ToArray(), 
                $"PolicyInforceReport_{_dateRange.Start?.ToString("MM_dd_yyyy")}_{_dateRange.End?.ToString("MM_dd_yyyy")}.xlsx",
                Shared.Exports.ExportHelper.ExcelContentType);
        }
        /// <summary>
        /// Reached only after the form validates; reloads with the current range.
        /// </summary>
        async Task HandleDateSubmit()
        {
            await RefreshData(_dateRange.Start.Value, _dateRange.End.Value);
            // Asks for a re-render so the KPI cards and grid pick up the newly assigned _cases.
            StateHasChanged();
        }
        
        
        /// <summary>
        /// Branches are tested top to bottom and only the first match runs, so a user holding
        /// several permissions gets the earliest matching query. If none match, _cases and
        /// _showAgentName keep their previous values.
        /// </summary>
        private async Task RefreshData(DateTime startDate, DateTime endDate)
        {
            // Wholesaler and regional-director users get the query that takes no contact id,
            // together with the agent column.
            if (await AuthHelper.CurrentUserHasAnyPermissionsAsync(
                    PermissionType.APP_BB_INFORCE_LIFE_REPORT_SUBSHOP_WHOLESALER,
                    PermissionType.APP_BB_INFORCE_LIFE_REPORT_SUBSHOP_REGIONAL_DIRECTOR
                ))
            {
                _showAgentName = true;
                _cases = await ReportClient.ListInforceCasesForWholesalerAsync(LineOfBusinessType.LIFE, startDate, endDate);
            }
            else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.APP_BB_INFORCE_LIFE_REPORT_TERM_AGENT))
            {
                _showAgentName = true;
                // The subshop query is scoped to the session contact id taken from the user loaded
                // in OnInitializedAsync, so _userAccount must already be set.
                _cases = await ReportClient.ListInforceCasesForSubshopAsync(LineOfBusinessType.LIFE, _userAccount.GetSessionContactId(), startDate, endDate);
            }
            else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.APP_BB_INFORCE_LIFE_REPORT_BROKER))
            {
                // The broker query is also scoped to the session contact id; this is the only
                // branch that leaves _showAgentName unchanged.
                _cases = await ReportClient.ListInforceCasesForAgentAsync(LineOfBusinessType.LIFE, _userAccount.GetSessionContactId(), startDate, endDate);
            }
            
            else if (await AuthHelper.CurrentUserHasAnyPermissionsAsync(
                    PermissionType.REPORT_INFORCE_BUSINESS_WHOLESALER,
                    PermissionType.REPORT_INFORCE_BUSINESS_REGIONAL_DIRECTOR
                ))
            {
                _showAgentName = true;
                _cases = await ReportClient.ListInforceCasesForWholesalerAsync(LineOfBusinessType.LIFE, startDate, endDate);
            }
            else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.REPORT_INFORCE_BUSINESS_SUBSHOP))
            {
                _showAgentName = true;
                _cases = await ReportClient.ListInforceCasesForSubshopAsync(LineOfBusinessType.LIFE, _userAccount.GetSessionContactId(), startDate, endDate);
            }
        }
        
        /// <summary>
        /// Wired to the picker's submit callback; it uses the EditContext of the captured form.
        /// </summary>
        protected async Task SubmitButtonClicked()
        {
            // Validate runs the form's validators against _dateRange and returns false on any
            // error, in which case no reload happens.
            if (_editForm.EditContext.Validate())
            {
                await HandleDateSubmit();
            }
        }
    }
}
