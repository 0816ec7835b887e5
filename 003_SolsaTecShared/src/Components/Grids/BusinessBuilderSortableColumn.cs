/*
 * Renders a clickable header span that works inside a BusinessBuilderGrid. It registers its sort
 * key with the grid when initialized, sets the grid's sort when clicked and reports that sort to
 * the parent. It shows an arrow for the direction whenever the grid's Sort names its header.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Grids
{
    /// <summary>A header that sorts its grid by SortBy when clicked (ascending first, then flips) and reports the sort.</summary>
    public class BusinessBuilderSortableColumn<T> : ComponentBase
    {
        [CascadingParameter] public BusinessBuilderGrid<T> Grid { get; set; }
        [Parameter] public Func<T, object> SortBy { get; set; }
        [Parameter] public string ColumnHeader { get; set; }
        [Parameter] public EventCallback<GridSort> OnSortChange { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Registration runs once, at first initialization, so changing SortBy or ColumnHeader
        /// later does not reach the grid.
        /// </summary>
        protected override void OnInitialized() => Grid?.AddColumn(ColumnHeader, SortBy);

        private bool IsSorted => Grid?.Sort?.ColumnHeader == ColumnHeader;

        private async Task Clicked()
        {
            // Clicking the column while it is sorted ascending gives descending. Any other state,
            // including descending or a different column, gives ascending.
            var orientation = IsSorted && Grid.Sort.SortOrientation == SortOrientation.Ascending ? SortOrientation.Descending : SortOrientation.Ascending;
            var sort = new GridSort(ColumnHeader, orientation);
            // The grid is updated before OnSortChange fires, so a parent that passes this same
            // GridSort back as CurrentSort keeps the clicked sort.
            Grid?.SetSort(sort);
            await OnSortChange.InvokeAsync(sort);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "bb-sortable-column");
            builder.AddAttribute(2, "style", "cursor:pointer; display:inline-flex; align-items:center");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, Clicked));
            builder.AddContent(4, ChildContent);
            if (IsSorted)
            {
                builder.OpenComponent<MudIcon>(5);
                // The arrow follows the grid's current Sort, which can come from the parent's
                // CurrentSort before any click.
                builder.AddAttribute(6, "Icon", Grid.Sort.SortOrientation == SortOrientation.Ascending ? Icons.Material.Filled.ArrowUpward : Icons.Material.Filled.ArrowDownward);
                builder.AddAttribute(7, "Size", Size.Small);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }
}
