/*
 * Renders a mobile grid of recently inactive contract rows by building the render tree in code
 * rather than markup. BuildRenderTree sets up one BusinessBuilderGrid from the inherited
 * FilteredContracts, row-click handler and starting page, and passes it static builders for the
 * header and for each row. Each row is a stack of labelled cells built through AddCell. The Agent
 * Name and Carrier cells have their own builders, and the Status cell always uses the Inactive
 * display. A raw style block rendered after the grid defines the classes those builders use.
 */
using SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind;
using SolsaTec.Client.Services;
using SolsaTec.Shared.Components.DynamicForms.Filters;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables.MobileTables;


[Authorize]
public class RecentlyInactiveTableMobile : RecentlyInactiveTableBase
{
    /// <summary>
    /// Defines the classes set on the cells below and turns table rows into vertical flex columns
    /// for the xs, sm and md table variants. It also clears the :before content of cells marked
    /// table-remove-label.
    /// </summary>
    private const string Styles = @"<style>

    .carrierRow
    {
        clear:both;
        overflow-x: hidden;
        white-space: nowrap;
        width: 100%;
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
        text-align: end;
    }

    td.mud-table-cell.table-remove-label:before{
        content: none;
    }

    .mud-xs-table .mud-table-row{
        max-width: 93vw;
        display: flex;
        flex-direction: column;
    }

    .mud-xs-table .mud-table-row .mud-table-cell{
        justify-content: space-between;
        align-items: center;
    }

    .mud-sm-table .mud-table-row{
        max-width: 93vw;
        display: flex;
        flex-direction: column;
    }

    .mud-sm-table .mud-table-row .mud-table-cell{
        justify-content: space-between;
        align-items: center;
    }

    .mud-md-table .mud-table-row{
        max-width: 93vw;
        display: flex;
        flex-direction: column;
    }

    .mud-md-table .mud-table-row .mud-table-cell{
        justify-content: space-between;
        align-items: center;
    }

    .AgentRow{
        display: flex;
        flex-direction: row;
        height:  40px;
        width: 100%;
        overflow: hidden;
        text-overflow: ellipsis;
    }

    hr {
        display: block;
        height: 1px;
        border: 0;
        border-top: 1px solid #ccc;
        margin: 0 3%;
        padding: 0;
    }
    
</style>";

    /// <summary>
    /// The grid starts at CurrentPage and shows 20 rows per page. The style block is added after
    /// the grid closes, as its sibling rather than its child.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BusinessBuilderGrid<ContractStatus>>(0);
        builder.AddAttribute(1, "Items", (IEnumerable<ContractStatus>)FilteredContracts);
        builder.AddAttribute(2, "OnRowClick", EventCallback.Factory.Create<ContractStatus>(this, RowClickEvent));
        // Only records the page the grid reports into the inherited ActivePage; nothing is
        // re-rendered or refetched here.
        builder.AddAttribute(3, "OnPageChange", EventCallback.Factory.Create<int>(this, currentPage =>
        {
            ActivePage = currentPage;
        }));
        builder.AddAttribute(4, "InitialPage", CurrentPage);
        builder.AddAttribute(5, "RowsPerPage", 20);
        builder.AddAttribute(6, "Header", (RenderFragment)BuildHeader);
        // Wraps BuildRow as a per-item template: the grid supplies each ContractStatus and
        // receives a fragment that renders that row's cells.
        builder.AddAttribute(7, "Rows", (RenderFragment<ContractStatus>)(context => rowBuilder => BuildRow(rowBuilder, context)));
        builder.CloseComponent();
        builder.AddMarkupContent(8, Styles);
    }

    /// <summary>
    /// Headers are added in the same order as the cells in BuildRow, eight in all, so each column
    /// header lines up with its row cell.
    /// </summary>
    private static void BuildHeader(RenderTreeBuilder builder)
    {
        AddHeaderCell(builder, "Agent Name");
        AddHeaderCell(builder, "Carrier");
        AddHeaderCell(builder, "Agent Number");
        AddHeaderCell(builder, "Level");
        AddHeaderCell(builder, "LOB");
        AddHeaderCell(builder, "Immediate Upline");
        AddHeaderCell(builder, "Status");

        // The last header is built by hand instead of through AddHeaderCell because a tooltip
        // follows the title. The &nbsp markup keeps a space between the title and the tooltip.
        builder.OpenComponent<BusinessBuilderTh>(10);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(12, "Terminated Date&nbsp");
            content.OpenComponent<BusinessBuilderTooltip>(13);
            content.AddAttribute(14, "ChildContent", (RenderFragment)(tooltip =>
                tooltip.AddContent(15, "Date of contract termination. This date is provided by the Carrier as the termination date.")));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The title is added as text content, so it is encoded rather than parsed as markup.
    /// </summary>
    private static void AddHeaderCell(RenderTreeBuilder builder, string title)
    {
        builder.OpenComponent<BusinessBuilderTh>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(2, title)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Cells follow the header order, with an hr after Agent Name and Carrier and a padding div at
    /// the end. Only those first two cells get the table-remove-label class.
    /// </summary>
    private static void BuildRow(RenderTreeBuilder builder, ContractStatus context)
    {
        AddCell(builder, "Agent Name", "table-remove-label", cell => BuildAgentName(cell, context));
        AddCell(builder, "Carrier", "table-remove-label", cell => BuildCarrier(cell, context));
        builder.AddMarkupContent(20, "<hr>");
        AddCell(builder, "Agent Number", null, cell => cell.AddContent(0, context.AgentNumber));
        AddCell(builder, "Level", null, cell =>
        {
            cell.OpenElement(0, "span");
            cell.AddAttribute(1, "style", "height: 40px; max-height: 40px; white-space: nowrap;");
            cell.AddContent(2, context.Level);
            cell.CloseElement();
        });
        AddCell(builder, "LOB", null, cell => cell.AddContent(0, context.LineOfBusiness));
        AddCell(builder, "Immediate Upline", null, cell =>
        {
            cell.OpenElement(0, "span");
            cell.AddAttribute(1, "class", "Immediate-Upline-Span");
            cell.AddContent(2, context.ImmediateUpline);
            cell.CloseElement();
        });
        // Every row renders DerivedContractStatus.Inactive regardless of its actual status; only
        // the text shown comes from CurrentStatus.Name.
        AddCell(builder, "Status", null, cell =>
        {
            cell.OpenComponent<ContractStatusDisplay>(0);
            cell.AddAttribute(1, "DerivedContractStatus", DerivedContractStatus.Inactive);
            cell.AddAttribute(2, "StatusText", context.CurrentStatus.Name);
            cell.CloseComponent();
        });
        // The cell stays empty when TerminatedDate is null or its date part is DateTime.MinValue.
        // Otherwise only the date part is shown in short form, so a termination at 3:15 PM appears
        // as just that day.
        AddCell(builder, "Terminated Date", null, cell =>
        {
            var terminatedDate = context.TerminatedDate?.Date;
            if (terminatedDate.HasValue && terminatedDate.Value != DateTime.MinValue)
            {
                cell.AddContent(0, terminatedDate.Value.ToShortDateString());
            }
        });
        builder.AddMarkupContent(21, "<div class=\"pb-3\"></div>");
    }

    /// <summary>
    /// Class is set only when cssClass is not null, so passing null leaves the component's own
    /// Class value in place.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, string columnHeader, string cssClass, RenderFragment content)
    {
        builder.OpenComponent<StyledBusinessBuilderTd>(0);
        builder.AddAttribute(1, "ColumnHeader", columnHeader);
        if (cssClass != null)
        {
            builder.AddAttribute(2, "Class", cssClass);
        }
        builder.AddAttribute(3, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// The layout depends on the ContractedAs value. Agent gives the icon and name on one line.
    /// Agency adds a second line with ContractedAsName in parentheses, e.g. "(North Office)". Any
    /// other value gives the bare name with no icon. All three sit inside an AgentRow div.
    /// </summary>
    private static void BuildAgentName(RenderTreeBuilder cell, ContractStatus context)
    {
        cell.OpenElement(0, "div");
        cell.AddAttribute(1, "class", "AgentRow");

        var contractedAs = context.ContractedAs.Value;
        if (contractedAs == ContractedAs.Agent.Value)
        {
            cell.OpenComponent<ContractedAsIcon>(2);
            cell.AddAttribute(3, "ContractedAs", context.ContractedAs);
            cell.CloseComponent();
            cell.OpenElement(4, "span");
            cell.AddAttribute(5, "style", "padding-left: 10px");
            cell.AddContent(6, context.AgentName);
            cell.CloseElement();
        }
        else if (contractedAs == ContractedAs.Agency.Value)
        {
            cell.OpenElement(7, "div");
            cell.AddAttribute(8, "style", "height: 40px; overflow: hidden; white-space: normal; width: 100%;");

            cell.OpenElement(9, "div");
            cell.OpenComponent<ContractedAsIcon>(10);
            cell.AddAttribute(11, "ContractedAs", context.ContractedAs);
            cell.CloseComponent();
            cell.OpenElement(12, "span");
            cell.AddAttribute(13, "style", "padding-left: 10px;");
            cell.AddContent(14, context.AgentName);
            cell.CloseElement();
            cell.CloseElement();

            cell.OpenElement(15, "div");
            cell.OpenElement(16, "span");
            cell.AddAttribute(17, "style", "padding-left: 10px;");
            cell.AddContent(18, $"({context.ContractedAsName})");
            cell.CloseElement();
            cell.CloseElement();

            cell.CloseElement();
        }
        else
        {
            cell.OpenElement(19, "span");
            cell.AddContent(20, context.AgentName);
            cell.CloseElement();
        }

        cell.CloseElement();
    }

    /// <summary>
    /// The logo image and the carrier name sit side by side inside a carrierRow div. The alt text
    /// is CarrierName followed by " Logo Image", so a null CarrierName leaves just " Logo Image".
    /// </summary>
    private static void BuildCarrier(RenderTreeBuilder cell, ContractStatus context)
    {
        cell.OpenElement(0, "div");
        cell.AddAttribute(1, "class", "carrierRow");

        cell.OpenElement(2, "div");
        cell.AddAttribute(3, "class", "carrierLogo");
        cell.OpenElement(4, "img");
        cell.AddAttribute(5, "id", "carrierLogoImage");
        cell.AddAttribute(6, "class", "carrierImg");
        cell.AddAttribute(7, "alt", context.CarrierName + " Logo Image");
        cell.AddAttribute(8, "src", context.CarrierLogoUri);
        cell.CloseElement();
        cell.CloseElement();

        cell.OpenElement(9, "div");
        cell.AddAttribute(10, "class", "carrierName");
        cell.AddContent(11, context.CarrierName);
        cell.CloseElement();

        cell.CloseElement();
    }
}
