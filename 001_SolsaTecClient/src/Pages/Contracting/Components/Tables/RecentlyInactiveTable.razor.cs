/*
 * Renders a sortable, paged grid of contract records. Column headers, row cells and the agent-name
 * and carrier cells are each built by their own render-tree method and passed to the grid as
 * fragments. Sort and page changes from the grid are written back to the inherited ActiveSort and
 * ActivePage, and the next render passes the sort back in as CurrentSort. A feature flag, read
 * once during initialization, decides which of two names is shown first for agency contracts. A
 * block of CSS is emitted after the grid, and the agent-name and carrier cells depend on its
 * classes.
 */
#pragma warning disable 1591

namespace SolsaTec.Client.Pages.Contracting.Components.Tables
{
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using SolsaTec.Shared.Enums.ContractingEnums;
    using SolsaTec.Shared.Models.ContractingModels;
    using SolsaTec.Shared.Components.Grids;
    using SolsaTec.Shared.Components.Tooltips;
    using SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind;
    using SolsaTec.Shared.Services;
    using System;
    using System.Threading.Tasks;

    [Authorize]
    public class RecentlyInactiveTable : RecentlyInactiveTableBase
    {
        /// <summary>
        /// Supplies the carrierRow, carrierLogo, carrierImg, carrierName, Immediate-Upline-Span,
        /// AgentRow, AgentNameAlignment and AgentRowTruncate classes used by the cell renderers
        /// below. Renaming a class here without changing the matching AddAttribute calls silently
        /// drops that styling.
        /// </summary>
        private const string TableStyles = @"<style>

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
    
</style>";

        /// <summary>
        /// Applied to both name lines of an agency cell, so each line stays on one row and is cut
        /// with an ellipsis instead of wrapping inside the 40px-high container.
        /// </summary>
        private const string AgencyNameStyle = "width:100%; padding-left: 10px; white-space: nowrap; overflow: hidden; text-overflow: ellipsis;";

        [Inject]
        private IHttpFeatureFlagService _FeatureFlagService { get; set; }

        /// <summary>
        /// Defaults to false. It stays false until the flag lookup in OnInitializedAsync completes,
        /// so any render that happens before then shows the unflipped order.
        /// </summary>
        private bool _flipAgencyNames;

        /// <summary>
        /// Blazor can render once while this await is pending and renders again when it completes.
        /// The agency name order can therefore change after the first paint.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _flipAgencyNames = await _FeatureFlagService.IsEnabledAsync("CT-383-agency-contracts-label");
        }

        /// <summary>
        /// Sequence numbers are fixed per source position, so Blazor's diff can match frames
        /// between renders. They must stay constants and must not be computed at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BusinessBuilderGrid<ContractStatus>>(0);
            builder.AddAttribute(1, "Items", FilteredContracts);
            // Creating the callback with this as receiver makes the component re-render after
            // RowClickEvent runs.
            builder.AddAttribute(2, "OnRowClick", EventCallback.Factory.Create<ContractStatus>(this, RowClickEvent));
            builder.AddAttribute(3, "CurrentSort", ActiveSort);
            // Only ActivePage is updated here, while InitialPage reads CurrentPage. Changing one
            // of these members does not change the other.
            builder.AddAttribute(4, "OnPageChange", EventCallback.Factory.Create<int>(this, currentPage => { ActivePage = currentPage; }));
            builder.AddAttribute(5, "InitialPage", CurrentPage);
            // Fixed page size, so for example 45 filtered contracts become pages of 20, 20 and 5.
            builder.AddAttribute(6, "RowsPerPage", 20);
            builder.AddAttribute(7, "Header", new RenderFragment(RenderHeader));
            // The cast gives the grid a per-item template. The grid calls it once per
            // ContractStatus on the page, and RenderRow then writes that record's cells.
            builder.AddAttribute(82, "Rows", (RenderFragment<ContractStatus>)(context => rowBuilder => RenderRow(rowBuilder, context)));
            builder.CloseComponent();
            // The style block is added as raw markup after the grid closes. It is part of every
            // render of this component, not injected once globally.
            builder.AddMarkupContent(171, "\n\n");
            builder.AddMarkupContent(172, TableStyles);
        }

        /// <summary>
        /// Each header pairs a display label with a key selector that the sortable column hands to
        /// the grid. Column order here must match the cell order in RenderRow, or headers and data
        /// line up wrongly.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BusinessBuilderTh>(8);
            builder.AddAttribute(9, "ChildContent", SortableColumn("Agent Name", x => x.AgentName, Text("Agent Name")));
            builder.CloseComponent();

            builder.OpenComponent<BusinessBuilderTh>(17);
            builder.AddAttribute(18, "ChildContent", SortableColumn("Carrier", x => x.CarrierName, Text("Carrier")));
            builder.CloseComponent();

            builder.OpenComponent<BusinessBuilderTh>(26);
            builder.AddAttribute(27, "ChildContent", SortableColumn("Agent Number", x => x.AgentNumber, Text("Agent Number")));
            builder.CloseComponent();

            builder.OpenComponent<BusinessBuilderTh>(35);
            builder.AddAttribute(36, "ChildContent", SortableColumn("Level", x => x.Level, Text("Level")));
            builder.CloseComponent();

            builder.OpenComponent<BusinessBuilderTh>(44);
            builder.AddAttribute(45, "ChildContent", SortableColumn("LOB", x => x.LineOfBusiness, Text("LOB")));
            builder.CloseComponent();

            builder.OpenComponent<BusinessBuilderTh>(53);
            builder.AddAttribute(54, "ChildContent", SortableColumn("Immediate Upline", x => x.ImmediateUpline, Text("Immediate Upline")));
            builder.CloseComponent();

            builder.OpenComponent<BusinessBuilderTh>(62);
            builder.AddAttribute(63, "ChildContent", SortableColumn("Status", x => x.CurrentStatus.Name, Text("Status")));
            builder.CloseComponent();

            builder.OpenComponent<BusinessBuilderTh>(71);
            // The selector yields null when TerminatedDate has no value. Contracts without a date
            // are therefore compared as null by whatever ordering the sortable column applies.
            builder.AddAttribute(72, "ChildContent", SortableColumn("Terminated Date", x => x.TerminatedDate?.Date, TerminatedDateHeader));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a fragment instead of rendering directly, so the same wrapper can be nested as
        /// ChildContent of each header cell. Its sequence numbers start again at 0 because each
        /// fragment has its own frame scope.
        /// </summary>
        private RenderFragment SortableColumn(string columnHeader, Func<ContractStatus, object> sortBy, RenderFragment content) => builder =>
        {
            builder.OpenComponent<BusinessBuilderSortableColumn<ContractStatus>>(0);
            builder.AddAttribute(1, "SortBy", sortBy);
            builder.AddAttribute(2, "ColumnHeader", columnHeader);
            // Every column shares this handler. Clicking any header replaces ActiveSort, and that
            // value is fed back to the grid as CurrentSort on the next render.
            builder.AddAttribute(3, "OnSortChange", EventCallback.Factory.Create<GridSort>(this, sort => { ActiveSort = sort; }));
            builder.AddAttribute(4, "ChildContent", content);
            builder.CloseComponent();
        };

        /// <summary>
        /// Static because it captures only the string. AddContent text is HTML-encoded, unlike the
        /// markup in TerminatedDateHeader.
        /// </summary>
        private static RenderFragment Text(string text) => builder => builder.AddContent(0, text);

        private void TerminatedDateHeader(RenderTreeBuilder builder)
        {
            // Added as markup, not text, so the non-breaking space entity keeps the tooltip icon
            // visually separated from the label.
            builder.AddMarkupContent(0, "Terminated Date&nbsp");
            builder.OpenComponent<BusinessBuilderTooltip>(1);
            builder.AddAttribute(2, "ChildContent", Text("Date of contract termination. This date is provided by the Carrier as the termination date."));
            builder.CloseComponent();
        }

        /// <summary>
        /// Called once per record by the grid's Rows template. The ColumnHeader values repeat the
        /// header labels and are passed to each cell component alongside its content.
        /// </summary>
        private void RenderRow(RenderTreeBuilder builder, ContractStatus context)
        {
            builder.OpenComponent<StyledBusinessBuilderTd>(83);
            builder.AddAttribute(84, "ColumnHeader", "Agent Name");
            // Only the Agent Name and Carrier cells get this class. The other cells are rendered
            // without it.
            builder.AddAttribute(85, "Class", "table-remove-label");
            builder.AddAttribute(86, "ChildContent", (RenderFragment)(cell => RenderAgentName(cell, context)));
            builder.CloseComponent();

            builder.OpenComponent<StyledBusinessBuilderTd>(117);
            builder.AddAttribute(118, "ColumnHeader", "Carrier");
            builder.AddAttribute(119, "Class", "table-remove-label");
            builder.AddAttribute(120, "ChildContent", (RenderFragment)(cell => RenderCarrier(cell, context)));
            builder.CloseComponent();

            builder.OpenComponent<StyledBusinessBuilderTd>(135);
            builder.AddAttribute(136, "ColumnHeader", "Agent Number");
            builder.AddAttribute(137, "ChildContent", (RenderFragment)(cell => cell.AddContent(138, context.AgentNumber)));
            builder.CloseComponent();

            builder.OpenComponent<StyledBusinessBuilderTd>(140);
            builder.AddAttribute(141, "ColumnHeader", "Level");
            builder.AddAttribute(142, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(143, "span");
                cell.AddAttribute(144, "style", "height: 40px; max-height: 40px; white-space: nowrap;");
                cell.AddContent(145, context.Level);
                cell.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<StyledBusinessBuilderTd>(147);
            builder.AddAttribute(148, "ColumnHeader", "LOB");
            builder.AddAttribute(149, "ChildContent", (RenderFragment)(cell => cell.AddContent(150, context.LineOfBusiness)));
            builder.CloseComponent();

            builder.OpenComponent<StyledBusinessBuilderTd>(152);
            builder.AddAttribute(153, "ColumnHeader", "Immediate Upline");
            builder.AddAttribute(154, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(155, "span");
                cell.AddAttribute(156, "class", "Immediate-Upline-Span");
                cell.AddContent(157, context.ImmediateUpline);
                cell.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<StyledBusinessBuilderTd>(159);
            builder.AddAttribute(160, "ColumnHeader", "Status");
            builder.AddAttribute(161, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<ContractStatusDisplay>(162);
                // The status variant is always Inactive for this table, whatever the record holds.
                // Only the displayed text comes from CurrentStatus.Name.
                cell.AddAttribute(163, "DerivedContractStatus", DerivedContractStatus.Inactive);
                cell.AddAttribute(164, "StatusText", context.CurrentStatus.Name);
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<StyledBusinessBuilderTd>(166);
            builder.AddAttribute(167, "ColumnHeader", "Terminated Date");
            builder.AddAttribute(168, "ChildContent", (RenderFragment)(cell =>
            {
                // Both a missing date and a default DateTime.MinValue leave the cell empty. For
                // example, a record whose date is 01/01/0001 shows nothing instead of that date.
                if (context.TerminatedDate.HasValue && context.TerminatedDate.Value.Date != DateTime.MinValue)
                {
                    // ToShortDateString follows the current culture, so the same date may appear
                    // as 3/5/2024 or 05/03/2024 depending on the browser's culture.
                    cell.AddContent(169, context.TerminatedDate.Value.Date.ToShortDateString());
                }
            }));
            builder.CloseComponent();

            // Emitted after the last cell of each record, adding bottom padding once per row
            // inside the grid's row template.
            builder.AddMarkupContent(170, "<div class=\"pb-3\"></div>");
        }

        /// <summary>
        /// The cell has three shapes chosen from ContractedAs. Agent gets an icon plus the name on
        /// one line. Agency gets an icon above two truncated name lines. Any other value gets the
        /// plain agent name with no icon.
        /// </summary>
        private void RenderAgentName(RenderTreeBuilder builder, ContractStatus context)
        {
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "AgentRow");

            // Compares the Value members, not the objects, so a record matches Agent or Agency
            // whenever its Value equals that of the static instance.
            var contractedAs = context.ContractedAs.Value;
            if (contractedAs == ContractedAs.Agent.Value)
            {
                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "AgentNameAlignment");
                builder.OpenComponent<ContractedAsIcon>(91);
                builder.AddAttribute(92, "ContractedAs", context.ContractedAs);
                builder.CloseComponent();
                builder.OpenElement(94, "span");
                builder.AddAttribute(95, "style", "padding-left: 10px;");
                builder.AddContent(96, context.AgentName);
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (contractedAs == ContractedAs.Agency.Value)
            {
                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "style", "height: 40px; overflow: hidden; white-space: normal;");
                builder.OpenElement(99, "div");
                builder.OpenComponent<ContractedAsIcon>(100);
                builder.AddAttribute(101, "ContractedAs", context.ContractedAs);
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(103, "div");
                builder.AddAttribute(104, "class", "AgentRowTruncate");
                builder.OpenElement(105, "span");
                builder.AddAttribute(106, "style", AgencyNameStyle);
                // With the flag off, the first line is AgentName and the second is
                // "(ContractedAsName)". With it on, the two are swapped, giving ContractedAsName
                // first and "(AgentName)" second.
                builder.AddContent(107, _flipAgencyNames ? context.ContractedAsName : context.AgentName);
                builder.CloseElement();
                builder.OpenElement(109, "span");
                builder.AddAttribute(110, "style", AgencyNameStyle);
                // The parentheses are separate content frames, so a null name renders as "()" and
                // not as an empty line.
                builder.AddContent(111, "(");
                builder.AddContent(112, _flipAgencyNames ? context.AgentName : context.ContractedAsName);
                builder.AddContent(113, ")");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(114, "span");
                builder.AddContent(115, context.AgentName);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Static because it reads only the record. The logo and the carrier name sit side by side
        /// in a fixed 200px flex row defined in TableStyles.
        /// </summary>
        private static void RenderCarrier(RenderTreeBuilder builder, ContractStatus context)
        {
            builder.OpenElement(121, "div");
            builder.AddAttribute(122, "class", "carrierRow");
            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "carrierLogo");
            builder.OpenElement(125, "img");
            builder.AddAttribute(126, "id", "carrierLogoImage");
            builder.AddAttribute(127, "class", "carrierImg");
            // The alt text is built from the carrier name, so it becomes " Logo Image" when
            // CarrierName is null or empty.
            builder.AddAttribute(128, "alt", context.CarrierName + " Logo Image");
            builder.AddAttribute(129, "src", context.CarrierLogoUri);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "carrierName");
            builder.AddContent(133, context.CarrierName);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
#pragma warning restore 1591
