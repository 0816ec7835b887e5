/*
 * Asks whether an external step was done and returns the answer as a bool. A Yes/No pair of plain
 * HTML radio inputs writes _confirmed through OnConfirmChange. Submit closes the dialog with
 * Ok(_confirmed), while the close icon and Escape cancel. The instruction row carries a class that
 * the style block rendered after the dialog targets, so links in the instructions are underlined.
 */
using SolsaTec.Shared;
using SolsaTec.Shared.Components;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.Dialogs;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Client.Pages.Contracting.Components.Dialogs
{
    [Authorize]
    public class RequirementsSureLCDialog : ComponentBase
    {
        #region Services
        [Inject] private IClientConfigurationService ClientConfigurationService { get; set; }
        #endregion
        #region Parameters
        [Parameter] public string Title { get; set; } = string.Empty;
        [Parameter] public string Instructions { get; set; } = string.Empty;
        #endregion

        /// <summary>
        /// Starts false to match the No radio, which is rendered checked. Submitting without
        /// touching the radios therefore returns false.
        /// </summary>
        private bool _confirmed = false;

        [CascadingParameter]
        private MudDialogInstance? MudDialog { get; set; }

        /// <summary>
        /// As in other hand-built render trees, each sequence number must stay fixed to its source
        /// position so Blazor's diff stays correct.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "ctSureLCDialog");
            builder.OpenComponent<MudBlazor.MudDialog>(2);
            builder.AddAttribute(3, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenElement(4, "div");
                title.AddAttribute(5, "id", "ctSureLCDialogTitle");
                title.AddAttribute(6, "class", "d-flex align-items-center justify-content-between");
                title.OpenElement(7, "div");
                title.OpenElement(8, "h4");
                title.AddContent(9, Title);
                title.AddContent(10, " ");
                title.OpenComponent<BusinessBuilderTooltip>(11);
                title.AddAttribute(12, "ChildContent", (RenderFragment)(tooltip =>
                    tooltip.AddMarkupContent(13, "This requirement can be fulfilled within the SureLC platform. Once you complete the necessary updates in SureLC, use the “Yes” option below to confirm and send the update to the Contracting Team for review.")));
                title.CloseComponent();
                title.CloseElement();
                title.CloseElement();
                title.AddMarkupContent(14, "\n                ");
                title.OpenElement(15, "div");
                title.OpenComponent<BusinessBuilderIconButton>(16);
                title.AddAttribute(17, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>");
                title.AddAttribute(18, "Label", "Close");
                title.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                title.AddAttribute(20, "Size", BusinessBuilderSizeOptions.Large);
                title.CloseComponent();
                title.CloseElement();
                title.CloseElement();
            }));
            builder.AddAttribute(21, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenElement(22, "div");
                content.AddAttribute(23, "id", "ctSureLCDialogContent");
                content.AddAttribute(24, "class", "container");
                content.OpenElement(25, "div");
                content.AddAttribute(26, "id", "ctSureLCDialogInstructions");
                // The extra class on this row is the one the style block at the end of
                // BuildRenderTree uses to underline links.
                content.AddAttribute(27, "class", "row mb-3 surelc");
                content.AddAttribute(28, "style", "display: block;");
                content.AddContent(29, MarkupHelper.LinksToNewTabs(Instructions));
                content.CloseElement();
                content.AddMarkupContent(30, "\n                ");
                content.AddMarkupContent(31, "<div class=\"row mb-3\">\n                    Have you completed this step?\n                </div>\n                ");
                content.OpenElement(32, "div");
                content.AddAttribute(33, "class", "row");
                content.AddMarkupContent(34, "<div class=\"col\"></div>\n                    ");
                content.OpenElement(35, "div");
                content.AddAttribute(36, "class", "col-md-auto");
                // Both inputs share the name "Confirmed", so the browser keeps them mutually
                // exclusive. Blazor binds no value here and tracks the choice only through
                // onchange.
                content.OpenElement(37, "input");
                content.AddAttribute(38, "name", "Confirmed");
                content.AddAttribute(39, "type", "radio");
                // A radio raises change only when it becomes selected, so the event args can be
                // ignored and the handler passes a fixed true.
                content.AddAttribute(40, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => OnConfirmChange(true)));
                content.CloseElement();
                content.AddMarkupContent(41, "\n                        ");
                content.AddMarkupContent(42, "<label class=\"mb-0\">Yes</label>\n                        <br>\n                        ");
                content.OpenElement(43, "input");
                content.AddAttribute(44, "name", "Confirmed");
                content.AddAttribute(45, "type", "radio");
                content.AddAttribute(46, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => OnConfirmChange(false)));
                // Because this attribute never changes between renders, Blazor's diff does not
                // rewrite it, and a re-render does not move the user's choice back to No.
                content.AddAttribute(47, "checked", true);
                content.CloseElement();
                content.AddMarkupContent(48, "\n                        ");
                content.AddMarkupContent(49, "<label>No</label>");
                content.CloseElement();
                content.AddMarkupContent(50, "\n                    <div class=\"col\"></div>");
                content.CloseElement();
                content.CloseElement();
            }));
            builder.AddAttribute(51, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(52);
                actions.AddAttribute(53, "id", "ctSureLCDialogSubmitButton");
                actions.AddAttribute(54, "Variant", Variant.Filled);
                actions.AddAttribute(55, "Color", Color.Primary);
                // Only demo configurations disable the button. Submitting with No selected is
                // allowed and returns false.
                actions.AddAttribute(56, "Disabled", ClientConfigurationService.ClientConfiguration.IsDemo());
                actions.AddAttribute(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddAttribute(58, "ChildContent", (RenderFragment)(button => button.AddContent(59, "Submit")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(60, "\n\n");
            // Rendered with the dialog, so the rule applies while the dialog is on screen.
            builder.AddMarkupContent(61, "<style>\n    .surelc a{\n        text-decoration: underline !important;\n    }\n</style>");
        }

        protected override void OnInitialized()
        {
            // Applied before the first render. Backdrop clicks cannot dismiss the dialog, but
            // Escape can.
            MudDialog.Options.MaxWidth = MaxWidth.ExtraSmall;
            MudDialog.Options.FullWidth = true;
            MudDialog.Options.Position = DialogPosition.Center;
            MudDialog.Options.BackdropClick = false;
            MudDialog.Options.CloseOnEscapeKey = true;
            MudDialog.SetOptions(MudDialog.Options);
            base.OnInitialized();
        }


        /// <summary>
        /// Called only from the radios' change handlers: true from Yes, false from No.
        /// </summary>
        protected void OnConfirmChange(bool confirmed)
        {
            _confirmed = confirmed;
        }

        private void Submit()
        {
            // No still closes with Ok(false), which the caller can tell apart from a cancel. The
            // Data must be cast to bool.
            MudDialog.Close(DialogResult.Ok(_confirmed));
        }

        private void Close()
        {
            // Cancels, so the caller gets a canceled result instead of a bool.
            MudDialog.Cancel();
        }
    }
}
