/*
 * Renders one th header cell with an optional CSS class around the child content; unlike the row
 * cells it has no data-label.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Shared.Components.Grids
{
    /// <summary>A header cell of a BusinessBuilderGrid. With a CSS class.</summary>
    public class StyledBusinessBuilderTh : ComponentBase
    {
        [Parameter] public string Class { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "th");
            // A null Class leaves the class attribute out of the element.
            builder.AddAttribute(2, "class", Class);
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
