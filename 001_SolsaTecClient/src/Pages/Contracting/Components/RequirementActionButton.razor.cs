/*
 * Renders one small button whose label and icon depend on the requirement's action type, and
 * reports clicks to the parent. BuildRenderTree checks ActionType's Value against four known
 * RequirementAction values. Any other value renders nothing at all, not even the style block.
 * Every variant uses ButtonClicked, which raises OnButtonClicked with this component's
 * RequirementId and ActionType so the parent can decide which step to open.
 */
using SolsaTec.Client.EventArgs;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Client.Pages.Contracting.Components;

[Authorize]
public class RequirementActionButton : ComponentBase
{
    private const string UploadIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M18,15v3H6v-3H4v3c0,1.1,0.9,2,2,2h12c1.1,0,2-0.9,2-2v-3H18z M7,9l1.41,1.41L11,7.83V16h2V7.83l2.59,2.58L17,9l-5-5L7,9z\"/></g>";

    private const string Styles = "<style> \n    .action-button\n    {\n        color: white;\n        font-size: 10px;\n        background-color: #14375E;\n        border-radius: 6px;\n        width: 100%;\n        text-transform: unset;\n    }\n</style>";

    [Parameter]
    public EventCallback<RequirementActionButtonArgs> OnButtonClicked { get; set; }

    [Parameter]
    public Guid RequirementId { get; set; }

    /// <summary>
    /// Nullable; a null ActionType gives a null actionValue, which is checked against the known
    /// values below.
    /// </summary>
    [Parameter]
    public RequirementAction? ActionType { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Comparison is by Value, not by reference, so any RequirementAction instance carrying a
        // matching Value picks that branch.
        var actionValue = ActionType?.Value;

        // All four branches build the same div-wrapped MudButton with the shared action-button
        // class; only the text and the optional start icon differ.
        if (actionValue == RequirementAction.EnterUpline.Value)
        {
            builder.OpenElement(0, "div");
            builder.OpenComponent<MudButton>(1);
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ButtonClicked));
            builder.AddAttribute(3, "Size", Size.Small);
            builder.AddAttribute(4, "Class", "action-button");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, "Enter an Upline")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (actionValue == RequirementAction.FileUpload.Value)
        {
            builder.OpenElement(7, "div");
            builder.OpenComponent<MudButton>(8);
            // The upload icon is also used for the SureLC button.
            builder.AddAttribute(9, "StartIcon", UploadIcon);
            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ButtonClicked));
            builder.AddAttribute(11, "Label", "Upload");
            builder.AddAttribute(12, "Size", Size.Small);
            builder.AddAttribute(13, "Class", "action-button");
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(15, "Upload")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (actionValue == RequirementAction.SelectLevel.Value)
        {
            builder.OpenElement(16, "div");
            builder.OpenComponent<MudButton>(17);
            builder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ButtonClicked));
            builder.AddAttribute(19, "Size", Size.Small);
            builder.AddAttribute(20, "Class", "action-button");
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(content => content.AddContent(22, "Select a Level")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (actionValue == RequirementAction.SureLC.Value)
        {
            builder.OpenElement(23, "div");
            builder.OpenComponent<MudButton>(24);
            builder.AddAttribute(25, "StartIcon", UploadIcon);
            builder.AddAttribute(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ButtonClicked));
            builder.AddAttribute(27, "Size", Size.Small);
            builder.AddAttribute(28, "Class", "action-button");
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(content => content.AddContent(30, "Access SureLC")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            // Returning here skips the style block, so an unrecognized action leaves no markup.
            return;
        }

        // Each rendered button emits its own copy of the style block, so a list of N buttons adds
        // N identical style elements.
        builder.AddMarkupContent(31, Styles);
    }

    private async Task ButtonClicked()
    {
        // The arguments are rebuilt on every click from the current parameter values. If the
        // parent never assigned a handler, invoking the callback does nothing.
        await OnButtonClicked.InvokeAsync(new RequirementActionButtonArgs
        {
            RequirementId = RequirementId,
            RequirementAction = ActionType
        });
    }
}
