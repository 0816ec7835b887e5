/*
 * Renders one td cell that carries its column header in data-label, an optional class and the
 * child content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Shared.Components.Grids
{
    /// <summary>A cell of a BusinessBuilderGrid row, labelled with its column header. With a CSS class.</summary>
    public class StyledBusinessBuilderTd : ComponentBase
    {
        [Parameter] public string ColumnHeader { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "td");
            // A null ColumnHeader or Class makes Blazor leave that attribute out instead of
            // rendering it empty.
            builder.AddAttribute(1, "data-label", ColumnHeader);
            builder.AddAttribute(2, "class", Class);
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
