/*
 * Renders a dated header and hands the contract's progress history to a timeline component. It
 * also passes a final status text, which is set only once the last history entry is Written.
 * OnParametersSet prepares that state before each render builds the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolsaTec.Shared.Enums;
using ContractingEnums = SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Contracting.Components;	

[Authorize]
public class ContractProgressPane : ComponentBase
{
    private const string ScopeId = "b-cimdlx4pki";

    /// <summary>
    /// Passed to the timeline as ResultState; it starts empty and is assigned only when the latest
    /// entry is Written.
    /// </summary>
    private string resultState = string.Empty;
    [Parameter, EditorRequired] public ContractStatus CurrentContract { get; set; }
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Clears Description on every history entry in place, so the parent's ContractStatus
        // objects lose those texts as well.
        CurrentContract.ProgressHistory.ForEach(x => x.Description = string.Empty);
        // Last() requires ProgressHistory to hold at least one entry. Only the final entry decides
        // whether a result is shown; earlier Written entries are ignored.
        resultState = string.Empty;
        if (CurrentContract.ProgressHistory.Last().ProgressState == ContractingEnums.ContractProgressState.Written)
        {
            // A null status name becomes an empty string.
            resultState = CurrentContract.CurrentStatus.Name ?? "";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "contract-progress");
        builder.AddAttribute(2, ScopeId);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "contract-progress-header");
        builder.AddAttribute(5, ScopeId);
        builder.AddMarkupContent(6, "<h5 class=\"title-text\" b-cimdlx4pki>\n            Contract Progress\n        </h5>\n        ");
        builder.OpenElement(7, "p");
        builder.AddAttribute(8, ScopeId);
        builder.AddMarkupContent(9, "\n            as of ");
        // Uses the browser's local date, with the month abbreviated according to the current
        // culture.
        builder.AddContent(10, DateTime.Today.ToString("MMM dd, yyyy"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n    ");

        builder.OpenComponent<ContractStatusTimelineFull>(12);
        builder.AddAttribute(13, "ContractProgressHistory", (List<ContractProgressDetails>)CurrentContract.ProgressHistory);
        builder.AddAttribute(14, "ResultState", resultState);
        builder.CloseComponent();

        builder.CloseElement();
    }
}
