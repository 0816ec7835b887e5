/*
 * Shows a title and instruction text in a MudBlazor dialog. The text goes through
 * MarkupHelper.LinksToNewTabs before it is rendered. OnInitialized sizes the hosting dialog before
 * the first render, and the only action is a close button that cancels the dialog. The component
 * keeps no state of its own beyond its parameters.
 */
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Components;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.Inputs;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Serilog;

namespace SolsaTec.Client.Pages.Contracting.Components.Dialogs
{
    [Authorize]
    public class RequirementsInstructionDialog : ComponentBase
    {
        /// <summary>
        /// Cascaded by MudBlazor only when the component is opened through the dialog service;
        /// OnInitialized and Close both dereference it.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        [Parameter] public string Title { get; set; } = string.Empty;
        /// <summary>
        /// Instruction text. It defaults to empty, so the content area renders empty rather than
        /// receiving null when the caller omits it.
        /// </summary>
        [Parameter] public string Content { get; set; } = string.Empty;

        /// <summary>
        /// Sequence numbers are fixed per source position so the renderer can match frames between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "ctInstructionDialog");
            builder.OpenComponent<MudBlazor.MudDialog>(2);
            builder.AddAttribute(3, "TitleContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.OpenElement(4, "div");
                titleBuilder.AddAttribute(5, "id", "ctInstructionDialogTitle");
                titleBuilder.AddAttribute(6, "class", "d-flex align-items-center justify-content-between");
                titleBuilder.OpenElement(7, "div");
                titleBuilder.OpenElement(8, "h4");
                titleBuilder.AddContent(9, Title);
                titleBuilder.CloseElement();
                titleBuilder.CloseElement();
                titleBuilder.OpenElement(10, "div");
                titleBuilder.OpenComponent<BusinessBuilderIconButton>(11);
                titleBuilder.AddAttribute(12, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>");
                titleBuilder.AddAttribute(13, "Label", "Close");
                titleBuilder.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                titleBuilder.AddAttribute(15, "Size", BusinessBuilderSizeOptions.Large);
                titleBuilder.CloseComponent();
                titleBuilder.CloseElement();
                titleBuilder.CloseElement();
            }));
            builder.AddAttribute(16, "DialogContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(17, "div");
                contentBuilder.AddAttribute(18, "id", "ctInstructionDialogContent");
                contentBuilder.AddAttribute(19, "class", "mb-5 instructions");
                // The instructions-class wrapper is what the underline rule in the style block
                // below targets.
                contentBuilder.AddContent(20, MarkupHelper.LinksToNewTabs(Content));
                contentBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(21, "<style>\n    .instructions a {\n        text-decoration: underline !important;\n    }\n</style>");
        }

        /// <summary>
        /// Uses the same option setup as the upload dialog but at ExtraExtraLarge width. The
        /// options are written back with SetOptions before the base call.
        /// </summary>
        protected override void OnInitialized()
        {
            MudDialog.Options.MaxWidth = MaxWidth.ExtraExtraLarge;
            MudDialog.Options.FullWidth = true;
            MudDialog.Options.Position = DialogPosition.Center;
            MudDialog.Options.BackdropClick = false;
            MudDialog.Options.CloseOnEscapeKey = true;
            MudDialog.SetOptions(MudDialog.Options);

            base.OnInitialized();
        }

        private void Close()
        {
            // Cancelling gives the caller a cancelled result; nothing else happens on close.
            MudDialog.Cancel();
        }
    }
}
