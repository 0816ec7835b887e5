/*
 * Renders an indeterminate, primary-coloured MudProgressCircular inside a padded flex div that
 * centres it horizontally. It takes no parameters, so every instance looks the same.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.General
{
    /// <summary>A centred spinner shown while content loads.</summary>
    public class BusinesBuilderLoadingIndicator : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-center pa-4 bb-loading-indicator");
            builder.OpenComponent<MudProgressCircular>(2);
            builder.AddAttribute(3, "Indeterminate", true);
            builder.AddAttribute(4, "Color", Color.Primary);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
