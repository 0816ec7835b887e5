/*
 * Renders a small outlined info icon inside a MudTooltip with an arrow, and hovering the icon
 * shows ChildContent. The icon is fixed, so callers supply only the tooltip's content, which may
 * be any markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Tooltips
{
    /// <summary>An info icon that shows ChildContent as its tooltip.</summary>
    public class BusinessBuilderTooltip : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTooltip>(0);
            builder.AddAttribute(1, "TooltipContent", ChildContent);
            builder.AddAttribute(2, "Arrow", true);
            // The icon is the element the tooltip anchors to and reacts to.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenComponent<MudIcon>(4);
                icon.AddAttribute(5, "Icon", Icons.Material.Outlined.Info);
                icon.AddAttribute(6, "Size", Size.Small);
                icon.AddAttribute(7, "Class", "bb-tooltip-icon");
                icon.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
