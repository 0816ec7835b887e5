/*
 * Shows a contract's progress as a fixed four-stage horizontal timeline. BuildRenderTree rebuilds
 * the item list from CurrentProgress on every render. GenerateTimelineItem picks each stage's icon
 * by comparing that stage's ContractProgressState with CurrentProgress.ProgressState in enum
 * order. Earlier stages are marked done and later stages show a number. The current stage's look
 * depends on ProgressErrors and on whether the contract is Complete.
 */
using Microsoft.AspNetCore.Authorization;
using SolsaTec.Shared.Components.Timeline;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using TimelineColors = SolsaTec.Shared.Components.Colors.Timeline;

namespace SolsaTec.Client.Pages.Contracting.Components;

[Authorize]
public class ContractStatusListTimeline : ComponentBase
{
    /// <summary>
    /// Defaults to a fresh instance so the comparisons below have a value before the parent
    /// supplies one.
    /// </summary>
    [Parameter] public ContractProgressDetails CurrentProgress { get; set; } = new ContractProgressDetails();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BusinessBuilderTimeline>(0);
        builder.AddAttribute(1, "Items", GenerateTimelineData());
        builder.AddAttribute(2, "Orientation", BusinessBuilderTimelineOrientation.Horizontal);
        builder.CloseComponent();
    }

    private List<BusinessBuilderTimelineItem> GenerateTimelineData()
    {
        // List order is the display order, and each label is paired with the state that its stage
        // represents.
        return new List<BusinessBuilderTimelineItem>()
        {
            GenerateTimelineItem(
                ContractProgressState.Received,
                "Received"
            ),
            GenerateTimelineItem(
                ContractProgressState.PipelineStart,
                "Initial Review"
            ),
            GenerateTimelineItem(
                ContractProgressState.EsignManual,
                "Carrier Review"
            ),
            GenerateTimelineItem(
                ContractProgressState.Complete,
                "Results"
            )
        };
    }

    /// <summary>
    /// Example: with ProgressState EsignManual and no errors, Received and Initial Review get
    /// checks, Carrier Review gets the medium in-progress icon and Results shows its number. If
    /// ProgressState lies between two listed states, no stage matches it exactly and the split
    /// follows enum order alone.
    /// </summary>
    private BusinessBuilderTimelineItem GenerateTimelineItem(ContractProgressState state, string description)
    {
        // Not in progress currently
        if (state > CurrentProgress.ProgressState)
        {
            // A future stage gets a custom icon whose text is the state's underlying integer
            // value, not the stage's position in this list.
            RenderFragment content = builder =>
            {
                builder.OpenElement(0, "div");
                builder.AddContent(1, (int)state);
                builder.CloseElement();
                builder.AddMarkupContent(2, " \n");
            };

            return new BusinessBuilderTimelineItem()
            {
                Description = description,
                CustomIcon = content
            };
        }
        // Completed state, check icon
        else if (state < CurrentProgress.ProgressState)
        {
            // Earlier stages get a small success-colored icon whatever ProgressErrors is, because
            // errors only affect the current stage.
            return new BusinessBuilderTimelineItem()
            {
                Description = description,
                StatusIcon =
                    "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>",

                StatusSize = BusinessBuilderTimelineIconSize.Small,
                StatusBadgeColor = TimelineColors.SuccessIconBackground
            };
        }

        // Has errors, cross icon
        if (CurrentProgress.ProgressErrors > 0)
        {
            // Reached only when the stage equals the current state. The badge shows the error
            // count, e.g. 2 errors give badge "2", beside a medium failure-colored icon.
            return new BusinessBuilderTimelineItem()
            {
                Description = description,
                StatusBadge = $"{(CurrentProgress.ProgressErrors > 0 ? (object)CurrentProgress.ProgressErrors : string.Empty)}",
                StatusIcon =
                    "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>",

                StatusSize = BusinessBuilderTimelineIconSize.Medium,
                StatusBadgeColor = TimelineColors.FailureIconBackground
            };
        }

        // Completed without errors, check icon
        if (CurrentProgress.ProgressState == ContractProgressState.Complete)
        {
            // The current stage is Complete with no errors, so it uses the same small success icon
            // as earlier stages and Results looks finished.
            return new BusinessBuilderTimelineItem()
            {
                Description = description,
                StatusIcon =
                    "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>",

                StatusSize = BusinessBuilderTimelineIconSize.Small,
                StatusBadgeColor = TimelineColors.SuccessIconBackground,
            };
        }

        // Progress icon
        return new BusinessBuilderTimelineItem()
        {
            Description = description,
            StatusIcon =
                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C8.13 2 5 5.13 5 9c0 5.25 7 13 7 13s7-7.75 7-13c0-3.87-3.13-7-7-7zm0 9.5c-1.38 0-2.5-1.12-2.5-2.5s1.12-2.5 2.5-2.5 2.5 1.12 2.5 2.5-1.12 2.5-2.5 2.5z\"/>",

            StatusSize = BusinessBuilderTimelineIconSize.Medium,
            StatusBadgeColor = TimelineColors.InProgressIconBackground
        };
    }
}
