/*
 * Builds a generic paged table. Column components inside Header find the grid through a cascading
 * value and register their sort keys, and header clicks reach the grid through SetSort. Each
 * render sorts the items, then pages them, then draws the rows. The grid holds the registered
 * keys, the last sort it received from the parent, whether a header has been clicked, and the
 * current page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Grids
{
    /// <summary>
    /// A table of Items: Header holds the header cells (sortable columns register their keys here), Rows renders the
    /// cells of one item. Items keep the order they are given (CurrentSort only marks its column) until a column header is
    /// clicked, which sorts them by that column; paged by RowsPerPage; a row click raises OnRowClick.
    /// Pages count from 1 (an InitialPage below 1 is the first page).
    /// </summary>
    [CascadingTypeParameter(nameof(T))]
    public class BusinessBuilderGrid<T> : ComponentBase
    {
        [Parameter] public IEnumerable<T> Items { get; set; }
        [Parameter] public GridSort CurrentSort { get; set; }
        [Parameter] public EventCallback<T> OnRowClick { get; set; }
        [Parameter] public EventCallback<int> OnPageChange { get; set; }
        [Parameter] public int InitialPage { get; set; }
        [Parameter] public int RowsPerPage { get; set; } = 20;
        [Parameter] public RenderFragment Header { get; set; }
        [Parameter] public RenderFragment<T> Rows { get; set; }

        /// <summary>
        /// Holds the sort key for each column header, filled by sortable columns as they
        /// initialize. A repeated header replaces the earlier key, and a null header is stored
        /// under the empty string.
        /// </summary>
        private readonly Dictionary<string, Func<T, object>> _columns = new();
        /// <summary>
        /// Holds the CurrentSort object last taken from the parent. It is compared by reference to
        /// tell a new parameter from a re-render that passes the same one.
        /// </summary>
        private GridSort _receivedSort;
        /// <summary>
        /// Set to true once a header click applies Sort; until then, items keep their given order.
        /// </summary>
        private bool _sortClicked;
        private int _page;

        public GridSort Sort { get; private set; }

        /// <summary>
        /// Runs once, so later changes to InitialPage do not move the page. For example,
        /// InitialPage 0 gives page 1.
        /// </summary>
        protected override void OnInitialized() => _page = Math.Max(1, InitialPage);

        protected override void OnParametersSet()
        {
            // If the parent passes the same CurrentSort object as before, any sort set by a header
            // click stays in place.
            if (ReferenceEquals(CurrentSort, _receivedSort)) return;
            // A new CurrentSort turns click sorting off unless it is the very object the grid
            // already uses. That happens when the parent passes the sort from OnSortChange back
            // in, so the clicked sort stays in effect.
            _sortClicked &= ReferenceEquals(CurrentSort, Sort);
            Sort = _receivedSort = CurrentSort;
        }

        internal void AddColumn(string header, Func<T, object> sortBy) => _columns[header ?? string.Empty] = sortBy;

        internal void SetSort(GridSort sort)
        {
            Sort = sort;
            _sortClicked = true;
            // Called from a column's click handler, so the grid must ask for its own render; the
            // column's render does not redraw the rows.
            StateHasChanged();
        }

        private List<T> SortedItems()
        {
            var items = Items ?? Enumerable.Empty<T>();
            // Sorts only after a click and only for a header that has a registered key. An
            // unregistered header leaves the given order.
            if (_sortClicked && Sort?.ColumnHeader != null && _columns.TryGetValue(Sort.ColumnHeader, out var key))
            {
                // OrderBy and OrderByDescending are stable, so rows with equal keys keep their
                // given order.
                items = Sort.SortOrientation == SortOrientation.Descending ? items.OrderByDescending(key) : items.OrderBy(key);
            }
            return items.ToList();
        }

        private async Task ChangePage(int page)
        {
            _page = page;
            // Stores the page before telling the parent, so the next render shows it even if the
            // parent ignores the event.
            await OnPageChange.InvokeAsync(page);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var items = SortedItems();
            // A RowsPerPage below 1 is treated as 1, which keeps the division below from dividing
            // by zero.
            var rows = Math.Max(1, RowsPerPage);
            // Uses ceiling division: 45 items at 20 per page give (45 + 19) / 20 = 3 pages, and no
            // items still give 1 page.
            var pages = Math.Max(1, (items.Count + rows - 1) / rows);
            // Clamps a stale page after the list shrinks. On page 3 with 25 items left, pages is
            // 2, so page 2 shows while _page itself stays 3.
            var page = Math.Min(_page, pages);

            builder.OpenComponent<CascadingValue<BusinessBuilderGrid<T>>>(0);
            builder.AddAttribute(1, "Value", this);
            // The grid instance never changes, so fixing the cascade spares children a re-render
            // on its account.
            builder.AddAttribute(2, "IsFixed", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenElement(4, "div");
                b.AddAttribute(5, "class", "mud-table mud-simple-table mud-table-hover mud-elevation-1 bb-grid");
                b.OpenElement(6, "div");
                b.AddAttribute(7, "class", "mud-table-container");
                b.OpenElement(8, "table");
                b.OpenElement(9, "thead");
                b.OpenElement(10, "tr");
                b.AddContent(11, Header);
                b.CloseElement();
                b.CloseElement();
                b.OpenElement(12, "tbody");
                // For example, page 2 at 20 rows skips 20 items and shows items 21 to 40.
                foreach (var item in items.Skip((page - 1) * rows).Take(rows))
                {
                    b.OpenElement(13, "tr");
                    b.AddAttribute(14, "class", "bb-grid-row");
                    // Only rows with a listener get a pointer cursor and a click handler; each
                    // handler captures its own item.
                    if (OnRowClick.HasDelegate)
                    {
                        b.AddAttribute(15, "style", "cursor:pointer");
                        b.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, () => OnRowClick.InvokeAsync(item)));
                    }
                    b.AddContent(17, Rows, item);
                    b.CloseElement();
                }
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
                // The pager appears only when there is more than one page.
                if (pages > 1)
                {
                    b.OpenComponent<MudPagination>(18);
                    b.AddAttribute(19, "Count", pages);
                    b.AddAttribute(20, "Selected", page);
                    b.AddAttribute(21, "SelectedChanged", EventCallback.Factory.Create<int>(this, ChangePage));
                    b.AddAttribute(22, "Class", "pa-2 bb-grid-pager");
                    b.CloseComponent();
                }
                b.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
