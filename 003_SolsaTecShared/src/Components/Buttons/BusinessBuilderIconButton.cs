/*
 * Renders a MudIconButton from the given icon markup and sizes it through the local size option.
 * It passes the click handler through unchanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Shared.Components.Buttons
{
    /// <summary>An icon button (Icon: SVG path markup) titled by Label.</summary>
    public class BusinessBuilderIconButton : ComponentBase
    {
        [Parameter] public string Icon { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public BusinessBuilderSizeOptions Size { get; set; } = BusinessBuilderSizeOptions.Medium;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(0);
            builder.AddAttribute(1, "Icon", Icon);
            // Label serves as both the hover title and the accessible name, so an icon-only button
            // still has text for screen readers.
            builder.AddAttribute(2, "Title", Label);
            builder.AddAttribute(3, "aria-label", Label);
            builder.AddAttribute(4, "OnClick", OnClick);
            // Uses the same mapping as the back button: any value other than Small or Large falls
            // back to Medium.
            builder.AddAttribute(5, "Size", Size switch
            {
                BusinessBuilderSizeOptions.Small => MudBlazor.Size.Small,
                BusinessBuilderSizeOptions.Large => MudBlazor.Size.Large,
                _ => MudBlazor.Size.Medium
            });
            builder.CloseComponent();
        }
    }
}
