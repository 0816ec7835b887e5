/*
 * Renders the phone-sized table of active contracts by building the Blazor render tree in code
 * rather than from markup. The filtered contracts from the base class go to a BusinessBuilderGrid,
 * along with a header fragment from BuildHeader and a per-row fragment from BuildRow. A raw style
 * block is appended after the grid. Page changes are written back to ActivePage, the grid starts
 * on CurrentPage, and row clicks go to RowClickEvent. Every sequence number is a fixed literal, so
 * frames stay matched across renders; the helpers derive theirs by offset from the start value
 * they are given.
 */
using SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind;
using SolsaTec.Client.Services;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Extensions;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables.MobileTables;

[Authorize]
public class ActiveContractsTableMobile : ActiveContractsTableBase
{
    [Inject]
    IContractingNavService ContractingNavService { get; set; }

    /// <summary>
    /// Emitted as a plain style element, so these rules apply to the whole page and not only to
    /// this component. The class names must match those set in BuildRow. The mud-xs/sm/md-table
    /// rules stack each row's cells in a column capped at 93vw. The table-remove-label rule empties
    /// the ::before content of the Agent Name and Carrier cells.
    /// </summary>
    private const string TableStyles = "<style>\n\n    .carrierRow\n    {\n        clear:both;\n        overflow-x: hidden;\n        white-space: nowrap;\n        display: flex;\n        width: 100%;\n    }\n\n    .carrierLogo\n    {\n        float:left;\n        max-height:100%;\n        max-width:40px;\n        min-width:40px;\n    }\n\n    .carrierImg\n    {\n        width:100%;\n        height:100%;\n    }\n\n    .carrierName\n    {\n        float:left;\n        vertical-align: middle;\n        display: flex;\n        height: 40px;\n        padding: 0 0 0 10px;\n        overflow: hidden;\n        white-space: normal;\n        text-overflow: ellipsis;\n    }\n\n    .Immediate-Upline-Span\n    {\n        height: 40px;\n        overflow: hidden;\n        white-space: normal;\n        display: flex;\n        align-content: unset;\n        flex-wrap: wrap;\n        text-align: end;\n    }\n\n    td.mud-table-cell.table-remove-label:before{\n        content: none;\n    }\n\n    .mud-xs-table .mud-table-row{\n        max-width: 93vw;\n        display: flex;\n        flex-direction: column;\n    }\n\n    .mud-xs-table .mud-table-row .mud-table-cell{\n        justify-content: space-between;\n        align-items: center;\n    }\n\n    .mud-sm-table .mud-table-row{\n        max-width: 93vw;\n        display: flex;\n        flex-direction: column;\n    }\n\n    .mud-sm-table .mud-table-row .mud-table-cell{\n        justify-content: space-between;\n        align-items: center;\n    }\n\n    .mud-md-table .mud-table-row{\n        max-width: 93vw;\n        display: flex;\n        flex-direction: column;\n    }\n\n    .mud-md-table .mud-table-row .mud-table-cell{\n        justify-content: space-between;\n        align-items: center;\n    }\n\n    .AgentRow{\n        display: flex;\n        flex-direction: row;\n        height:  40px;\n        width: 100%;\n        overflow: hidden;\n        text-overflow: ellipsis;\n    }\n\n    hr {\n        display: block;\n        height: 1px;\n        border: 0;\n        border-top: 1px solid #ccc;\n        margin: 0 3%;\n        padding: 0;\n    }\n\n</style>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BusinessBuilderGrid<ContractStatus>>(0);
        // The grid's Items parameter is assigned by name, so the value must be typed as the grid's
        // IEnumerable<ContractStatus> or parameter setting fails at runtime.
        builder.AddAttribute(1, "Items", (IEnumerable<ContractStatus>)FilteredContracts);
        builder.AddAttribute(2, "OnRowClick", EventCallback.Factory.Create<ContractStatus>(this, RowClickEvent));
        // Creating the callback with this as receiver makes the component re-render after
        // ActivePage is updated.
        builder.AddAttribute(3, "OnPageChange", EventCallback.Factory.Create<int>(this, (int currentPage) =>
        {
            ActivePage = currentPage;
        }));
        // The starting page is read from CurrentPage at each render, while page changes write
        // ActivePage; the two are separate inherited members.
        builder.AddAttribute(4, "InitialPage", CurrentPage);
        builder.AddAttribute(5, "RowsPerPage", 20);
        builder.AddAttribute(6, "Header", (RenderFragment)BuildHeader);
        // The outer lambda receives the row's contract and the inner one receives the row's
        // builder (named rows), which BuildRow fills. Sequence 44 follows the header's last
        // number, 43.
        builder.AddAttribute(44, "Rows", (RenderFragment<ContractStatus>)(context => rows => BuildRow(rows, context)));
        builder.CloseComponent();
        // Numbers 130 and 131 sit above the 45–129 range used inside rows.
        builder.AddMarkupContent(130, "\n\n");
        builder.AddMarkupContent(131, TableStyles);
    }

    /// <summary>
    /// Uses three sequence numbers: sequence, sequence+1 and sequence+2. Callers place their
    /// whitespace markup at sequence+3 and start the next cell at sequence+4. The title goes in as
    /// raw markup, not encoded text, which is why the callers can embed whitespace and entities.
    /// </summary>
    private static void AddHeaderCell(RenderTreeBuilder builder, int sequence, string title)
    {
        builder.OpenComponent<BusinessBuilderTh>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(sequence + 2, title)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses six numbers, sequence through sequence+5. For example, a start of 31 spans 31–36, so
    /// the caller's whitespace comes at 37 and the next cell starts at 38. The tooltip component is
    /// nested inside the header cell, after the title.
    /// </summary>
    private static void AddHeaderCellWithTooltip(RenderTreeBuilder builder, int sequence, string title, string tooltip)
    {
        builder.OpenComponent<BusinessBuilderTh>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(sequence + 2, title);
            content.OpenComponent<BusinessBuilderTooltip>(sequence + 3);
            content.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(tip => tip.AddMarkupContent(sequence + 5, tooltip)));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildHeader(RenderTreeBuilder header)
    {
        // Starts at 7 because 0–6 belong to the grid attributes. Each plain cell uses four
        // numbers, including the whitespace that follows it: 7–10, 11–14 and so on up to 27–30.
        AddHeaderCell(header, 7, "\n            Agent Name\n        ");
        header.AddMarkupContent(10, "\n        ");
        AddHeaderCell(header, 11, "\n            Carrier\n        ");
        header.AddMarkupContent(14, "\n        ");
        AddHeaderCell(header, 15, "\n            Agent Number\n        ");
        header.AddMarkupContent(18, "\n        ");
        AddHeaderCell(header, 19, "\n            Level\n        ");
        header.AddMarkupContent(22, "\n        ");
        AddHeaderCell(header, 23, "\n            LOB\n        ");
        header.AddMarkupContent(26, "\n        ");
        AddHeaderCell(header, 27, "\n            Immediate Upline\n        ");
        header.AddMarkupContent(30, "\n        ");
        // Title and tooltip are raw markup, so &nbsp; renders as a non-breaking space between the
        // title and the tooltip.
        AddHeaderCellWithTooltip(header, 31, "\n            Status&nbsp;\n            ",
            "\n                Just In Time contracts refer to those where contracting paperwork is submitted and the appointment is active upon new business submission.\n            ");
        header.AddMarkupContent(37, "\n        ");
        // This cell spans 38–43, the last numbers the header uses.
        AddHeaderCellWithTooltip(header, 38, "\n            Effective Date&nbsp;\n            ",
            "\n                Date of contract activation. This date is provided by the Carrier as the effective date.\n            ");
    }

    /// <summary>
    /// Builds one contract's cells in a fixed order. Each branch and cell keeps its own sequence
    /// range so diffing never confuses frames from different branches.
    /// </summary>
    private void BuildRow(RenderTreeBuilder row, ContractStatus context)
    {
        row.OpenComponent<StyledBusinessBuilderTd>(45);
        row.AddAttribute(46, "ColumnHeader", "Agent Name");
        row.AddAttribute(47, "Class", "table-remove-label");
        row.AddAttribute(48, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenElement(49, "div");
            cell.AddAttribute(50, "class", "AgentRow");
            // Compares the Value of the ContractedAs object. A null ContractedAs gives null here,
            // which matches neither case and falls through to the plain name.
            var contractedAs = context.ContractedAs?.Value;
            if (contractedAs == ContractedAs.Agent.Value)
            {
                // Agent case: icon and name sit side by side in the single-line flex AgentRow.
                cell.OpenComponent<ContractedAsIcon>(51);
                cell.AddAttribute(52, "ContractedAs", context.ContractedAs);
                cell.CloseComponent();
                cell.AddMarkupContent(53, "\n                    ");
                cell.OpenElement(54, "span");
                cell.AddAttribute(55, "style", "padding-left: 10px");
                cell.AddContent(56, context.AgentName);
                cell.CloseElement();
            }
            else if (contractedAs == ContractedAs.Agency.Value)
            {
                // Agency case: two lines in a 40px box with overflow hidden. The first line holds
                // the icon and agent name, the second the agency name in parentheses, so anything
                // past 40px is clipped.
                cell.OpenElement(57, "div");
                cell.AddAttribute(58, "style", "height: 40px; overflow: hidden; white-space: normal;width: 100%;");
                cell.OpenElement(59, "div");
                cell.OpenComponent<ContractedAsIcon>(60);
                cell.AddAttribute(61, "ContractedAs", context.ContractedAs);
                cell.CloseComponent();
                cell.AddMarkupContent(62, "\n                            ");
                cell.OpenElement(63, "span");
                cell.AddAttribute(64, "style", "padding-left: 10px;");
                cell.AddContent(65, context.AgentName);
                cell.CloseElement();
                cell.CloseElement();
                cell.AddMarkupContent(66, "\n                        ");
                cell.OpenElement(67, "div");
                cell.OpenElement(68, "span");
                cell.AddAttribute(69, "style", "padding-left: 10px;");
                cell.AddContent(70, "(");
                cell.AddContent(71, context.ContractedAsName);
                cell.AddContent(72, ")");
                cell.CloseElement();
                cell.CloseElement();
                cell.CloseElement();
            }
            else
            {
                // Any other value shows the name alone, with no icon.
                cell.OpenElement(73, "span");
                cell.AddContent(74, context.AgentName);
                cell.CloseElement();
            }
            cell.CloseElement();
        }));
        row.CloseComponent();
        row.AddMarkupContent(75, "\n        ");

        row.OpenComponent<StyledBusinessBuilderTd>(76);
        row.AddAttribute(77, "ColumnHeader", "Carrier");
        row.AddAttribute(78, "Class", "table-remove-label");
        row.AddAttribute(79, "ChildContent", (RenderFragment)(cell =>
        {
            // The logo sits in a column fixed at 40px wide, and the name fills the rest of the
            // nowrap flex row.
            cell.OpenElement(80, "div");
            cell.AddAttribute(81, "class", "carrierRow");
            cell.OpenElement(82, "div");
            cell.AddAttribute(83, "class", "carrierLogo");
            cell.OpenElement(84, "img");
            cell.AddAttribute(85, "id", "carrierLogoImage");
            cell.AddAttribute(86, "class", "carrierImg");
            // A null CarrierName concatenates as empty, giving alt text " Logo Image".
            cell.AddAttribute(87, "alt", context.CarrierName + " Logo Image");
            cell.AddAttribute(88, "src", context.CarrierLogoUri);
            cell.CloseElement();
            cell.CloseElement();
            cell.AddMarkupContent(89, "\n                ");
            cell.OpenElement(90, "div");
            cell.AddAttribute(91, "class", "carrierName");
            cell.AddContent(92, context.CarrierName);
            cell.CloseElement();
            cell.CloseElement();
        }));
        row.CloseComponent();
        // Inserts a horizontal rule inside the row, between the carrier cell and the detail cells.
        // The hr rule in TableStyles draws it as a 1px line with 3% side margins.
        row.AddMarkupContent(93, "\n        <hr>\n        ");

        row.OpenComponent<BusinessBuilderTd>(94);
        row.AddAttribute(95, "ColumnHeader", "Agent Number");
        row.AddAttribute(96, "ChildContent", (RenderFragment)(cell => cell.AddContent(97, context.AgentNumber)));
        row.CloseComponent();
        row.AddMarkupContent(98, "\n        ");

        row.OpenComponent<BusinessBuilderTd>(99);
        row.AddAttribute(100, "ColumnHeader", "Level");
        row.AddAttribute(101, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenElement(102, "span");
            // Fixed 40px height and nowrap keep the level on one line.
            cell.AddAttribute(103, "style", "height: 40px; max-height: 40px; white-space: nowrap;");
            cell.AddContent(104, context.Level);
            cell.CloseElement();
        }));
        row.CloseComponent();
        row.AddMarkupContent(105, "\n        ");

        row.OpenComponent<BusinessBuilderTd>(106);
        row.AddAttribute(107, "ColumnHeader", "LOB");
        row.AddAttribute(108, "ChildContent", (RenderFragment)(cell => cell.AddContent(109, context.LineOfBusiness)));
        row.CloseComponent();
        row.AddMarkupContent(110, "\n        ");

        row.OpenComponent<BusinessBuilderTd>(111);
        row.AddAttribute(112, "ColumnHeader", "Immediate Upline");
        row.AddAttribute(113, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenElement(114, "span");
            // The class limits the upline to 40px of wrapped, end-aligned text, so a longer name
            // is clipped.
            cell.AddAttribute(115, "class", "Immediate-Upline-Span");
            cell.AddContent(116, context.ImmediateUpline);
            cell.CloseElement();
        }));
        row.CloseComponent();
        row.AddMarkupContent(117, "\n        ");

        row.OpenComponent<BusinessBuilderTd>(118);
        row.AddAttribute(119, "ColumnHeader", "Status");
        row.AddAttribute(120, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<ContractStatusDisplay>(121);
            // The displayed status kind is always Active for this table, whatever the row holds;
            // only the text comes from the row.
            cell.AddAttribute(122, "DerivedContractStatus", DerivedContractStatus.Active);
            // With no CurrentStatus the text is null.
            cell.AddAttribute(123, "StatusText", context.CurrentStatus?.Name);
            cell.CloseComponent();
        }));
        row.CloseComponent();
        row.AddMarkupContent(124, "\n        ");

        row.OpenComponent<BusinessBuilderTd>(125);
        row.AddAttribute(126, "ColumnHeader", "Effective Date");
        row.AddAttribute(127, "ChildContent", (RenderFragment)(cell =>
        {
            // Leaves the cell empty when the date is missing or equals DateTime.MinValue, so a
            // default 01/01/0001 never shows. Any other date is formatted with ToShortDateString
            // in the current culture.
            if (context.EffectiveDate?.Date != null && context.EffectiveDate?.Date != DateTime.MinValue)
            {
                cell.AddContent(128, context.EffectiveDate?.Date.ToShortDateString());
            }
        }));
        row.CloseComponent();
        // An empty div with the pb-3 spacing class closes every row, leaving bottom space before
        // the next stacked row.
        row.AddMarkupContent(129, "\n        <div class=\"pb-3\"></div>");
    }
}
