/*
 * Renders a column caption followed by an icon span whose CSS class reflects the sort direction
 * the grid passes in.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.DataSource;

namespace SolsaTec.Client.Shared.Grids
{
    [Authorize]
    public class SortHeader : ComponentBase
    {
        [Parameter] public ListSortDirection? CurrentDirection { get; set; }
        [Parameter] public string Text { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "span");
            __builder.AddContent(1, Text);
            __builder.CloseElement();

            // A null direction falls to the default branch and shows the neutral unsorted icon.
            // Each branch has its own sequence number, so the renderer can tell the three icons
            // apart when the direction changes.
            switch (CurrentDirection)
            {
                case ListSortDirection.Ascending:
                    __builder.AddMarkupContent(2, "<span class=\"k-icon k-i-arrow-60-up\"></span>");
                    break;
                case ListSortDirection.Descending:
                    __builder.AddMarkupContent(3, "<span class=\"k-icon k-i-arrow-60-down-custom\"></span>");
                    break;
                default:
                    __builder.AddMarkupContent(4, "<span class=\"k-icon k-i-arrows-kpi\"></span>");
                    break;
            }
        }
    }
}
