/*
 * Shows a permission-gated report of pending cases for the line of business named in the route,
 * with an export to Excel and a per-case documents view. Each time parameters are set, the page
 * resets its state, parses the route segment into a LineOfBusinessType and checks permissions in a
 * fixed order. The first permission that matches picks which report-service list to load and
 * whether agent names are shown, then the premium total is computed from the loaded cases.
 * Rendering switches between loading, not-authorized, main view and documents view using the
 * shared flags. Export reads the rows the grid currently shows through a grid reference captured
 * during rendering.
 */
using BIPermissions.Models;
using SolsaTec.Client;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Pages.Reports.Components;
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared;
using SolsaTec.Client.Shared.Cards;
using SolsaTec.Client.Shared.Exports;
using SolsaTec.Client.Shared.Grids;
using SolsaTec.Client.Shared.Navigation;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using SolsaTec.Shared.OpenApiClients.Policies;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace SolsaTec.Client.Pages.Reports
{
    [Authorize]
    [Route("/reports/{casetypeparam}/status-updates")]
    public class PolicyStatusUpdates : ComponentBase
    {
        [Inject] private IUserProvider UserProvider { get; set; }
        [Inject] private IPolicyService PolicyClient { get; set; }
        [Inject] AuthenticationStateProvider _authnStateProvider { get; set; }
        [Inject] private IReportService ReportService { get; set; }
        [Inject] private IClientConfigurationService ClientConfiguration { get; set; }
        [Inject] private IAuthorizationHelper AuthHelper { get; set; }

        private bool _isLoading = true;
        /// <summary>
        /// Built from the selected case in SetCaseSummary and passed to PolicyDocumentsView; it
        /// stays null until a case is chosen.
        /// </summary>
        private CaseSummaryViewModel _caseSummaryViewModel;
        /// <summary>
        /// Stays null when no permission matches, and that is also what leaves _authorized false.
        /// </summary>
        private IReadOnlyList<PendingCase> _cases;
        private LineOfBusinessType _lineOfBusiness;

        [Parameter] public string caseTypeParam { get; set; }


        [Inject] public PolicyStatusUpdatesExporterFactory ExporterFactory { get; set; }
        [Inject] public IFileHelper FileHelper { get; set; }
        [Inject] public IHttpFeatureFlagService Features { get; set; }
        [Inject] public GridHelper GridHelper { get; set; }

        public MenuItem RowActionMenuItems { get; set; }

        private PolicyStatusGrid _policyStatusGrid;

        /// <summary>
        /// Null until cases are loaded, so the "Pending Policies" card renders empty in that case.
        /// </summary>
        private int? PolicyCount => _cases?.Count();
        /// <summary>
        /// Not reset in OnParametersSetAsync, but both line-of-business branches reassign it, to
        /// null when _cases is null.
        /// </summary>
        private decimal? SumPremium { get; set; }

        /// <summary>
        /// Set to true only for the all-brokerage and wholesaler/subshop permissions; producer-only
        /// users keep it false.
        /// </summary>
        private bool _showAgentName;
        private bool _showDocs = false;
        private bool _isExporting = false;
        private bool _authorized;

        protected override async Task OnParametersSetAsync()
        {
            // Flags and data are cleared before the first await, so any render during loading
            // shows "Loading..." rather than the previous report. If parsing or loading throws,
            // _isLoading stays true.
            _isLoading = true;
            (_authorized, _showAgentName, _cases, _showDocs) = (false, false, null, false);
            var userAccount = await UserProvider.GetCurrentUser();

            MapLineOfBusiness();
            await ShowCorrectReportTypeBasedOnPermissionAndLineOfBusiness(_lineOfBusiness, userAccount);

            _isLoading = false;
        }

        private void MapLineOfBusiness()
        {
            // Title-cases the segment using en-US rules and writes the result back to the
            // parameter. Enum.IsDefined compares case-sensitively, so the result must equal a
            // member name exactly; any other text throws here, before any data is requested.
            TextInfo myTI = new CultureInfo("en-US", false).TextInfo;
            caseTypeParam = myTI.ToTitleCase(caseTypeParam);
            if (!Enum.IsDefined(typeof(LineOfBusinessType), caseTypeParam))
            {
                throw new Exception("Invalid case type.");
            }

            _lineOfBusiness = (LineOfBusinessType)Enum.Parse(typeof(LineOfBusinessType), caseTypeParam);
        }

        private async Task HandleExport()
        {
            // The loader overlay's Visible attribute is bound to this flag, and Task.Yield gives
            // Blazor a chance to render the overlay before the export work starts.
            _isExporting = true;

            await Task.Yield();

            try
            {
                var exporter = ExporterFactory.GetExporter(_lineOfBusiness);
                // _policyStatusGrid is assigned by the reference capture in RenderCasesGrid. The
                // export icon and the grid are both rendered by RenderMainView, so the grid has
                // been rendered whenever the icon can be clicked. Only the rows left after the
                // grid's current filtering are exported.
                var caseList = await GridHelper.GetGridFilteredRecords<PendingCase>(_policyStatusGrid.Grid);

                // The second argument is the inverse of _showAgentName.
                var exportBytes = exporter.CreateExcelFile(caseList, !_showAgentName).ToArray();

                await FileHelper.SaveFile(exportBytes, exporter.DateStampedFileName(), ExportHelper.ExcelContentType);
            }
            finally
            {
                // Runs even when the export throws, so the overlay is always hidden afterwards.
                _isExporting = false;
            }
        }

        protected Task OnViewDocuments(PendingCase caseInfo)
        {
            // The summary is built before the flag flips, so PolicyDocumentsView already has a
            // model when it first renders.
            SetCaseSummary(caseInfo);
            _showDocs = true;

            return Task.CompletedTask;
        }

        private void SetCaseSummary(PendingCase caseInfo)
        {
            _caseSummaryViewModel = new CaseSummaryViewModel(caseInfo, _lineOfBusiness);
        }

        protected void GoBack()
        {
            // Only the view flag changes; _cases and the totals are kept, so returning to the grid
            // does not reload data.
            _showDocs = false;
        }

        /// <summary>
        /// Branch selection uses LOB, while the service calls and the premium switch read
        /// _lineOfBusiness. OnParametersSetAsync passes the field itself, so the two always agree.
        /// </summary>
        private async Task ShowCorrectReportTypeBasedOnPermissionAndLineOfBusiness(LineOfBusinessType LOB, UserAccount userAccount)
        {
            if (LOB == LineOfBusinessType.LifeInsurance)
            {
                bool hasPermissionToViewAllBrokerage =
                    await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewPending_ViewAllBrokerage_LIReports);
                // The && short-circuits, so the second permission is queried only when the first
                // is missing. Both permissions lead to the same wholesaler list.
                bool hasPermissionToViewAllBrokerageWithLOB = !hasPermissionToViewAllBrokerage &&
                    await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewPending_View_All_StubProducers__LIReports);

                // The checks are ordered from widest to narrowest. For example, a user holding
                // both the all-brokerage and the producer-only permission gets the wholesaler list
                // with agent names shown.
                if (hasPermissionToViewAllBrokerage || hasPermissionToViewAllBrokerageWithLOB)
                {
                    _showAgentName = true;
                    _cases = await ReportService.ListPendingCasesForWholesalerAsync(_lineOfBusiness);
                    _authorized = true;
                }
                else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewPendingByWholesalerAndSubshop_LIReports))
                {
                    _showAgentName = true;
                    _cases = await ReportService.ListPendingCasesForSubshopAsync(_lineOfBusiness, userAccount.GetSessionContactId());
                    _authorized = true;
                }
                else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewPendingByProducerOnly_LIReports))
                {
                    _cases = await ReportService.ListPendingCasesForAgentAsync(_lineOfBusiness, userAccount.GetSessionContactId());
                    _authorized = true;
                }

                // Nulls are skipped before summing. For example, premiums 100, null and 250.5 give
                // 350.5. An empty list gives 0, and a null _cases gives null.
                SumPremium = _lineOfBusiness switch
                {
                    LineOfBusinessType.LifeInsurance => _cases?.Where(a => a.Premium.HasValue).Sum(a => a.Premium!.Value),
                    LineOfBusinessType.FinancialProducts => _cases?.Where(a => a.PremiumTarget.HasValue).Sum(a => a.PremiumTarget!.Value),
                    _ => throw new Exception("Invalid case type.")
                };
            }
            else if(LOB == LineOfBusinessType.FinancialProducts)
            {
                // Mirrors the life-insurance branch, using the FP permission set.
                bool hasPermissionToViewAllBrokerage =
                    await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewPending_ViewAllBrokerage_FPReports);
                bool hasPermissionToViewAllBrokerageWithLOB = !hasPermissionToViewAllBrokerage &&
                    await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewPending_View_All_StubProducers__FPReports);

                if (hasPermissionToViewAllBrokerage || hasPermissionToViewAllBrokerageWithLOB)
                {
                    _showAgentName = true;
                    _cases = await ReportService.ListPendingCasesForWholesalerAsync(_lineOfBusiness);
                    _authorized = true;
                }
                else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewPendingByWholesalerAndSubshop_FPReports))
                {
                    _showAgentName = true;
                    _cases = await ReportService.ListPendingCasesForSubshopAsync(_lineOfBusiness, userAccount.GetSessionContactId());
                    _authorized = true;
                }
                else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ViewPendingByProducerOnly_FPReports))
                {
                    _cases = await ReportService.ListPendingCasesForAgentAsync(_lineOfBusiness, userAccount.GetSessionContactId());
                    _authorized = true;
                }

                SumPremium = _lineOfBusiness switch
                {
                    LineOfBusinessType.LifeInsurance => _cases?.Where(a => a.Premium.HasValue).Sum(a => a.Premium!.Value),
                    LineOfBusinessType.FinancialProducts => _cases?.Where(a => a.PremiumTarget.HasValue).Sum(a => a.PremiumTarget!.Value),
                    _ => throw new Exception("Invalid case type.")
                };
            }
            else
            {
                // Reached for any enum value other than the two handled lines of business.
                throw new ArgumentOutOfRangeException();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The early returns use their own sequence numbers (65 and 66), so the diffing that
            // compares frames by sequence number does not match them against the main markup.
            if (_isLoading)
            {
                builder.AddMarkupContent(66, "<span>Loading...</span>");
                return;
            }

            if (!_authorized)
            {
                builder.AddMarkupContent(65, "<p>I'm sorry, you are not authorized to view this page.</p>");
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid h-100 d-flex flex-column");

            // The loader container is always emitted and its visibility follows _isExporting.
            // Keeping it in the tree means toggling the flag only changes an attribute, and the
            // overlay sits above either view.
            builder.OpenComponent<Telerik.Blazor.Components.TelerikLoaderContainer>(3);
            builder.AddAttribute(4, "OverlayThemeColor", "light");
            builder.AddAttribute(5, "Visible", _isExporting);
            builder.AddAttribute(6, "Class", "export-loader-container");
            builder.AddAttribute(7, "Template", (RenderFragment)RenderExportLoader);
            builder.CloseComponent();

            if (!_showDocs)
            {
                RenderMainView(builder);
            }
            else
            {
                // The documents view replaces the whole main view, grid included. The grid is
                // recreated when GoBack switches the view back.
                builder.OpenComponent<PolicyDocumentsView>(62);
                builder.AddAttribute(63, "CaseSummaryViewModel", _caseSummaryViewModel);
                builder.AddAttribute(64, "OnBack", EventCallback.Factory.Create(this, new Action(GoBack)));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        private void RenderExportLoader(RenderTreeBuilder builder)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "text-primary export-working");
            builder.AddMarkupContent(11, "<div>Preparing Export</div>");
            builder.OpenComponent<Telerik.Blazor.Components.TelerikLoader>(12);
            builder.AddAttribute(13, "Type", Telerik.Blazor.Components.LoaderType.Pulsing);
            builder.AddAttribute(14, "Size", "md");
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderMainView(RenderTreeBuilder builder)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "id", "mainView");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "row pb-2");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-sm-5 col-md-3 pl-0 pr-0 pl-sm-1 pr-sm-1");
            builder.OpenComponent<KPICard>(25);
            builder.AddAttribute(26, "CardBackground", KPICard.CardType.Default);
            builder.AddAttribute(27, "Title", "Pending Policies");
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(content => content.AddContent(29, PolicyCount)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-sm-5 col-md-3 mt-4 mt-sm-0 pl-0 pr-0 pl-sm-1 pr-sm-1");
            builder.OpenComponent<KPICard>(34);
            builder.AddAttribute(35, "CardBackground", KPICard.CardType.Secondary);
            builder.AddAttribute(36, "Title", "Total Pending Premium");
            // Formats the total as currency with two decimals in the current culture. A null total
            // renders nothing.
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(content => content.AddContent(38, SumPremium?.ToString("C2"))));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "col-sm-2 mt-auto mb-auto ml-auto pt-4 pr-0 pl-0 text-sm-right");
            builder.OpenComponent<BBIcon>(43);
            builder.AddAttribute(44, "Style", "width: 2.5rem; height: 2.5rem; cursor: pointer;");
            builder.AddAttribute(45, "Icon", "download-icon");
            // HandleExport ignores the MouseEventArgs. The factory overload lets a parameterless
            // async method serve as the callback, and the component re-renders once the task
            // completes.
            builder.AddAttribute(46, "OnClickCallback", EventCallback.Factory.Create<MouseEventArgs>(this, HandleExport));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "row pt-2 flex-grow-1");
            builder.OpenComponent<GenericCard>(51);
            builder.AddAttribute(52, "ChildContent", (RenderFragment)RenderCasesGrid);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderCasesGrid(RenderTreeBuilder builder)
        {
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "col p-0");
            builder.OpenComponent<PolicyStatusGrid>(56);
            // Keying the grid by line of business makes Blazor discard the old grid instance and
            // create a new one when the route switches between life insurance and financial
            // products, instead of reusing its state.
            builder.SetKey(_lineOfBusiness);
            builder.AddAttribute(57, "Cases", _cases);
            builder.AddAttribute(58, "ShowAgentName", _showAgentName);
            builder.AddAttribute(59, "LineOfBusiness", _lineOfBusiness);
            builder.AddAttribute(60, "OnViewDocuments", EventCallback.Factory.Create<PendingCase>(this, OnViewDocuments));
            // Captures the rendered grid instance so HandleExport can read its filtered records.
            // The reference is replaced each time a new grid instance is created.
            builder.AddComponentReferenceCapture(61, grid => _policyStatusGrid = (PolicyStatusGrid)grid);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
