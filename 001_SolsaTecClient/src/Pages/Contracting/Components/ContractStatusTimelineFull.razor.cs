/*
 * Renders a contract's progress as a vertical timeline of four fixed stages: Received, Initial
 * Review, Carrier Review and Results. GenerateTimelineData first records the state of the history
 * entry flagged active. It then builds one item per stage through GenerateTimelineItem, which
 * compares that stage with the active state to style it as upcoming, complete, needing action or
 * current. The active state is stored in a field, so it must be set before any item is generated.
 */
using SolsaTec.Shared.Components.Colors;
using SolsaTec.Shared.Components.Timeline;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;


using System.Collections.Generic;
using System.Linq;

namespace SolsaTec.Client.Pages.Contracting.Components;
[Authorize]
public class ContractStatusTimelineFull : ComponentBase
{
    /// <summary>
    /// Entries are matched to stages by ProgressState. With duplicates, the first match wins.
    /// </summary>
    [Parameter]
    public List<ContractProgressDetails> ContractProgressHistory { get; set; }

    /// <summary>
    /// Appended to the Results title only when that stage is the active one with no errors, for
    /// example "Results: Approved"; null or empty leaves the plain title.
    /// </summary>
    [Parameter]
    public string ResultState { get; set; }

    /// <summary>
    /// Set on each render by GenerateTimelineData and read by every GenerateTimelineItem call in
    /// that pass.
    /// </summary>
    private ContractProgressState _activeStatus;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The literal sequence numbers identify each frame to the renderer's diffing, so they stay
        // constant across renders.
        __builder.OpenComponent<BusinessBuilderTimeline>(0);
        __builder.AddAttribute(1, "Items", GenerateTimelineData());
        __builder.AddAttribute(2, "Orientation", BusinessBuilderTimelineOrientation.Vertical);
        __builder.CloseComponent();
    }
    private List<BusinessBuilderTimelineItem> GenerateTimelineData()
    {
        // Requires a non-null history with at least one entry whose ActiveStatus is true;
        // otherwise FirstOrDefault yields null and reading ProgressState throws.
        _activeStatus = ContractProgressHistory.FirstOrDefault(x => x.ActiveStatus).ProgressState;
        var timelineData = new List<BusinessBuilderTimelineItem>
        {
            GenerateTimelineItem(ContractProgressState.Received, "Received"),
            GenerateTimelineItem(ContractProgressState.InitialReview, "Initial Review"),
            GenerateTimelineItem(ContractProgressState.CarrierReview, "Carrier Review"),
            GenerateTimelineItem(ContractProgressState.Result, "Results")
        };
        return timelineData;
    }

    /// <summary>
    /// Stages are ordered by the enum's underlying values. Stages above the active one become
    /// "Upcoming", stages below become "Complete", and the active stage gets one of three styles.
    /// </summary>
    private BusinessBuilderTimelineItem GenerateTimelineItem(ContractProgressState state, string description)
    {
        // May be null for upcoming stages, since that branch never reads it. Every stage at or
        // below the active one needs a matching entry.
        var history = ContractProgressHistory.FirstOrDefault(x => x.ProgressState == state);
        if (state > _activeStatus)
        {
            return new BusinessBuilderTimelineItem
            {
                Status = "Upcoming",
                CustomIcon = async (__builder2) => __builder2.AddContent(4, (int)state),
                Title = description,
                Description = "No Activity"
            };
        }
        else if (state < _activeStatus)
        {
            // Action Complete
            return new BusinessBuilderTimelineItem
            {
                Description = history.Description,
                StatusIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>",
                StatusSize = BusinessBuilderTimelineIconSize.Large,
                StatusBadgeColor = Timeline.SuccessIconBackground,
                StatusTextColor = Timeline.SuccessText,
                Status = "Complete",
                Title = description
            };
        }
        // Reached only for the active stage. Errors take precedence, so an erroring Result stage
        // is shown as needing action rather than complete.
        if (history.ProgressErrors > 0)
        {
            // Requires Action
            return new BusinessBuilderTimelineItem
            {
                Description = history.Description,
                StatusBadge = $"{history.ProgressErrors}",
                StatusIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>",
                StatusSize = BusinessBuilderTimelineIconSize.XLarge,
                StatusBadgeColor = Timeline.FailureIconBackground,
                StatusTextColor = Timeline.FailureText,
                StatusSubtext = $"Action Needed ({history.ProgressErrors})",
                Status = "Current Step",
                Title = description
            };
        }
        else
        {
            // Because history was found by matching state, this is the same as checking whether
            // the active stage is Result.
            if (history.ProgressState == ContractProgressState.Result)
            {
                // Result
                return new BusinessBuilderTimelineItem
                {
                    Description = history.Description,
                    StatusIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>",
                    StatusSize = BusinessBuilderTimelineIconSize.Large,
                    StatusBadgeColor = Timeline.SuccessIconBackground,
                    StatusTextColor = Timeline.SuccessText,
                    Status = "Complete",
                    Title = string.IsNullOrEmpty(ResultState) ? description : $"{description}: {ResultState}"
                };
            }
        }
        // Active Step Complete, not result
        return new BusinessBuilderTimelineItem
        {
            Description = history.Description,
            StatusIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C8.13 2 5 5.13 5 9c0 5.25 7 13 7 13s7-7.75 7-13c0-3.87-3.13-7-7-7zm0 9.5c-1.38 0-2.5-1.12-2.5-2.5s1.12-2.5 2.5-2.5 2.5 1.12 2.5 2.5-1.12 2.5-2.5 2.5z\"/>",
            StatusSize = BusinessBuilderTimelineIconSize.Large,
            StatusBadgeColor = Timeline.InProgressIconBackground,
            StatusTextColor = Timeline.SuccessText,
            Status = "Current Step",
            Title = description
        };
    }
}
