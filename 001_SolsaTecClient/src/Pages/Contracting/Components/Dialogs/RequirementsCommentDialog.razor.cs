/*
 * Renders a MudBlazor dialog that lists a contract requirement's comments and, when allowed, lets
 * the user write a new one. Markup is built by hand in BuildRenderTree, which hands the title,
 * content and actions builders to MudDialog as render fragments. OnParametersSet sorts the
 * comments oldest first before each render. Typed text is kept in _comment through CommentChanged,
 * and Submit closes the dialog with that text as an Ok result. The close button closes it with a
 * Cancel result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolsaTec.Shared.Enums;
using ContractingEnums = SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Components;
using SolsaTec.Shared.Components.Buttons;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Components.Web;

namespace SolsaTec.Client.Pages.Contracting.Components.Dialogs
{
    [Authorize]
    public class RequirementsCommentDialog : ComponentBase
    {
        /// <summary>
        /// Passed as the Icon attribute of the close button in BuildTitle.
        /// </summary>
        private const string CloseIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>";

        /// <summary>
        /// Shown under the new-comment text field as its helper text.
        /// </summary>
        private const string HelperText = "Comments will be visible to all users who have access to this Contract. "
            + "Once a comment has been entered, please allow the Contracting Team one business day to respond. "
            + "Responses will be posted within this comment section.";

        /// <summary>
        /// Emitted as raw markup after the dialog in BuildRenderTree, so these class rules apply to
        /// the ct-comment-dialog elements this component renders.
        /// </summary>
        private const string DialogStyles = @"<style>
    .ct-comment-dialog
    {
        background-color: inherit;
    }

    .ct-comment-dialog-title
    {
        display: flex;
        flex-direction: row;
        justify-content: space-between;
    }

    .ct-comment-dialog-content
    {
        margin-bottom: 15px;
    }

    .ct-comment-dialog-timestamp
    {
        font-size: 11px;
        color: #333333;
        margin-top: 10px;
    }

    .ct-comment-dialog-timestamp-by {
        margin-right: 10px;
    }

    .ct-comment-dialog-comment
    {
        color: #000000;
        text-indent: 10px each-line;
        margin: 0;
        font-weight: bold;
    }

    .ct-comment-dialog-comment a {
        text-decoration: underline !important;
    }
</style>";

        [Inject] private IClientConfigurationService ClientConfigurationService { get; set; }
        /// <summary>
        /// Holds the current new-comment text. CommentChanged caps it at MaxLength characters, and
        /// it is null until the user types.
        /// </summary>
        private string _comment;
        
        /// <summary>
        /// Supplied by MudBlazor when this component is shown as dialog content. OnInitialized,
        /// CloseDialog and Submit all use it directly, so the component must be opened through the
        /// dialog service.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        [Parameter] public string Title { get; set; }
        [Parameter] public List<ContractRequirementComment> Content { get; set; } = new();
        [Parameter] public bool AllowNewComment { get; set; } = false;
        /// <summary>
        /// Limits both the stored comment, in CommentChanged, and the validation message, in
        /// ValidateMaxLength.
        /// </summary>
        [Parameter] public int MaxLength { get; set; } = 500;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "ctCommentDialog");
            builder.AddAttribute(2, "class", "ct-comment-dialog");
            builder.OpenComponent<MudBlazor.MudDialog>(3);
            builder.AddAttribute(4, "TitleContent", (RenderFragment)BuildTitle);
            builder.AddAttribute(5, "DialogContent", (RenderFragment)BuildDialogContent);
            builder.AddAttribute(6, "DialogActions", (RenderFragment)BuildDialogActions);
            builder.CloseComponent();
            builder.CloseElement();
            // Added after the wrapper div closes, so the style block is a sibling of the dialog
            // rather than inside it.
            builder.AddMarkupContent(7, DialogStyles);
        }

        private void BuildTitle(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "ctCommentDialogTitle");
            builder.AddAttribute(2, "class", "ct-comment-dialog-title");

            builder.OpenElement(3, "h4");
            builder.AddContent(4, Title);
            builder.CloseElement();

            builder.OpenElement(5, "span");
            builder.OpenComponent<BusinessBuilderIconButton>(6);
            builder.AddAttribute(7, "Icon", CloseIcon);
            builder.AddAttribute(8, "Label", "Close");
            builder.AddAttribute(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            builder.AddAttribute(10, "Size", BusinessBuilderSizeOptions.Large);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "ctCommentDialogContent");
            builder.AddAttribute(2, "class", "ct-comment-dialog-content");
            // With no comments a plain italic notice replaces the table. The two branches use
            // different sequence numbers so the diffing can tell them apart.
            if (Content.Count == 0)
            {
                builder.AddMarkupContent(3, "<i>No Comments Found</i>");
            }
            else
            {
                builder.OpenComponent<MudTable<ContractRequirementComment>>(4);
                builder.AddAttribute(5, "Items", Content);
                builder.AddAttribute(6, "Dense", true);
                builder.AddAttribute(7, "Hover", true);
                // Each item in Content becomes one row built by BuildCommentRow.
                builder.AddAttribute(8, "RowTemplate", (RenderFragment<ContractRequirementComment>)BuildCommentRow);
                builder.CloseComponent();
            }
            builder.CloseElement();

            if (AllowNewComment)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "id", "ctCommentDialogAdd");
                builder.AddAttribute(12, "class", "container");
                builder.AddMarkupContent(13, "<div class=\"row\"><strong>Leave a comment or question for the contracting team</strong></div>");

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "row");
                builder.OpenComponent<MudTextField<string>>(16);
                builder.AddAttribute(17, "id", "ctCommentDialogText");
                builder.AddAttribute(18, "Immediate", true);
                builder.AddAttribute(19, "Label", "Write here...");
                builder.AddAttribute(20, "Variant", Variant.Outlined);
                builder.AddAttribute(21, "AutoGrow", true);
                builder.AddAttribute(22, "Lines", 5);
                builder.AddAttribute(23, "Value", _comment);
                builder.AddAttribute(24, "Validation", (object)new Func<string, IEnumerable<string>>(ValidateMaxLength));
                // Immediate makes this fire as the user types. The callback is bound to this
                // component, so it re-renders and the Submit button's Disabled state follows the
                // text.
                builder.AddAttribute(25, "TextChanged", EventCallback.Factory.Create<string>(this, CommentChanged));
                builder.AddAttribute(26, "HelperText", HelperText);
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }
        }

        /// <summary>
        /// Builds two cells per comment. The first holds a short date from TimeStamp as it is, for
        /// example "Mar 5". The second holds the comment body and a byline with TimeStamp converted
        /// to local time.
        /// </summary>
        private RenderFragment BuildCommentRow(ContractRequirementComment comment) => builder =>
        {
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "Class", "align-top text-nowrap");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, comment.TimeStamp.ToString("MMM d"))));
            builder.CloseComponent();

            builder.OpenComponent<MudTd>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "ct-comment-dialog-comment");
                // Outbound comments go through MarkupHelper.LinksToNewTabs and all other
                // directions through MarkupHelper.PlainText.
                if (comment.Direction == ContractingEnums.CommentDirection.Outbound)
                {
                    cell.AddContent(2, MarkupHelper.LinksToNewTabs(comment.Comment));
                }
                else
                {
                    cell.AddContent(3, MarkupHelper.PlainText(comment.Comment));
                }
                cell.CloseElement();

                cell.OpenElement(4, "div");
                cell.AddAttribute(5, "class", "ct-comment-dialog-timestamp");
                // The byline prefix appears only when ContactName is non-empty. Inbound shows that
                // name, Outbound shows a fixed "Contracting Team" label instead of the name, and
                // any other direction adds nothing.
                if (!string.IsNullOrEmpty(comment.ContactName))
                {
                    switch (comment.Direction)
                    {
                        case ContractingEnums.CommentDirection.Inbound:
                            cell.OpenElement(6, "span");
                            cell.AddAttribute(7, "class", "ct-comment-dialog-timestamp-by");
                            cell.AddContent(8, "By: ");
                            cell.AddContent(9, comment.ContactName);
                            cell.CloseElement();
                            break;
                        case ContractingEnums.CommentDirection.Outbound:
                            cell.AddMarkupContent(10, "<span class=\"ct-comment-dialog-timestamp-by\">By: Contracting Team </span>");
                            break;
                    }
                }
                cell.AddContent(11, comment.TimeStamp.ToLocalTime());
                cell.CloseElement();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Renders nothing when AllowNewComment is false, so read-only dialogs have no action area.
        /// </summary>
        private void BuildDialogActions(RenderTreeBuilder builder)
        {
            if (!AllowNewComment)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "ctCommentDialogActions");
            builder.OpenComponent<MudButton>(2);
            builder.AddAttribute(3, "id", "ctCommentDialogSubmitButton");
            builder.AddAttribute(4, "Variant", Variant.Filled);
            builder.AddAttribute(5, "Color", Color.Primary);
            // Submit stays disabled in demo configuration or while no text has been entered.
            builder.AddAttribute(6, "Disabled", ClientConfigurationService.ClientConfiguration.IsDemo() || string.IsNullOrEmpty(_comment));
            builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Submit")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Changes the cascaded instance's options and applies them with SetOptions: medium full
        /// width, centred, ignoring backdrop clicks and closing on Escape.
        /// </summary>
        protected override void OnInitialized()
        {
            MudDialog.Options.MaxWidth = MaxWidth.Medium;
            MudDialog.Options.FullWidth = true;
            MudDialog.Options.Position = DialogPosition.Center;
            MudDialog.Options.BackdropClick = false;
            MudDialog.Options.CloseOnEscapeKey = true;
            MudDialog.SetOptions(MudDialog.Options);
            base.OnInitialized();
        }

        protected override void OnParametersSet()
        {
            // OrderBy with ToList builds a new ascending list and reassigns the parameter, so the
            // caller's list is not reordered. A null Content makes OrderBy throw.
            Content = Content.OrderBy(c => c.TimeStamp).ToList();
            base.OnParametersSet();
        }

        private void CloseDialog()
        {
            MudDialog.Close(DialogResult.Cancel());
        }

        /// <summary>
        /// The empty check repeats the button's Disabled rule, so a click that arrives anyway does
        /// not close the dialog with empty text.
        /// </summary>
        private void Submit()
        {
            if (!string.IsNullOrEmpty(_comment))
            {
                MudDialog.Close(DialogResult.Ok(_comment));
            }
        }

        /// <summary>
        /// Yields one message when the text length reaches MaxLength. With the default 500, a
        /// 500-character text shows "Max 500 characters", while 499 characters gives no message.
        /// Null or empty text gives no message.
        /// </summary>
        private IEnumerable<string> ValidateMaxLength(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (text?.Length >= MaxLength)
                {
                    yield return $"Max {MaxLength} characters";
                }
            }
        }

        private void CommentChanged(string value)
        {
            // Text longer than MaxLength is cut to its first MaxLength characters, so with 500 a
            // 520-character paste stores 500. The field's Value is bound to _comment, so the next
            // render shows the cut text.
            _comment = value.Length > MaxLength ? value[..MaxLength] : value;
        }
    }
}
