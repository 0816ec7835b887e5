/*
 * Renders the contract requirements pane. While Loading is false, it draws a div holding a
 * BusinessBuilderGrid over FilteredRequirements, with a header fragment of column titles (mostly
 * sortable) and a per-row fragment of matching cells. While Loading is true, it draws only a
 * loading indicator. Header columns and row cells are paired by ColumnHeader text and by order, so
 * the two fragments must be edited together to keep columns aligned. Row cells call inherited
 * helpers for status display, dialogs and action checks, and the Comments column depends on a
 * feature flag and CommentsOn.
 */
using SolsaTec.Client.EventArgs;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using SolsaTec.Shared.Components.Grids;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables;

/// <summary>
/// The Authorize attribute marks the component as needing an authorized user wherever the app's
/// authorization routing checks for it.
/// </summary>
[Authorize]
public class ContractRequirementPane: BaseTableCodeBehind.ContractRequirementPaneBase
{
    /// <summary>
    /// The renderer calls this on every render. Each integer passed to a builder call is a sequence
    /// number tied to that call's place in the code, and Blazor's diff matches frames across
    /// renders by it. Numbers must therefore stay unique per call site and must never be computed
    /// at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Loading switches the whole grid off: no part of it, not even the headers, is built until
        // Loading is false.
        if (!Loading)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "BB-Grid-MaxWidth");
            __builder.OpenComponent<SolsaTec.Shared.Components.Grids.BusinessBuilderGrid<SolsaTec.Shared.Models.ContractingModels.ContractRequirement>>(2);
            // TypeCheck only asserts at compile time that FilteredRequirements is an IEnumerable
            // of ContractRequirement. The grid receives that same object, so filtering done in the
            // base shows up on the next render.
            __builder.AddAttribute(3, "Items", RuntimeHelpers.TypeCheck<IEnumerable<SolsaTec.Shared.Models.ContractingModels.ContractRequirement>>(FilteredRequirements));
            __builder.AddAttribute(4, "Header", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<BusinessBuilderTh>(5);
                __builder2.AddAttribute(6, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<BusinessBuilderSortableColumn<ContractRequirement>>(7);
                    // The SortBy delegates return object. Sorting here keys on Item, the same
                    // value the first row cell displays.
                    __builder3.AddAttribute(8, "SortBy", (Func<ContractRequirement, object>)(x => x.Item));
                    __builder3.AddAttribute(9, "ColumnHeader", "Required Information");
                    __builder3.AddAttribute(10, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.AddMarkupContent(11, "\n                        Required Information\n                    ");
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(12, "\n                ");
                __builder2.OpenComponent<BusinessBuilderTh>(13);
                __builder2.AddAttribute(14, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<BusinessBuilderSortableColumn<ContractRequirement>>(15);
                    // Sorting keys on DerivedRequirementStatus itself, not on the icon drawn from
                    // it, so the order follows the status value rather than the visible label.
                    __builder3.AddAttribute(16, "SortBy", (Func<ContractRequirement, object>)(x => x.DerivedRequirementStatus));
                    __builder3.AddAttribute(17, "ColumnHeader", "Status");
                    __builder3.AddAttribute(18, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.AddMarkupContent(19, "\n                        Status\n                    ");
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(20, "\n                ");
                __builder2.OpenComponent<StyledBusinessBuilderTh>(21);
                // The 400 width class matches the Instructions row cell, keeping header and column
                // the same width.
                __builder2.AddAttribute(22, "Class", "BB-Grid-FixedWidth-400");
                __builder2.AddAttribute(23, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<BusinessBuilderSortableColumn<ContractRequirement>>(24);
                    // Sorting uses Detail while the row cell shows DetailPlainText, so the sort
                    // order can differ from the visible text wherever those two values differ.
                    __builder3.AddAttribute(25, "SortBy", (Func<ContractRequirement, object>)(x => x.Detail));
                    __builder3.AddAttribute(26, "ColumnHeader", "Instructions");
                    __builder3.AddAttribute(27, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.AddMarkupContent(28, "\n                        Instructions\n                    ");
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(29, "\n                ");
                // Actions gets no sortable column, so the grid offers no sort on it. Its row cell
                // holds a button only for rows needing action.
                __builder2.OpenComponent<BusinessBuilderTh>(30);
                __builder2.AddAttribute(31, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddMarkupContent(32, "\n                    Actions\n                ");
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(33, "\n                ");
                // With the flag on, the Comments header appears only when CommentsOn is true; with
                // the flag off, it always appears. The Comments row cell repeats this exact logic.
                // If the two drift apart, every row gets one cell more or fewer than the header.
                __builder2.OpenComponent<SolsaTec.Shared.Components.General.BusinessBuilderFeatureFlag>(34);
                __builder2.AddAttribute(35, "RequiredFlag", RuntimeHelpers.TypeCheck<string>("CT-445-Contracting-Comments-Site-Setting"));
                __builder2.AddAttribute(36, "FlagIsOn", (RenderFragment)(__builder3 =>
                {
                    if(CommentsOn)
                    {
                        __builder3.OpenComponent<SolsaTec.Shared.Components.Grids.StyledBusinessBuilderTh>(37);
                        __builder3.AddAttribute(38, "Class", "BB-Grid-FixedWidth-400");
                        __builder3.AddAttribute(39, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.OpenComponent<BusinessBuilderSortableColumn<ContractRequirement>>(40);
                            // Sorting uses the last comment timestamp, not the content shown in
                            // the cell.
                            __builder4.AddAttribute(41, "SortBy", (Func<ContractRequirement, object>)(x => x.LastCommentTimeStamp));
                            __builder4.AddAttribute(42, "ColumnHeader", "Comments");
                            __builder4.AddAttribute(43, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.AddMarkupContent(44, "\n                                    Comments\n                                ");
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }
                }));
                // With the flag off, the column is shown unconditionally and CommentsOn is
                // ignored.
                __builder2.AddAttribute(45, "FlagIsOff", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<SolsaTec.Shared.Components.Grids.StyledBusinessBuilderTh>(46);
                    __builder3.AddAttribute(47, "Class", "BB-Grid-FixedWidth-400");
                    __builder3.AddAttribute(48, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenComponent<BusinessBuilderSortableColumn<ContractRequirement>>(49);
                        __builder4.AddAttribute(50, "SortBy", (Func<ContractRequirement, object>)(x => x.LastCommentTimeStamp));
                        __builder4.AddAttribute(51, "ColumnHeader", "Comments");
                        __builder4.AddAttribute(52, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.AddMarkupContent(53, "\n                                Comments\n                            ");
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(54, "\n                ");
                __builder2.OpenComponent<BusinessBuilderTh>(55);
                __builder2.AddAttribute(56, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<BusinessBuilderSortableColumn<ContractRequirement>>(57);
                    // Sorting keys on the calendar date only, so rows from the same day compare
                    // equal. A null LastModified becomes DateTime.MinValue and sorts ahead of
                    // every real date in ascending order.
                    __builder3.AddAttribute(58, "SortBy", (Func<ContractRequirement, object>)(x => x.LastModified.GetValueOrDefault().Date));
                    __builder3.AddAttribute(59, "ColumnHeader", "Date");
                    __builder3.AddAttribute(60, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.AddMarkupContent(61, "\n                        Date&nbsp;\n                        ");
                        __builder4.OpenComponent<SolsaTec.Shared.Components.Tooltips.BusinessBuilderTooltip>(62);
                        __builder4.AddAttribute(63, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.AddMarkupContent(64, "\n                            If in-progress, this reflects the date the Requirement was added. If complete, this is the date the Requirement was fulfilled.\n                        ");
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            // Rows is a template the grid invokes once per item, with context as that
            // ContractRequirement. Each lambda below closes over its own context, so a click acts
            // on the row it was drawn in.
            __builder.AddAttribute(65, "Rows", (RenderFragment<ContractRequirement>)(context => (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<SolsaTec.Shared.Components.Grids.StyledBusinessBuilderTd>(66);
                __builder2.AddAttribute(67, "ColumnHeader", "Required Information");
                __builder2.AddAttribute(68, "Class", "BB-Grid-FixedWidth-300");
                __builder2.AddAttribute(69, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(70, context.Item);
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(71, "\n                ");
                __builder2.OpenComponent<SolsaTec.Shared.Components.Grids.StyledBusinessBuilderTd>(72);
                __builder2.AddAttribute(73, "ColumnHeader", "Status");
                __builder2.AddAttribute(74, "Class", "BB-Grid-fixedWidth-140");
                __builder2.AddAttribute(75, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    // GetStatusIcon supplies the cell content for the status. AddContent renders a
                    // string as text and a RenderFragment as markup, so what appears depends on
                    // what it returns.
                    __builder3.AddContent(76, GetStatusIcon(context.DerivedRequirementStatus));
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(77, "\n                ");
                __builder2.OpenComponent<SolsaTec.Shared.Components.Grids.StyledBusinessBuilderTd>(78);
                __builder2.AddAttribute(79, "ColumnHeader", "Instructions");
                __builder2.AddAttribute(80, "Class", "BB-Grid-FixedWidth-400");
                __builder2.AddAttribute(81, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenElement(82, "button");
                    // The cell shows DetailPlainText, cut to one line by the cell-button ellipsis,
                    // while the dialog is passed DetailLinkNewTab. The full instructions are
                    // therefore seen only in the dialog. The handler is a plain Action, so the
                    // component re-renders as soon as it returns.
                    __builder3.AddAttribute(83, "onclick", (Action)(() => ShowInstructionDialog("Instructions", context.DetailLinkNewTab)));
                    __builder3.AddAttribute(84, "class", "cell-button");
                    __builder3.AddContent(85, context.DetailPlainText);
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(86, "\n                ");
                __builder2.OpenComponent<SolsaTec.Shared.Components.Grids.StyledBusinessBuilderTd>(87);
                __builder2.AddAttribute(88, "ColumnHeader", "Actions");
                __builder2.AddAttribute(89, "Class", "BB-Grid-FixedWidth-180");
                __builder2.AddAttribute(90, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    // IsActionNeeded gates the button. Rows for which it returns false still get
                    // an empty Actions cell, which keeps the columns aligned.
                    if(IsActionNeeded(context.DerivedRequirementStatus))
                    {
                        __builder3.OpenComponent<RequirementActionButton>(91);
                        __builder3.AddAttribute(92, "RequirementId", RuntimeHelpers.TypeCheck<Guid>(context.RequirementId));
                        __builder3.AddAttribute(93, "ActionType", RuntimeHelpers.TypeCheck<RequirementAction>(context.Action));
                        // The callback is created with this component as receiver. After
                        // RequirementActionButtonClicked runs, Blazor re-renders this pane and
                        // picks up any change the handler made to the requirements.
                        __builder3.AddAttribute(94, "OnButtonClicked", RuntimeHelpers.TypeCheck<EventCallback<RequirementActionButtonArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<RequirementActionButtonArgs>(this, RequirementActionButtonClicked)));
                        __builder3.CloseComponent();
                    }
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(95, "\n                ");
                __builder2.OpenComponent<SolsaTec.Shared.Components.General.BusinessBuilderFeatureFlag>(96);
                __builder2.AddAttribute(97, "RequiredFlag", RuntimeHelpers.TypeCheck<string>("CT-445-Contracting-Comments-Site-Setting"));
                // Uses the same flag name and CommentsOn check as the Comments header, and must
                // stay in step with it.
                __builder2.AddAttribute(98, "FlagIsOn", (RenderFragment)(__builder3 =>
                {
                    if(CommentsOn)
                    {
                        __builder3.OpenComponent<SolsaTec.Shared.Components.Grids.StyledBusinessBuilderTd>(99);
                        __builder3.AddAttribute(100, "ColumnHeader", "Comments");
                        __builder3.AddAttribute(101, "Class", "BB-Grid-FixedWidth-400");
                        __builder3.AddAttribute(102, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.OpenElement(103, "button");
                            // The handler returns a Task, so Blazor awaits ShowCommentDialog and
                            // re-renders when it completes. The row's RequirementId is passed
                            // along with its Comments.
                            __builder4.AddAttribute(104, "onclick", (Func<Task>)(() => ShowCommentDialog("Comment History", context.Comments, context.RequirementId)));
                            __builder4.AddAttribute(105, "class", "cell-button");
                            // ShowCommentOrIcon builds the cell content from the row's Comments.
                            // The surrounding button opens the comment history whatever the cell
                            // shows.
                            __builder4.AddContent(106, ShowCommentOrIcon(context.Comments));
                            __builder4.CloseElement();
                        }));
                        __builder3.CloseComponent();
                    }
                }));
                __builder2.AddAttribute(107, "FlagIsOff", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<SolsaTec.Shared.Components.Grids.StyledBusinessBuilderTd>(108);
                    __builder3.AddAttribute(109, "ColumnHeader", "Comments");
                    __builder3.AddAttribute(110, "Class", "BB-Grid-FixedWidth-400");
                    __builder3.AddAttribute(111, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenElement(112, "button");
                        // Identical to the flag-on cell but without the CommentsOn check, matching
                        // the flag-off header.
                        __builder4.AddAttribute(113, "onclick", (Func<Task>)(() => ShowCommentDialog("Comment History", context.Comments, context.RequirementId)));
                        __builder4.AddAttribute(114, "class", "cell-button");
                        __builder4.AddContent(115, ShowCommentOrIcon(context.Comments));
                        __builder4.CloseElement();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(116, "\n                ");
                __builder2.OpenComponent<SolsaTec.Shared.Components.Grids.StyledBusinessBuilderTd>(117);
                __builder2.AddAttribute(118, "ColumnHeader", "Date");
                __builder2.AddAttribute(119, "Class", "BB-Grid-FixedWidth-130");
                __builder2.AddAttribute(120, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    // The time of day is dropped and the format follows the current culture. A
                    // null LastModified shows as the short date of DateTime.MinValue, for example
                    // 1/1/0001 under en-US.
                    __builder3.AddContent(121, context.LastModified.GetValueOrDefault().Date.ToShortDateString());
                }));
                __builder2.CloseComponent();
            })));
            __builder.CloseComponent();
            __builder.CloseElement();
        }    
        else
        {
            // In the loading branch only the indicator renders, with no header and no empty grid.
            __builder.OpenComponent<SolsaTec.Shared.Components.General.BusinesBuilderLoadingIndicator>(122);
            __builder.CloseComponent();
        }
        // Emitted after both branches, so these classes exist during loading too. The nowrap,
        // hidden overflow and ellipsis on cell-button keep long instructions and comments to one
        // line per cell.
        __builder.AddMarkupContent(123, "<style>\n    \n    .requirement-status\n    {\n        padding:2px 6px;\n        border-radius: 2px;\n        font-size: 10px;\n        color: #fff;\n        text-transform: uppercase;\n        font-family: Montserrat, sans-serif;\n        font-style: normal;\n        font-weight: 700;\n        line-height: 16px;\n        letter-spacing: -0.084px;\n    }\n    \n    .requirement-status span\n    {\n        display: table;\n        margin: 0 auto;\n        \n    }\n    \n    .requirement-status-complete\n    {\n        background: linear-gradient(0deg, #1C8B20 0%, #1C8B20 100%), #1C8B20;    \n    }\n    \n    .requirement-status-actionneeded\n    {\n        background-color:#C82027;\n    }\n    \n    .requirement-status-inprogress\n    {\n        background-color:#FC8F0F;\n    }\n    \n    .cell-button\n    {\n        background-color: inherit;\n        width: 100%;\n        cursor: pointer;\n        justify-content: left;\n        text-decoration: underline;\n        white-space: nowrap;\n        overflow: hidden;\n        text-overflow: ellipsis;\n    }\n    \n    .comment-icon{\n        fill: #667085 !important;\n        margin: auto;\n    }\n    \n</style>");
    }
}
