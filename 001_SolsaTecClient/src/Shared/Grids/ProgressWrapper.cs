using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Shared.Grids
{
    /// <summary>
    /// A download progress bar for one item: indeterminate while pending, else at ProgressPrecent. Its owner updates
    /// the item and calls TriggerStateHasChanged, so only the bar re-renders.
    /// </summary>
    public class ProgressWrapper : ComponentBase
    {
        [Parameter] public ProgressInfo Item { get; set; }

        public void TriggerStateHasChanged() => InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Item?.ProgressBarVisible != true) return;
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddAttribute(1, "Color", Color.Primary);
            builder.AddAttribute(2, "Indeterminate", Item.ProgressBarPending);
            builder.AddAttribute(3, "Value", (double)Item.ProgressPrecent);
            builder.AddAttribute(4, "Class", "download-progress");
            builder.CloseComponent();
        }

        public class ProgressInfo
        {
            public int ProgressPrecent { get; set; }
            public bool ProgressBarPending { get; set; } = true;
            public bool ProgressBarVisible { get; set; }
            public ProgressWrapper WrapperRef { get; set; }
        }
    }
}
