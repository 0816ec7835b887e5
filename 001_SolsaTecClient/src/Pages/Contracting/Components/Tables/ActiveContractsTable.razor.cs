/*
 * Builds the active-contracts grid by hand as a Blazor render tree, with one row per contract in
 * FilteredContracts, eight sortable headers and matching cells, and a raw style block after the
 * grid. Grid state goes through base-class members: header sorts write ActiveSort, page changes
 * write ActivePage, row clicks go to RowClickEvent, and CurrentPage sets the starting page. A
 * feature flag, read once during initialization, decides which of two names comes first in agency
 * rows. SortableHeader and Cell are small factories that wrap content in the grid's header and
 * cell components, so BuildRenderTree only supplies selectors, labels and cell bodies.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind;
using SolsaTec.Client.Pages.Contracting;
using SolsaTec.Client.Pages.Contracting.Components.ContractStatusHistoryPanel;
using SolsaTec.Client.Pages.Contracting.Components.PipelineStatus;
using SolsaTec.Client.Pages.Users.TeamContracts;
using SolsaTec.Client.Services;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables
{
    [Authorize]
    public class ActiveContractsTable : ActiveContractsTableBase
    {
        /// <summary>
        /// Applied to both name lines of an agency row, so each line stays on one line and ends in
        /// an ellipsis instead of wrapping.
        /// </summary>
        private const string TruncatedNameStyle = "width:100%; padding-left: 10px; white-space: nowrap; overflow: hidden; text-overflow: ellipsis;";

        // Styles for carrier logo and carrier name in grid
        private const string Styles = @"<style>

    .carrierRow
    {
        clear:both;
        overflow-x: hidden;
        white-space: nowrap;
        width: 200px;
        display: flex;
    }
    
    .carrierLogo
    {
        float:left;
        max-height:100%;
        max-width:40px;
        min-width:40px;
    }
    
    .carrierImg
    {
        width:100%;
        height:100%;
    }
    
    .carrierName
    {
        float:left;
        vertical-align: middle;
        display: flex;
        height: 40px;
        padding: 0 0 0 10px;
        overflow: hidden;
        white-space: normal;
        text-overflow: ellipsis;
    }
    
    .Immediate-Upline-Span
    {
        height: 40px;
        overflow: hidden;
        white-space: normal;
        display: flex;
        align-content: unset;
        flex-wrap: wrap;
    }

    .AgentRow
    {
        display: flex;
        flex-direction: row;
        justify-content: flex-start;
    }

    .AgentNameAlignment
    {
        display: flex;
        flex-direction: row;
        align-items: center
    }

    .AgentRowTruncate
    {
        display: flex;
        flex-direction: column;
    }
    
    .levelText
    {
        white-space: wrap;
        width: 100%;
        overflow: hidden;
        text-overflow: ellipsis;
    }
    
    .levelContainer
    { 
        height: 40px;
        max-height: 40px;
        display: -webkit-box;
        -webkit-line-clamp: 2;
        -webkit-box-orient: vertical;
        overflow: hidden;
        text-overflow: ellipsis;
    }
        
</style>";

        [Inject]
        private IContractingNavService ContractingNavService { get; set; }

        /// <summary>
        /// Queried only once, in OnInitializedAsync, to set _flipAgencyNames.
        /// </summary>
        [Inject]
        private IHttpFeatureFlagService _FeatureFlagService { get; set; }

        /// <summary>
        /// Stays false until the flag check returns, so agency rows use the default order (agent
        /// name first, contracted-as name in parentheses) until then.
        /// </summary>
        private bool _flipAgencyNames = false;

        protected override async Task OnInitializedAsync()
        {
            // If this await does not finish at once, Blazor can render the grid before it returns,
            // so agency rows may first show the default order and then switch.
            _flipAgencyNames = await _FeatureFlagService.IsEnabledAsync("CT-383-agency-contracts-label");
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match frames across renders, and
        /// each nested fragment starts again at 0 because it gets its own builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Active Contracts tab data table.
            builder.OpenComponent<BusinessBuilderGrid<ContractStatus>>(0);
            builder.AddAttribute(1, "Items", (IEnumerable<ContractStatus>)FilteredContracts);
            builder.AddAttribute(2, "CurrentSort", ActiveSort);
            builder.AddAttribute(3, "OnRowClick", EventCallback.Factory.Create<ContractStatus>(this, RowClickEvent));
            // Page changes are only stored in ActivePage, while the grid's starting page comes
            // from CurrentPage below.
            builder.AddAttribute(4, "OnPageChange", EventCallback.Factory.Create<int>(this, (int currentPage) => { ActivePage = currentPage; }));
            builder.AddAttribute(5, "InitialPage", CurrentPage);
            // Page size is fixed at 20 rows, so a list of 45 contracts gives three pages of 20, 20
            // and 5.
            builder.AddAttribute(6, "RowsPerPage", 20);
            builder.AddAttribute(7, "Header", (RenderFragment)(header =>
            {
                // Each selector tells the sortable column how to order rows; here the column
                // header and the visible label are the same text.
                header.AddContent(8, SortableHeader(x => x.AgentName, "Agent Name", "Agent Name"));
                header.AddContent(9, SortableHeader(x => x.CarrierName, "Carrier", "Carrier"));
                header.AddContent(10, SortableHeader(x => x.AgentNumber, "Agent Number", "Agent Number"));
                header.AddContent(11, SortableHeader(x => x.Level, "Level", "Level"));
                header.AddContent(12, SortableHeader(x => x.LineOfBusiness, "LOB", "LOB"));
                header.AddContent(13, SortableHeader(x => x.ImmediateUpline, "Immediate Upline", "Immediate Upline"));
                // The null-conditional selector sorts contracts without a status by a null key
                // instead of throwing.
                header.AddContent(14, SortableHeader(x => x.CurrentStatus?.Name, "Status", "Status",
                    "Just In Time contracts refer to those where contracting paperwork is submitted and the appointment is active upon new business submission."));
                header.AddContent(15, SortableHeader(x => x.EffectiveDate?.Date, "Effective Date", "Effective Date",
                    "Date of contract activation. This date is provided by the Carrier as the effective date."));
            }));
            // The row template runs once per contract, and its cells must stay in the same order
            // as the headers above, or values show under the wrong column.
            builder.AddAttribute(16, "Rows", (RenderFragment<ContractStatus>)(context => row =>
            {
                row.AddContent(17, Cell("Agent Name", "BB-Grid-MinWidth-250", cell => RenderAgentName(cell, context)));
                row.AddContent(18, Cell("Carrier", "BB-Grid-MinWidth-200", cell =>
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "class", "carrierRow");
                    cell.OpenElement(2, "div");
                    cell.AddAttribute(3, "class", "carrierLogo");
                    cell.OpenElement(4, "img");
                    cell.AddAttribute(5, "id", "carrierLogoImage");
                    cell.AddAttribute(6, "class", "carrierImg");
                    // The alt text repeats the carrier name, so a row whose logo fails to load
                    // still names its carrier.
                    cell.AddAttribute(7, "alt", context.CarrierName + " Logo Image");
                    cell.AddAttribute(8, "src", context.CarrierLogoUri);
                    cell.CloseElement();
                    cell.CloseElement();
                    cell.OpenElement(9, "div");
                    cell.AddAttribute(10, "class", "carrierName");
                    cell.AddContent(11, context.CarrierName);
                    cell.CloseElement();
                    cell.CloseElement();
                }));
                row.AddContent(19, Cell("Agent Number", "BB-Grid-FixedWidth-100", cell =>
                {
                    cell.AddContent(0, context.AgentNumber);
                }));
                row.AddContent(20, Cell("Level", "BB-Grid-FixedWidth-155", cell =>
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "class", "levelContainer");
                    cell.OpenElement(2, "span");
                    cell.AddAttribute(3, "class", "levelText");
                    cell.AddContent(4, context.Level);
                    cell.CloseElement();
                    cell.CloseElement();
                }));
                row.AddContent(21, Cell("LOB", "BB-Grid-FixedWidth-70", cell =>
                {
                    cell.AddContent(0, context.LineOfBusiness);
                }));
                row.AddContent(22, Cell("Immediate Upline", "BB-Grid-MinWidth-200", cell =>
                {
                    cell.OpenElement(0, "span");
                    cell.AddAttribute(1, "class", "Immediate-Upline-Span");
                    cell.AddContent(2, context.ImmediateUpline);
                    cell.CloseElement();
                }));
                row.AddContent(23, Cell("Status", "BB-Grid-FixedWidth-150", cell =>
                {
                    cell.OpenComponent<ContractStatusDisplay>(0);
                    // The derived status is always Active in this table; only the status text
                    // differs from row to row.
                    cell.AddAttribute(1, "DerivedContractStatus", DerivedContractStatus.Active);
                    cell.AddAttribute(2, "StatusText", context.CurrentStatus?.Name);
                    cell.CloseComponent();
                }));
                row.AddContent(24, Cell("Effective Date", "BB-Grid-FixedWidth-200", cell =>
                {
                    // An effective date equal to DateTime.MinValue is treated like a missing one,
                    // so a value of 1/1/0001 leaves the cell blank instead of printing that date.
                    if (context.EffectiveDate?.Date is not null && context.EffectiveDate?.Date != DateTime.MinValue)
                    {
                        cell.AddContent(0, context.EffectiveDate?.Date.ToShortDateString());
                    }
                }));
            }));
            builder.CloseComponent();

            // Added after the grid closes, as raw markup at the top level; a style element in the
            // page applies its selectors document-wide, not only inside this grid.
            builder.AddMarkupContent(25, Styles);
        }

        /// <summary>
        /// Picks one of three layouts by the ContractedAs value, and each branch uses its own
        /// sequence numbers.
        /// </summary>
        private void RenderAgentName(RenderTreeBuilder cell, ContractStatus context)
        {
            // The comparison is made on Value, so a null ContractedAs matches neither branch and
            // falls through to the plain span.
            if (context.ContractedAs?.Value == ContractedAs.Agent.Value)
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "AgentNameAlignment");
                cell.OpenComponent<ContractedAsIcon>(2);
                cell.AddAttribute(3, "ContractedAs", context.ContractedAs);
                cell.CloseComponent();
                cell.OpenElement(4, "span");
                cell.AddAttribute(5, "style", "padding-left: 10px;");
                cell.AddContent(6, context.AgentName);
                cell.CloseElement();
                cell.CloseElement();
            }
            else if (context.ContractedAs?.Value == ContractedAs.Agency.Value)
            {
                // The 40px height with hidden overflow holds the icon and two name lines inside a
                // normal row height and clips anything past that.
                cell.OpenElement(7, "div");
                cell.AddAttribute(8, "style", "height: 40px; overflow: hidden; white-space: normal;");
                cell.OpenElement(9, "div");
                cell.OpenComponent<ContractedAsIcon>(10);
                cell.AddAttribute(11, "ContractedAs", context.ContractedAs);
                cell.CloseComponent();
                cell.CloseElement();
                cell.OpenElement(12, "div");
                cell.AddAttribute(13, "class", "AgentRowTruncate");
                cell.OpenElement(14, "span");
                cell.AddAttribute(15, "style", TruncatedNameStyle);
                // With the flag on, the contracted-as name comes first and the agent name moves
                // into the parentheses below; with it off, the order is reversed.
                cell.AddContent(16, _flipAgencyNames ? context.ContractedAsName : context.AgentName);
                cell.CloseElement();
                cell.OpenElement(17, "span");
                cell.AddAttribute(18, "style", TruncatedNameStyle);
                // The parentheses are separate text nodes, so they still appear, as "()", when the
                // second name is empty.
                cell.AddContent(19, "(");
                cell.AddContent(20, _flipAgencyNames ? context.AgentName : context.ContractedAsName);
                cell.AddContent(21, ")");
                cell.CloseElement();
                cell.CloseElement();
                cell.CloseElement();
            }
            else
            {
                // This fallback covers any other or missing ContractedAs value and shows only the
                // agent name, with no icon.
                cell.OpenElement(22, "span");
                cell.AddContent(23, context.AgentName);
                cell.CloseElement();
            }
        }

        /// <summary>
        /// Returns a fragment and does not render at once; each header's sort callback replaces
        /// ActiveSort outright, so only one column sort is active at a time.
        /// </summary>
        private RenderFragment SortableHeader(Func<ContractStatus, object> sortBy, string columnHeader, string label, string tooltip = null)
        {
            return th =>
            {
                th.OpenComponent<BusinessBuilderTh>(0);
                th.AddAttribute(1, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<BusinessBuilderSortableColumn<ContractStatus>>(0);
                    column.AddAttribute(1, "SortBy", sortBy);
                    column.AddAttribute(2, "ColumnHeader", columnHeader);
                    // Setting ActiveSort inside an EventCallback bound to this component makes it
                    // render again after the sort changes.
                    column.AddAttribute(3, "OnSortChange", EventCallback.Factory.Create<GridSort>(this, (GridSort sort) => { ActiveSort = sort; }));
                    column.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
                    {
                        // The label is added as markup, not text, so any HTML in it is rendered
                        // as-is; a tooltip label also gets a non-breaking space before the tooltip
                        // icon.
                        if (tooltip is null)
                        {
                            content.AddMarkupContent(0, label);
                        }
                        else
                        {
                            content.AddMarkupContent(1, label + "&nbsp;");
                            content.OpenComponent<BusinessBuilderTooltip>(2);
                            content.AddAttribute(3, "ChildContent", (RenderFragment)(tip => tip.AddMarkupContent(0, tooltip)));
                            content.CloseComponent();
                        }
                    }));
                    column.CloseComponent();
                }));
                th.CloseComponent();
            };
        }

        /// <summary>
        /// Static because it uses no instance state; it only puts the given content inside a styled
        /// cell that carries the column header and width class.
        /// </summary>
        private static RenderFragment Cell(string columnHeader, string cssClass, RenderFragment content)
        {
            return td =>
            {
                td.OpenComponent<StyledBusinessBuilderTd>(0);
                td.AddAttribute(1, "ColumnHeader", columnHeader);
                td.AddAttribute(2, "Class", cssClass);
                td.AddAttribute(3, "ChildContent", content);
                td.CloseComponent();
            };
        }
    }
}
