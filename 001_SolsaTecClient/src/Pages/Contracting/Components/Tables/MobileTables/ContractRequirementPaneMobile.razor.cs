/*
 * Renders the contract requirements as a mobile table, with one stacked card per requirement. When
 * the base class reports it is still loading, only a loading indicator is shown. Otherwise the
 * grid receives the filtered requirements, a header fragment and a per-row fragment. The header
 * and each row apply the same comments feature-flag rule, so the Comments header and the Comments
 * cells appear or disappear together. Data loading, status mapping, dialogs and action handling
 * come from the base class; this class only builds the render tree.
 */
using System;
using System.Threading.Tasks;
using SolsaTec.Client.EventArgs;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.General;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables.MobileTables;

[Authorize]
public class ContractRequirementPaneMobile : BaseTableCodeBehind.ContractRequirementPaneBase
{
    /// <summary>
    /// Flag name passed to both feature-flag components. The header and the rows must use this same
    /// name, or the Comments column could appear in one without the other.
    /// </summary>
    private const string CommentsFeatureFlag = "CT-445-Contracting-Comments-Site-Setting";

    /// <summary>
    /// Styles emitted as raw markup with the component. The requirement-status-* classes colour the
    /// status badge. The cell-button class truncates long instruction text with an ellipsis. The
    /// mud-xs-table rules turn each row into a vertical column no wider than 93vw.
    /// </summary>
    private const string Styles = @"<style>
    .requirement-status
    {
        padding:2px 6px;
        border-radius: 2px;
        font-size: 10px;
        color: #fff;
        text-transform: uppercase;
        font-family: Montserrat, sans-serif;
        font-style: normal;
        font-weight: 700;
        line-height: 16px;
        letter-spacing: -0.084px;
    }
    
    .requirement-status span
    {
        display: table;
        margin: 0 auto;
        
    }
    
    .requirement-status-complete
    {
        background: linear-gradient(0deg, #1C8B20 0%, #1C8B20 100%), #1C8B20;    
    }
    
    .requirement-status-actionneeded
    {
        background-color:#C82027;
    }
    
    .requirement-status-inprogress
    {
        background-color:#FC8F0F;
    }
    
    .cell-button
    {
        background-color: inherit;
        width: 100%;
        cursor: pointer;
        justify-content: right;
        text-decoration: underline;
        white-space: nowrap;
        overflow: hidden;
        text-overflow: ellipsis;
        text-wrap: pretty;
        text-align: right;
    }

    .comment-cell-button
    {
        background-color: inherit;
        width: 100%;
        cursor: pointer;
        justify-content: right;
        white-space: nowrap;
        overflow: hidden;
        text-overflow: ellipsis;
    }
    
    .comment-icon{
        fill: #667085 !important;
        margin: auto;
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
    
    .text-right-align{
        text-align: end;
    }
    
</style>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Loading comes from the base class. The grid is built only once it is false, so it never
        // renders against data that is still being fetched.
        if (!Loading)
        {
            builder.OpenElement(0, "div");
            builder.OpenComponent<BusinessBuilderGrid<ContractRequirement>>(1);
            builder.AddAttribute(2, "Items", FilteredRequirements);
            builder.AddAttribute(3, "Header", (RenderFragment)BuildHeader);
            // Each grid item is turned into a fragment that hands the grid's builder and that
            // requirement to BuildRow.
            builder.AddAttribute(4, "Rows", (RenderFragment<ContractRequirement>)(requirement => rowBuilder => BuildRow(rowBuilder, requirement)));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<BusinesBuilderLoadingIndicator>(5);
            builder.CloseComponent();
        }
        // Added after the if/else, so the style block is present both while loading and after.
        builder.AddMarkupContent(6, Styles);
    }

    /// <summary>
    /// The sequence numbers in this builder step by two around AddHeaderCell, because each call
    /// uses two of them. The calls with 0, 2, 4 and 6 occupy 0 to 7, so the feature-flag component
    /// starts at 8.
    /// </summary>
    private void BuildHeader(RenderTreeBuilder builder)
    {
        AddHeaderCell(builder, 0, "Required Information");
        AddHeaderCell(builder, 2, "Status");
        AddHeaderCell(builder, 4, "Instructions");
        AddHeaderCell(builder, 6, "Actions");

        builder.OpenComponent<BusinessBuilderFeatureFlag>(8);
        builder.AddAttribute(9, "RequiredFlag", CommentsFeatureFlag);
        // When the flag is on, the Comments header also depends on the base class's CommentsOn.
        // When the flag is off, the header is always shown. BuildRow must apply the same rule so
        // the column counts match.
        builder.AddAttribute(10, "FlagIsOn", (RenderFragment)(flagOn =>
        {
            if (CommentsOn)
            {
                AddHeaderCell(flagOn, 0, "Comments");
            }
        }));
        builder.AddAttribute(11, "FlagIsOff", (RenderFragment)(flagOff => AddHeaderCell(flagOff, 0, "Comments")));
        builder.CloseComponent();

        builder.OpenComponent<BusinessBuilderTh>(12);
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
        {
            // The literal text is followed by the tooltip component, so the tooltip sits beside
            // the word Date in the same header cell.
            content.AddMarkupContent(0, "Date&nbsp;\n");
            content.OpenComponent<BusinessBuilderTooltip>(1);
            content.AddAttribute(2, "ChildContent", (RenderFragment)(tooltip =>
                tooltip.AddContent(0, "If in-progress, this reflects the date the Requirement was added. If complete, this is the date the Requirement was fulfilled.")));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence for the header component and sequence + 1 for its content attribute, so
    /// callers in one builder must leave a gap of at least two between calls.
    /// </summary>
    private static void AddHeaderCell(RenderTreeBuilder builder, int sequence, string title)
    {
        builder.OpenComponent<BusinessBuilderTh>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(content => content.AddContent(0, title)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Every cell passes a ColumnHeader, which labels the value in the stacked mobile layout. The
    /// cells are emitted in the same order as the headers from BuildHeader.
    /// </summary>
    private void BuildRow(RenderTreeBuilder builder, ContractRequirement requirement)
    {
        builder.OpenComponent<BusinessBuilderTd>(0);
        builder.AddAttribute(1, "ColumnHeader", "Required Information");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenElement(0, "span");
            cell.AddAttribute(1, "class", "text-right-align");
            cell.AddContent(2, requirement.Item);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<BusinessBuilderTd>(3);
        builder.AddAttribute(4, "ColumnHeader", "Status");
        // GetStatusIcon from the base class turns the derived status into the cell's content.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, GetStatusIcon(requirement.DerivedRequirementStatus))));
        builder.CloseComponent();

        builder.OpenComponent<BusinessBuilderTd>(6);
        builder.AddAttribute(7, "ColumnHeader", "Instructions");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<BusinessBuilderButton>(0);
            // Clicking the button opens the instruction dialog with the requirement's
            // DetailLinkNewTab. The button's visible text is DetailPlainText instead.
            cell.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ShowInstructionDialog("Instructions", requirement.DetailLinkNewTab); }));
            cell.AddAttribute(2, "class", "cell-button");
            cell.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, requirement.DetailPlainText)));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<BusinessBuilderTd>(9);
        builder.AddAttribute(10, "ColumnHeader", "Actions");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(cell =>
        {
            // The action button is rendered only when IsActionNeeded accepts the status. Otherwise
            // the cell stays empty but is still emitted, so the row keeps all its cells.
            if (IsActionNeeded(requirement.DerivedRequirementStatus))
            {
                cell.OpenComponent<RequirementActionButton>(0);
                cell.AddAttribute(1, "RequirementId", requirement.RequirementId);
                cell.AddAttribute(2, "ActionType", requirement.Action);
                // Clicks are routed to the base class's RequirementActionButtonClicked, which
                // receives the RequirementActionButtonArgs raised by the button.
                cell.AddAttribute(3, "OnButtonClicked", EventCallback.Factory.Create<RequirementActionButtonArgs>(this, RequirementActionButtonClicked));
                cell.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<BusinessBuilderFeatureFlag>(12);
        builder.AddAttribute(13, "RequiredFlag", CommentsFeatureFlag);
        // Same flag rule as the header: the comment cell needs CommentsOn when the flag is on and
        // is unconditional when it is off.
        builder.AddAttribute(14, "FlagIsOn", (RenderFragment)(flagOn =>
        {
            if (CommentsOn)
            {
                AddCommentCell(flagOn, requirement);
            }
        }));
        builder.AddAttribute(15, "FlagIsOff", (RenderFragment)(flagOff => AddCommentCell(flagOff, requirement)));
        builder.CloseComponent();

        builder.OpenComponent<BusinessBuilderTd>(16);
        builder.AddAttribute(17, "ColumnHeader", "Date");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(cell =>
            cell.AddContent(0, requirement.LastModified.GetValueOrDefault().Date.ToShortDateString())));
        builder.CloseComponent();
    }

    /// <summary>
    /// Takes a builder that belongs to a feature-flag fragment, so its sequence numbers start at 0
    /// independently of BuildRow's.
    /// </summary>
    private void AddCommentCell(RenderTreeBuilder builder, ContractRequirement requirement)
    {
        builder.OpenComponent<BusinessBuilderTd>(0);
        builder.AddAttribute(1, "ColumnHeader", "Comments");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenElement(0, "button");
            // A plain HTML button with a Func<Task> handler. Clicking it opens the Comment History
            // dialog with the requirement's comments and id.
            cell.AddAttribute(1, "onclick", (Func<Task>)(() => ShowCommentDialog("Comment History", requirement.Comments, requirement.RequirementId)));
            cell.AddAttribute(2, "class", "comment-cell-button");
            // ShowCommentOrIcon from the base class decides the button's content from the
            // comments.
            cell.AddContent(3, ShowCommentOrIcon(requirement.Comments));
            cell.CloseElement();
        }));
        builder.CloseComponent();
    }
}
