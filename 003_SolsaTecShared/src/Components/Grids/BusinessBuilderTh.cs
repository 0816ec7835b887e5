/*
 * Renders a plain th around ChildContent. Unlike the sortable column it registers no sort key, so
 * a column headed only by this cannot be sorted.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Shared.Components.Grids
{
    /// <summary>A header cell of a BusinessBuilderGrid.</summary>
    public class BusinessBuilderTh : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "th");
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
