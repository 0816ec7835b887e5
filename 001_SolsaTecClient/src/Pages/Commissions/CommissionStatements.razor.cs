/*
 * Shows commission statement rows in a Telerik grid, behind a permission check, with filters for
 * date type, payment status and date range, and an Excel export. The markup is built by hand in
 * BuildRenderTree and its helper render methods. Rows are loaded once in OnInitializedAsync with
 * the default filters: month to date, last pay date, approved. They are loaded again through
 * HandleValidSubmit whenever the date picker's submit passes validation. Two date-range objects
 * are kept in step: the MudBlazor range, used for the query and the export file name, and the
 * DateRange form model that validation checks.
 */
using SolsaTec.Client.Interop;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared;
using SolsaTec.Client.Shared.Cards;
using SolsaTec.Client.Shared.Exports;
using SolsaTec.Client.Shared.Grids;
using SolsaTec.Shared.Components.Inputs;
using SolsaTec.Shared.Services;
using BICommission.DTO;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SolsaTec.Client.Shared.Validation;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.Blazor;
using System.IO;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FeatureManagement;

namespace SolsaTec.Client.Pages.Commissions
{
    /// <summary>
    /// [Authorize] with no policy only requires an authenticated user; the CommissionStatements
    /// permission is checked separately, at render time, in BuildRenderTree.
    /// </summary>
    [Authorize]
    [Route("/commissions/commission-statements")]
    public class CommissionStatements : ComponentBase
    {
        [Inject] private IHttpFeatureFlagService FeatureFlag { get; set; }
        [Inject] private IFeatureManager FeatureManager { get; set; }
        [Inject] private GridHelper GridHelper { get; set; }
        /// <summary>
        /// Turns the rows handed over by HandleExport into an Excel workbook stream.
        /// </summary>
        [Inject] private CommissionStatementsExport exporter { get; set; }
        [Inject] private IFileHelper FileHelper { get; set; }
        [Inject] private ICommissionsService CommissionsClient { get; set; }
        /// <summary>
        /// Set by the component reference capture in RenderGrid once the grid has rendered, so it
        /// is null before the first render; HandleExport reads rows through it.
        /// </summary>
        public TelerikGrid<CommissionStatementDTO> Grid;
        /// <summary>
        /// Bound to the grid. It stays null until OnInitializedAsync finishes and is replaced by a
        /// new list on each successful submit.
        /// </summary>
        private List<CommissionStatementDTO> _commissions;
        /// <summary>
        /// These are the defaults for the first load. Picking a radio button only updates the
        /// field; no refetch happens until the date picker's submit runs.
        /// </summary>
        private CommissionStatementDateFilterType _selectedDateFilterType = CommissionStatementDateFilterType.LastPayDateRange;
        private CommissionStatementPaymentFilterType _selectedPaymentFilterType = CommissionStatementPaymentFilterType.Approved;
        /// <summary>
        /// Captured in RenderPage so SubmitButtonClicked can validate the form on demand.
        /// </summary>
        private EditForm _editForm;
        public class DateFilterTypeModel
        {
            public string Text { get; set; }
            public CommissionStatementDateFilterType Value { get; set; }
        }
        /// <summary>
        /// Options for the date-type radio group. Text is the label, and Value is what the group
        /// writes back to _selectedDateFilterType.
        /// </summary>
        public List<DateFilterTypeModel> DateFilterTypes = new List<DateFilterTypeModel>
        {
            new DateFilterTypeModel { Text = "Last Pay Date ", Value = CommissionStatementDateFilterType.LastPayDateRange },
            new DateFilterTypeModel { Text = "Transaction Date", Value = CommissionStatementDateFilterType.TransactionDateRange },
        };
        public class PaymentFilterTypeModel
        {
            public string Text { get; set; }
            public CommissionStatementPaymentFilterType Value { get; set; }
        }
        /// <summary>
        /// Options for the payment radio group; the "All Except Void" label maps to the All enum
        /// value.
        /// </summary>
        public List<PaymentFilterTypeModel> PaymentFilterTypes = new List<PaymentFilterTypeModel>
        {
            new PaymentFilterTypeModel { Text = "Approved", Value = CommissionStatementPaymentFilterType.Approved },
            new PaymentFilterTypeModel { Text = "Pending (Unapproved)", Value = CommissionStatementPaymentFilterType.NotApproved },
            new PaymentFilterTypeModel { Text = "All Except Void", Value = CommissionStatementPaymentFilterType.All }
        };

        /// <summary>
        /// RenderPage is built only when BIAuthorizeView's check for the CommissionStatements
        /// permission passes; otherwise one paragraph of markup is shown. Sequence numbers restart
        /// at 0 in each render method because each one builds its own fragment.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BIAuthorizeView>(0);
            builder.AddAttribute(1, "RequiredPermission", (PermissionType?)PermissionType.CommissionStatements);
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => RenderPage));
            builder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorized =>
                notAuthorized.AddMarkupContent(0, "<p>I'm sorry, you are not authorized to view this page.</p>")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out a top row holding the filter form and the download icon, then a row that grows
        /// to fill the height, with the grid inside a card.
        /// </summary>
        private void RenderPage(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid h-100 d-flex flex-column");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row pb-2");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col pl-0");
            builder.OpenComponent<EditForm>(6);
            // The form model is the dateRange object, so DataAnnotationsValidator checks its
            // Required and CompareDate rules; the MudBlazor _dateRange is never validated
            // directly.
            builder.AddAttribute(7, "Model", dateRange);
            // This submit path and SubmitButtonClicked both end in HandleValidSubmit; the second
            // path needs the _editForm captured below.
            builder.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            builder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(formContext => RenderFilters));
            builder.AddComponentReferenceCapture(10, form => _editForm = (EditForm)form);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col my-auto pr-0");
            builder.OpenComponent<BBIcon>(13);
            builder.AddAttribute(14, "Class", "float-right");
            builder.AddAttribute(15, "Style", "width: 2.5rem; height: 2.5rem; cursor: pointer;");
            builder.AddAttribute(16, "Icon", "download-icon");
            // Clicking the icon exports the rows through HandleExport.
            builder.AddAttribute(17, "OnClickCallback", EventCallback.Factory.Create<MouseEventArgs>(this, HandleExport));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "row pt-2 flex-grow-1");
            builder.OpenComponent<GenericCard>(20);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)RenderGrid);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderFilters(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(1);
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "float: left; margin-right: 30px;");
            // Two-way binding written out by hand. Value supplies the current field, ValueChanged
            // stores the choice, and ValueExpression tells the form's edit context which field is
            // bound.
            builder.OpenComponent<TelerikRadioGroup<DateFilterTypeModel, CommissionStatementDateFilterType>>(4);
            builder.AddAttribute(5, "Data", DateFilterTypes);
            builder.AddAttribute(6, "Layout", RadioGroupLayout.Horizontal);
            builder.AddAttribute(7, "Value", _selectedDateFilterType);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<CommissionStatementDateFilterType>(this, value => _selectedDateFilterType = value));
            builder.AddAttribute(9, "ValueExpression", (Expression<Func<CommissionStatementDateFilterType>>)(() => _selectedDateFilterType));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "float: left; margin-right: 30px;");
            builder.OpenComponent<TelerikRadioGroup<PaymentFilterTypeModel, CommissionStatementPaymentFilterType>>(12);
            builder.AddAttribute(13, "Data", PaymentFilterTypes);
            builder.AddAttribute(14, "Layout", RadioGroupLayout.Horizontal);
            builder.AddAttribute(15, "Value", _selectedPaymentFilterType);
            builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<CommissionStatementPaymentFilterType>(this, value => _selectedPaymentFilterType = value));
            builder.AddAttribute(17, "ValueExpression", (Expression<Func<CommissionStatementPaymentFilterType>>)(() => _selectedPaymentFilterType));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "date-picker");
            builder.OpenComponent<BusinessBuilderDateRangePicker>(20);
            // The picker's own submit button is the only control here that starts a reload.
            builder.AddAttribute(21, "OnSubmitButtonClicked", EventCallback.Factory.Create(this, SubmitButtonClicked));
            builder.AddAttribute(22, "DateRange", _dateRange);
            // Keeps both ranges in step: _dateRange feeds the query and the file name, and
            // dateRange is the validated model. If the picker sends null, both model dates become
            // null, so Required fails and no query runs.
            builder.AddAttribute(23, "DateRangeChanged", EventCallback.Factory.Create<MudBlazor.DateRange>(this, value => { _dateRange = value; (dateRange.StartDate, dateRange.EndDate) = (value?.Start, value?.End); }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderGrid(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col p-0");
            builder.OpenComponent<TelerikGrid<CommissionStatementDTO>>(2);
            // Paging at 20 rows, sorting, the filter menus and the search box all act on the
            // _commissions list handed to the grid.
            builder.AddAttribute(3, "Data", _commissions);
            builder.AddAttribute(4, "Class", "smallerFont");
            builder.AddAttribute(5, "Height", "750px");
            builder.AddAttribute(6, "Pageable", true);
            builder.AddAttribute(7, "Sortable", true);
            builder.AddAttribute(8, "PageSize", 20);
            builder.AddAttribute(9, "FilterMode", GridFilterMode.FilterMenu);
            builder.AddAttribute(10, "Resizable", true);
            builder.AddAttribute(11, "Reorderable", true);
            builder.AddAttribute(12, "GridToolBar", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<GridSearchBox>(0);
                toolbar.AddAttribute(1, "DebounceDelay", 200);
                toolbar.CloseComponent();
            }));
            builder.AddAttribute(13, "GridColumns", (RenderFragment)RenderColumns);
            // Each expanded row renders RenderDetail for that row's DTO.
            builder.AddAttribute(14, "DetailTemplate", (RenderFragment<CommissionStatementDTO>)(detail => detailBuilder => RenderDetail(detailBuilder, detail)));
            builder.AddComponentReferenceCapture(15, grid => Grid = (TelerikGrid<CommissionStatementDTO>)grid);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderColumns(RenderTreeBuilder builder)
        {
            // Field names tie sorting, filtering and search to DTO properties, while templates
            // only change the displayed text. For example, the Writing Agent cell shows "number -
            // name" but sorts and filters on WritingAgentName alone.
            AddColumn(builder, "TransactionDate", "Transaction Date", "175px", item => item?.TransactionDate?.ToString("d"));
            AddColumn(builder, "CarrierName", "Carrier");
            AddColumn(builder, "PolicyNumber", "Policy");
            AddColumn(builder, "ProductName", "Product");
            AddColumn(builder, "Premium", null, "120px", item => item?.Premium.ToString("C2"));
            AddColumn(builder, "WritingAgentName", "Writing Agent", null, item => item?.AgentNumber + " - " + item?.WritingAgentName);
            AddColumn(builder, "ClientName", "Client");
            AddColumn(builder, "TotalDue", null, "125px", item => item?.TotalDue.ToString("C2"));
            // Removes "Approved" from the status, then splits the PascalCase words, so a value
            // such as "ApprovedPaidOut" becomes "PaidOut" and then "Paid Out". A null row gives a
            // null cell.
            AddColumn(builder, "Status", "BI Pmt", null, item => item == null ? null : Telerik.DataSource.Extensions.StringExtensions.SplitPascalCase(item.Status.Replace("Approved", string.Empty)));
            AddColumn(builder, "InvoiceNumber", "Invoice #");
        }

        /// <summary>
        /// Title, Width and Template are set only when given. The template receives the row as
        /// object and casts it with `as`, so a non-DTO row arrives as null; each caller's lambda
        /// guards against that with ?.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, string field, string title, string width = null, Func<CommissionStatementDTO, string> template = null)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Field", field);
            if (title != null)
                builder.AddAttribute(2, "Title", title);
            if (width != null)
                builder.AddAttribute(3, "Width", width);
            if (template != null)
                builder.AddAttribute(4, "Template", (RenderFragment<object>)(item => cell => cell.AddContent(0, template(item as CommissionStatementDTO))));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one row of nine cards, each showing an amount and a rate for one part of the
        /// commission, then a full-width card holding the marketing agreement text.
        /// </summary>
        private void RenderDetail(RenderTreeBuilder builder, CommissionStatementDTO detail)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid smallerFont");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row pb-1");
            AddDetailCard(builder, "Total O/R", detail.TotalAllInOR, detail.TotalAllInORRate);
            AddDetailCard(builder, "Bonus", detail.CurrentBonus, detail.CurrentBonusRate);
            AddDetailCard(builder, "BD from Carrier", detail.BDFromCarrier, detail.BDFromCarrierRate);
            AddDetailCard(builder, "BD from BI", detail.BDFromBI, detail.BDFromBIRate);
            AddDetailCard(builder, "Total for Calc", detail.TotalLeftForCalc, detail.TotalLeftForCalcRate);
            AddDetailCard(builder, "WS from Carrier", detail.ORFromCarrier, detail.ORFromCarrierRate);
            AddDetailCard(builder, "O/R to WS Due", detail.AgreementORDue, detail.AgreementORDueRate);
            AddDetailCard(builder, "Bonus to WS Due", detail.BonusDue, detail.BonusDueRate);
            AddDetailCard(builder, "Total Due to WS", detail.TotalDue, detail.TotalDueRate);
            builder.CloseElement();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row pt-1");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col");
            builder.OpenComponent<GridDetailCard>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenElement(0, "span");
                card.AddMarkupContent(1, "<b>Marketing Agreement: </b>");
                // AddContent encodes the agreement as text, while the bold label before it is
                // added as raw markup.
                card.AddContent(2, detail.MarketingAgreement);
                card.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// The amount is shown as currency with two decimals. The rate is printed as its plain
        /// decimal string followed by " %", so 12.5 shows as "12.5 %", and a null rate shows only "
        /// %".
        /// </summary>
        private static void AddDetailCard(RenderTreeBuilder builder, string title, decimal amount, decimal? rate)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.OpenComponent<GridDetailCard>(2);
            builder.AddAttribute(3, "Title", title);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenElement(0, "span");
                card.AddContent(1, amount.ToString("C2"));
                card.CloseElement();
                card.AddMarkupContent(2, "<br>");
                card.OpenElement(3, "span");
                card.AddContent(4, rate?.ToString() + " %");
                card.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// The first load uses the initial month-to-date range and the default radio values. .Value
        /// needs both dates to be non-null, which the initial range guarantees.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var commissions = await CommissionsClient.GetCommissionsAsync(this._dateRange.Start.Value, this._dateRange.End.Value,
                _selectedDateFilterType,
                _selectedPaymentFilterType
            );
            _commissions = commissions.ToList();
        }

        private async Task HandleExport()
        {
            // Rows come from the captured grid instance through GridHelper rather than from
            // _commissions.
            var commissionsInGrid = await GridHelper.GetGridFilteredRecords(Grid);
            // Writes each row's HierarchyLevels to the console, separated by commas; this does not
            // affect the file.
            Console.WriteLine($"Hierarchy Count: { string.Join(", ", commissionsInGrid.Select(a => a.HierarchyLevels).ToList())}");
            var storage = exporter.CreateExcelFile(commissionsInGrid);
            // The file name holds both range dates formatted as month_day_four-digit-year. A
            // missing date leaves its part empty, because ?. yields null and interpolation turns
            // that into an empty string.
            await FileHelper.SaveFile(storage.ToArray(), $"CommissionTransactions_{_dateRange.Start?.ToString("MM_dd_yyyy")}_{_dateRange.End?.ToString("MM_dd_yyyy")}.xlsx", ExportHelper.ExcelContentType);
        }

        /* DATE FILTERING */

        // CompareDateAttribute: the one of Shared/Validation (a second copy of it stood here).

        public class DateRange
        {
            [Required]
            [CompareDate("EndDate", ErrorMessage = "The Start date must be before the End date.")]
            public DateTime? StartDate { get; set; }
            [Required]
            public DateTime? EndDate { get; set; }
        }

        /// <summary>
        /// Validated by the EditForm. It starts at the same first-of-month-to-today range as
        /// _dateRange and changes only through the picker's DateRangeChanged callback.
        /// </summary>
        private DateRange dateRange { get; set; } = new() { StartDate = FirstOfMonth, EndDate = DateTime.Today };

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// The range passed to the picker, read by both queries and by the export file name.
        /// </summary>
        private MudBlazor.DateRange _dateRange { get; set; } = new(FirstOfMonth, DateTime.Today);
        /// <summary>
        /// Recomputed on every read as day 1 of the current month and year.
        /// </summary>
        private static DateTime FirstOfMonth => new(DateTime.Today.Year, DateTime.Today.Month, 1);

        /// <summary>
        /// Validate runs the DataAnnotations rules on dateRange and shows any messages in
        /// ValidationSummary; the reload happens only when it returns true.
        /// </summary>
        protected async Task SubmitButtonClicked()
        {
            if (_editForm.EditContext.Validate())
                await HandleValidSubmit();
        }

        /// <summary>
        /// Reads _dateRange, not the validated dateRange; the two hold the same dates because the
        /// picker callback sets both. So .Value is reached only after Required has passed.
        /// StateHasChanged asks for a re-render so the grid gets the new list.
        /// </summary>
        private async Task HandleValidSubmit()
        {
            var commissions = await CommissionsClient.GetCommissionsAsync(this._dateRange.Start.Value, this._dateRange.End.Value,
                _selectedDateFilterType,
                _selectedPaymentFilterType
            );
            _commissions = commissions.ToList();
            StateHasChanged();
        }
    }
}
