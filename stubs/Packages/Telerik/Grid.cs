// Stand-in for Telerik UI for Blazor (not served here): TelerikGrid<T> renders a <table> with header sorting, a filter
// row (text input or FilterCellTemplate per column), search box, paging, grouping from its state, detail rows and a CSV
// "Excel" export; plus GridColumn, toolbar commands, grid state and event args, and the filter-cell helpers.
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace Telerik.Blazor.Components
{
    /// <summary>
    /// Holds only sorts, groups, filters, search and expanded rows. Telerik's GridState also has
    /// Page, Skip, ColumnStates, SelectedItems and edit state, so GetState, SetState and
    /// OnStateChanged here never save or restore the current page, column layout or selection.
    /// </summary>
    public class GridState<TItem>
    {
        public ICollection<SortDescriptor> SortDescriptors { get; set; } = new List<SortDescriptor>();
        public ICollection<GroupDescriptor> GroupDescriptors { get; set; } = new List<GroupDescriptor>();
        public ICollection<IFilterDescriptor> FilterDescriptors { get; set; } = new List<IFilterDescriptor>();
        public IFilterDescriptor SearchFilter { get; set; }
        public ICollection<TItem> ExpandedItems { get; set; } = new List<TItem>();
    }

    public class GridStateEventArgs<TItem>
    {
        public GridState<TItem> GridState { get; set; }
        public string PropertyName { get; set; }
    }

    public class GridRowRenderEventArgs { public object Item { get; set; } public string Class { get; set; } }
    public class GridRowClickEventArgs { public object Item { get; set; } public bool ShouldRender { get; set; } }
    public class GridRowExpandEventArgs { public object Item { get; set; } public bool ShouldRender { get; set; } }
    public class GridCommandEventArgs { }

    /// <summary>Given to a column's FilterCellTemplate: one FilterDescriptor for the column inside a composite.</summary>
    public class FilterCellTemplateContext
    {
        internal Func<FilterCellTemplateContext, bool, Task> Apply;
        public CompositeFilterDescriptor FilterDescriptor { get; internal set; }
        public Task FilterAsync() => Apply(this, true);
        public Task ClearFilterAsync() => Apply(this, false);
    }

    internal interface IGrid
    {
        void AddColumn(GridColumn column);
        void RemoveColumn(GridColumn column);
        Task Search(string text);
        void SetExport(string fileName, bool allPages);
        string ExportFileName { get; }
        string ExportHref();
    }

    public class TelerikGrid<TItem> : ComponentBase, IGrid
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool Pageable { get; set; }
        [Parameter] public int PageSize { get; set; } = 10;
        [Parameter] public bool Sortable { get; set; }
        [Parameter] public GridFilterMode FilterMode { get; set; }
        /// <summary>
        /// Resizable, Reorderable, Groupable, RowHeight, EditMode and ConvertEmptyStringToNull are
        /// accepted but never read. Columns can't be resized or dragged, no group panel appears and
        /// rows can't be edited, whereas Telerik's grid supports each of these.
        /// </summary>
        [Parameter] public bool Resizable { get; set; }
        [Parameter] public bool Reorderable { get; set; }
        [Parameter] public bool Groupable { get; set; }
        [Parameter] public GridScrollMode ScrollMode { get; set; }
        [Parameter] public decimal RowHeight { get; set; }
        [Parameter] public GridEditMode EditMode { get; set; }
        [Parameter] public bool ConvertEmptyStringToNull { get; set; }
        [Parameter] public EventCallback<GridStateEventArgs<TItem>> OnStateInit { get; set; }
        [Parameter] public EventCallback<GridStateEventArgs<TItem>> OnStateChanged { get; set; }
        [Parameter] public Action<GridRowRenderEventArgs> OnRowRender { get; set; }
        [Parameter] public EventCallback<GridRowClickEventArgs> OnRowClick { get; set; }
        [Parameter] public EventCallback<GridRowExpandEventArgs> OnRowExpand { get; set; }
        [Parameter] public RenderFragment GridColumns { get; set; }
        [Parameter] public RenderFragment GridToolBar { get; set; }
        [Parameter] public RenderFragment GridExport { get; set; }
        [Parameter] public RenderFragment GridSettings { get; set; }
        [Parameter] public RenderFragment<TItem> DetailTemplate { get; set; }

        readonly List<GridColumn> _columns = new();
        readonly Dictionary<GridColumn, FilterCellTemplateContext> _filterContexts = new();
        List<SortDescriptor> _sorts = new();
        List<GroupDescriptor> _groups = new();
        List<IFilterDescriptor> _filters = new();
        IFilterDescriptor _search;
        List<TItem> _expanded = new();
        int _page = 1, _pages = 1;
        bool _ready;
        string _exportFileName = "Export";
        bool _exportAllPages;

        /// <summary>
        /// With ScrollMode Virtual, paging turns off and every matching row is rendered at once,
        /// with no pager. Telerik's virtual scrolling uses PageSize, RowHeight and Height to render
        /// only the rows in view as the user scrolls.
        /// </summary>
        bool Paged => Pageable && ScrollMode != GridScrollMode.Virtual && PageSize > 0;

        // Like Telerik's grid, an ObservableCollection given as Data redraws the grid when items are added or removed.
        System.Collections.Specialized.INotifyCollectionChanged _observed;

        protected override void OnParametersSet()
        {
            if (ReferenceEquals(_observed, Data)) return;
            if (_observed != null) _observed.CollectionChanged -= Redraw;
            _observed = Data as System.Collections.Specialized.INotifyCollectionChanged;
            if (_observed != null) _observed.CollectionChanged += Redraw;
        }

        void Redraw(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => InvokeAsync(StateHasChanged);

        protected override async Task OnInitializedAsync()
        {
            var args = new GridStateEventArgs<TItem> { GridState = GetState() };
            await OnStateInit.InvokeAsync(args);
            Apply(args.GridState ?? new GridState<TItem>());
            _ready = true;
        }

        public GridState<TItem> GetState() => new()
        {
            SortDescriptors = new List<SortDescriptor>(_sorts),
            GroupDescriptors = new List<GroupDescriptor>(_groups),
            FilterDescriptors = new List<IFilterDescriptor>(_filters),
            SearchFilter = _search,
            ExpandedItems = new List<TItem>(_expanded),
        };

        public Task SetState(GridState<TItem> state)
        {
            Apply(state ?? new GridState<TItem>());
            StateHasChanged();
            return Task.CompletedTask;
        }

        void Apply(GridState<TItem> state)
        {
            _sorts = state.SortDescriptors?.ToList() ?? new();
            _groups = state.GroupDescriptors?.ToList() ?? new();
            _filters = state.FilterDescriptors?.ToList() ?? new();
            _search = state.SearchFilter;
            _expanded = state.ExpandedItems?.ToList() ?? new();
        }

        Task NotifyStateChanged(string property)
            => OnStateChanged.InvokeAsync(new GridStateEventArgs<TItem> { GridState = GetState(), PropertyName = property });

        void IGrid.AddColumn(GridColumn column) => _columns.Add(column);
        void IGrid.RemoveColumn(GridColumn column) => _columns.Remove(column);
        void IGrid.SetExport(string fileName, bool allPages) => (_exportFileName, _exportAllPages) = (fileName, allPages);
        /// <summary>
        /// The download name always ends in .csv, and the file is comma-separated text. Telerik's
        /// Excel export writes an .xlsx workbook.
        /// </summary>
        string IGrid.ExportFileName => _exportFileName + ".csv";

        Task IGrid.Search(string text)
        {
            _search = string.IsNullOrEmpty(text) ? null : new CompositeFilterDescriptor
            {
                LogicalOperator = FilterCompositionLogicalOperator.Or,
                FilterDescriptors = _columns.Where(c => MemberAccess.TypeOf(typeof(TItem), c.Field) == typeof(string))
                    .Select(c => (IFilterDescriptor)new FilterDescriptor { Member = c.Field, MemberType = typeof(string), Operator = FilterOperator.Contains, Value = text })
                    .ToList(),
            };
            _page = 1;
            StateHasChanged();
            return NotifyStateChanged("SearchFilter");
        }

        string IGrid.ExportHref()
        {
            var columns = _columns.Where(c => c.Field != null).ToList();
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(",", columns.Select(c => Csv(c.Title ?? c.Field))));
            foreach (var item in Query(!_exportAllPages).Data)
                csv.AppendLine(string.Join(",", columns.Select(c => Csv(CellText(c, item)))));
            return "data:text/csv;charset=utf-8," + Uri.EscapeDataString(csv.ToString());
        }

        static string Csv(string text) => "\"" + text?.Replace("\"", "\"\"") + "\"";

        static string CellText(GridColumn column, object item)
        {
            var value = MemberAccess.Get(item, column.Field);
            return column.DisplayFormat != null ? string.Format(CultureInfo.CurrentCulture, column.DisplayFormat, value) : value?.ToString();
        }

        DataSourceResult Query(bool paged)
        {
            var request = new DataSourceRequest { Filters = new List<IFilterDescriptor>(_filters) };
            if (_search != null) request.Filters.Add(_search);
            request.Sorts.AddRange(_groups.Select(g => new SortDescriptor(g.Member, ListSortDirection.Ascending)));
            request.Sorts.AddRange(_sorts);
            if (paged && Paged) (request.Page, request.PageSize) = (_page, PageSize);
            return Data.ToDataSourceResult(request);
        }

        static FilterOperator DefaultOperator(Type type) => type == typeof(string) ? FilterOperator.Contains : FilterOperator.IsEqualTo;

        FilterCellTemplateContext FilterContext(GridColumn column)
        {
            if (_filterContexts.TryGetValue(column, out var context)) return context;
            var type = MemberAccess.TypeOf(typeof(TItem), column.Field) ?? typeof(string);
            return _filterContexts[column] = new FilterCellTemplateContext
            {
                Apply = ApplyFilter,
                FilterDescriptor = new CompositeFilterDescriptor
                {
                    FilterDescriptors = { new FilterDescriptor { Member = column.Field, MemberType = type, Operator = DefaultOperator(type) } },
                },
            };
        }

        async Task ApplyFilter(FilterCellTemplateContext context, bool apply)
        {
            _filters.Remove(context.FilterDescriptor);
            if (apply) _filters.Add(context.FilterDescriptor);
            else
                foreach (var descriptor in context.FilterDescriptor.FilterDescriptors.OfType<FilterDescriptor>())
                    (descriptor.Value, descriptor.Operator) = (null, DefaultOperator(descriptor.MemberType));
            _page = 1;
            StateHasChanged();
            await NotifyStateChanged("FilterDescriptors");
        }

        Task FilterByText(FilterCellTemplateContext context, string text)
        {
            ((FilterDescriptor)context.FilterDescriptor.FilterDescriptors[0]).Value = text;
            return ApplyFilter(context, !string.IsNullOrEmpty(text));
        }

        Task SortBy(GridColumn column)
        {
            var current = _sorts.FirstOrDefault(s => s.Member == column.Field);
            _sorts = new List<SortDescriptor>();
            if (current == null) _sorts.Add(new SortDescriptor(column.Field, ListSortDirection.Ascending));
            else if (current.SortDirection == ListSortDirection.Ascending) _sorts.Add(new SortDescriptor(column.Field, ListSortDirection.Descending));
            return NotifyStateChanged("SortDescriptors");
        }

        async Task ToggleDetail(TItem item)
        {
            if (_expanded.Remove(item)) return;
            _expanded.Add(item);
            await OnRowExpand.InvokeAsync(new GridRowExpandEventArgs { Item = item, ShouldRender = true });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-grid " + Class);
            b.AddAttribute(2, "style", Width == null ? null : $"width:{Width}");
            // Columns, settings and toolbar first take their parameters; the table is rendered after them.
            b.OpenComponent<CascadingValue<IGrid>>(3);
            b.AddAttribute(4, "Value", this);
            b.AddAttribute(5, "IsFixed", true);
            b.AddAttribute(6, "ChildContent", (RenderFragment)(c =>
            {
                if (GridToolBar != null)
                {
                    c.OpenElement(0, "div");
                    c.AddAttribute(1, "class", "k-toolbar k-grid-toolbar");
                    c.AddContent(2, GridToolBar);
                    c.CloseElement();
                }
                c.AddContent(3, GridSettings);
                c.AddContent(4, GridExport);
                c.AddContent(5, GridColumns);
            }));
            b.CloseComponent();
            Deferred.Render(b, 7, RenderTable);
            b.CloseElement();
        }

        void RenderTable(RenderTreeBuilder b)
        {
            if (!_ready) return;
            var result = Query(true);
            _pages = Paged ? Math.Max(1, (result.Total + PageSize - 1) / PageSize) : 1;
            if (_page > _pages) (_page, result) = (_pages, Query(true));
            var columns = _columns.ToList();
            var span = columns.Count + (DetailTemplate != null ? 1 : 0);

            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-grid-content");
            b.AddAttribute(2, "style", Height == null ? null : $"max-height:{Height};overflow:auto");
            b.OpenElement(3, "table");
            b.AddAttribute(4, "class", "k-grid-table");
            b.AddAttribute(5, "style", "width:100%");
            b.OpenElement(6, "thead");
            b.OpenElement(7, "tr");
            if (DetailTemplate != null) b.AddMarkupContent(8, "<th class=\"k-hierarchy-cell k-header\"></th>");
            foreach (var column in columns)
            {
                var sortable = Sortable && column.Field != null;
                var sort = sortable ? _sorts.FirstOrDefault(s => s.Member == column.Field) : null;
                b.OpenElement(9, "th");
                b.AddAttribute(10, "class", "k-header");
                b.AddAttribute(11, "style", (column.Width == null ? "" : $"width:{column.Width};") + (sortable ? "cursor:pointer" : ""));
                if (sortable) b.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SortBy(column)));
                if (column.HeaderTemplate != null) b.AddContent(13, column.HeaderTemplate);
                else
                {
                    b.AddContent(14, column.Title ?? column.Field);
                    if (sort != null) b.AddMarkupContent(15, sort.SortDirection == ListSortDirection.Ascending ? " &#9650;" : " &#9660;");
                }
                b.CloseElement();
            }
            b.CloseElement();
            // FilterMenu draws the same filter row as FilterRow. Telerik's FilterMenu instead
            // opens a filter popup from each column header, and this stub has no such popup.
            if (FilterMode != GridFilterMode.None)
            {
                b.OpenElement(16, "tr");
                b.AddAttribute(17, "class", "k-filter-row");
                if (DetailTemplate != null) b.AddMarkupContent(18, "<td></td>");
                foreach (var column in columns)
                {
                    b.OpenElement(19, "td");
                    if (column.Field != null)
                    {
                        var context = FilterContext(column);
                        if (column.FilterCellTemplate != null) b.AddContent(20, column.FilterCellTemplate(context));
                        else
                        {
                            // Every column without a FilterCellTemplate gets a plain text box,
                            // whatever its type. Telerik shows an editor that matches the type,
                            // such as a numeric box or a date picker, along with an operator list.
                            // Here the text is stored as the filter value and converted when rows
                            // are compared: typing 5 in an int column finds rows equal to 5, while
                            // text that can't be converted never matches.
                            b.OpenElement(21, "input");
                            b.AddAttribute(22, "class", "k-textbox");
                            b.AddAttribute(23, "style", "width:100%");
                            b.AddAttribute(24, "value", ((FilterDescriptor)context.FilterDescriptor.FilterDescriptors[0]).Value);
                            b.AddAttribute(25, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => FilterByText(context, e.Value as string)));
                            b.CloseElement();
                        }
                    }
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();

            b.OpenElement(26, "tbody");
            object[] previousKeys = null;
            foreach (TItem item in result.Data)
            {
                var keys = _groups.Select(g => MemberAccess.Get(item, g.Member)).ToArray();
                for (var level = 0; level < keys.Length; level++)
                {
                    if (previousKeys != null && Enumerable.Range(0, level + 1).All(i => Equals(previousKeys[i], keys[i]))) continue;
                    b.OpenElement(27, "tr");
                    b.AddAttribute(28, "class", "k-grouping-row");
                    b.OpenElement(29, "td");
                    b.AddAttribute(30, "colspan", span);
                    b.AddAttribute(31, "style", $"padding-left:{level + 1}em;font-weight:bold");
                    b.AddContent(32, $"{_columns.FirstOrDefault(c => c.Field == _groups[level].Member)?.Title ?? _groups[level].Member}: {keys[level]}");
                    b.CloseElement();
                    b.CloseElement();
                }
                previousKeys = keys;

                var row = new GridRowRenderEventArgs { Item = item };
                OnRowRender?.Invoke(row);
                var expanded = DetailTemplate != null && _expanded.Contains(item);
                b.OpenElement(33, "tr");
                b.SetKey(item);
                b.AddAttribute(34, "class", "k-master-row " + row.Class);
                if (OnRowClick.HasDelegate)
                    b.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRowClick.InvokeAsync(new GridRowClickEventArgs { Item = item })));
                if (DetailTemplate != null)
                {
                    b.OpenElement(36, "td");
                    b.AddAttribute(37, "class", "k-hierarchy-cell");
                    b.OpenElement(38, "a");
                    b.AddAttribute(39, "role", "button");
                    b.AddAttribute(40, "class", expanded ? "k-icon k-i-collapse" : "k-icon k-i-expand");
                    b.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleDetail(item)));
                    b.AddEventStopPropagationAttribute(42, "onclick", true);
                    b.AddContent(43, expanded ? "\u2212" : "+");
                    b.CloseElement();
                    b.CloseElement();
                }
                foreach (var column in columns)
                {
                    b.OpenElement(44, "td");
                    if (column.Template != null) b.AddContent(45, column.Template(item));
                    else b.AddContent(46, CellText(column, item));
                    b.CloseElement();
                }
                b.CloseElement();
                if (expanded)
                {
                    b.OpenElement(47, "tr");
                    b.AddAttribute(48, "class", "k-detail-row");
                    b.AddMarkupContent(49, "<td class=\"k-hierarchy-cell\"></td>");
                    b.OpenElement(50, "td");
                    b.AddAttribute(51, "colspan", span - 1);
                    b.AddContent(52, DetailTemplate(item));
                    b.CloseElement();
                    b.CloseElement();
                }
            }
            if (result.Total == 0)
                b.AddMarkupContent(53, $"<tr class=\"k-grid-norecords\"><td colspan=\"{span}\">No records available.</td></tr>");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            if (!Paged) return;
            b.OpenElement(54, "div");
            b.AddAttribute(55, "class", "k-pager-wrap k-grid-pager");
            var first = Math.Max(1, Math.Min(_page - 4, _pages - 9));
            PagerButton(b, 56, "\u00ab", 1, false);
            PagerButton(b, 57, "\u2039", _page - 1, false);
            for (var page = first; page <= Math.Min(_pages, first + 9); page++) PagerButton(b, 58, page.ToString(), page, page == _page);
            PagerButton(b, 59, "\u203a", _page + 1, false);
            PagerButton(b, 60, "\u00bb", _pages, false);
            var from = result.Total == 0 ? 0 : (_page - 1) * PageSize + 1;
            b.AddMarkupContent(61, $"<span class=\"k-pager-info\">{from} - {Math.Min(_page * PageSize, result.Total)} of {result.Total} items</span>");
            b.CloseElement();
        }

        void PagerButton(RenderTreeBuilder b, int sequence, string text, int page, bool selected)
        {
            b.OpenRegion(sequence);
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", selected ? "k-link k-selected" : "k-link");
            b.AddAttribute(3, "disabled", page < 1 || page > _pages || page == _page);
            // Clicking a page button only sets _page and redraws through the event callback.
            // OnStateChanged is not raised, because this GridState has no page to report.
            b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _page = page));
            b.AddContent(5, text);
            b.CloseElement();
            b.CloseRegion();
        }
    }

    public class GridColumn : ComponentBase, IDisposable
    {
        [CascadingParameter] internal IGrid Grid { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string DisplayFormat { get; set; }
        [Parameter] public RenderFragment<object> Template { get; set; }
        [Parameter] public RenderFragment HeaderTemplate { get; set; }
        [Parameter] public RenderFragment<FilterCellTemplateContext> FilterCellTemplate { get; set; }
        [Parameter] public bool Editable { get; set; } = true;
        [Parameter] public bool Reorderable { get; set; } = true;

        protected override void OnInitialized() => Grid?.AddColumn(this);
        protected override void BuildRenderTree(RenderTreeBuilder builder) { }
        public void Dispose() => Grid?.RemoveColumn(this);
    }

    /// <summary>A toolbar button; the "ExcelExport" command downloads the grid's rows as CSV.</summary>
    public class GridCommandButton : ComponentBase
    {
        [CascadingParameter] internal IGrid Grid { get; set; }
        [Parameter] public string Command { get; set; }
        [Parameter] public string Icon { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public EventCallback<GridCommandEventArgs> OnClick { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var export = Command == "ExcelExport" && Grid != null;
            // Only the ExcelExport command does anything of its own. Telerik commands such as Add,
            // Edit, Save or CsvExport change the grid, but here they render a button that just
            // raises OnClick.
            b.OpenElement(0, export ? "a" : "button");
            b.AddAttribute(1, "class", "k-button " + Class);
            if (export)
            {
                b.AddAttribute(2, "download", Grid.ExportFileName);
                // The CSV is built each time the button renders, not when it is clicked. So the
                // link holds the rows, filters and page as they were at that render. Telerik's
                // export builds its file on click.
                b.AddAttribute(3, "href", Grid.ExportHref());
            }
            else
            {
                b.AddAttribute(4, "type", "button");
                b.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync(new GridCommandEventArgs())));
            }
            if (Icon != null) b.AddMarkupContent(6, $"<span class=\"k-icon k-i-{Icon}\"></span> ");
            b.AddContent(7, ChildContent);
            b.CloseElement();
        }
    }

    public class GridExcelExport : ComponentBase
    {
        [CascadingParameter] internal IGrid Grid { get; set; }
        [Parameter] public string FileName { get; set; }
        [Parameter] public bool AllPages { get; set; }
        protected override void OnParametersSet() => Grid?.SetExport(FileName, AllPages);
    }

    /// <summary>Searches every string column of the grid (Contains, case-insensitive) after DebounceDelay ms.</summary>
    public class GridSearchBox : ComponentBase
    {
        [CascadingParameter] internal IGrid Grid { get; set; }
        [Parameter] public int DebounceDelay { get; set; } = 300;
        CancellationTokenSource _pending;

        async Task Changed(ChangeEventArgs e)
        {
            _pending?.Cancel();
            var pending = _pending = new CancellationTokenSource();
            try { await Task.Delay(DebounceDelay, pending.Token); }
            catch (TaskCanceledException) { return; }
            await Grid.Search(e.Value as string);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", "k-grid-search");
            b.OpenElement(2, "input");
            b.AddAttribute(3, "class", "k-textbox");
            b.AddAttribute(4, "type", "search");
            b.AddAttribute(5, "placeholder", "Search...");
            b.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Changed));
            b.CloseElement();
            b.CloseElement();
        }
    }

    /// <summary>The clear button of a filter cell, shown while the cell filters.</summary>
    public class GridColumnFilterResetButton : ComponentBase
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public Func<Task> ClearFilter { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (Visible) Popup.Button(b, 0, "\u00d7", "k-button k-button-icon", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
        }
    }
}

namespace Telerik.Blazor.Components.Common.Filters.FilterList
{
    /// <summary>Picks the operator of a filter cell; the choice depends on the column type.</summary>
    public class TelerikFilterList : ComponentBase
    {
        static readonly FilterOperator[] TextOperators =
        {
            FilterOperator.Contains, FilterOperator.DoesNotContain, FilterOperator.StartsWith, FilterOperator.EndsWith,
            FilterOperator.IsEqualTo, FilterOperator.IsNotEqualTo,
        };
        static readonly FilterOperator[] ValueOperators =
        {
            FilterOperator.IsEqualTo, FilterOperator.IsNotEqualTo, FilterOperator.IsGreaterThanOrEqualTo,
            FilterOperator.IsGreaterThan, FilterOperator.IsLessThanOrEqualTo, FilterOperator.IsLessThan,
        };

        [Parameter] public Type PropType { get; set; }
        [Parameter] public string PopupWidth { get; set; }
        [Parameter] public FilterOperator Value { get; set; }
        [Parameter] public EventCallback<FilterOperator> ValueChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "select");
            b.AddAttribute(1, "class", "k-dropdownlist");
            b.AddAttribute(2, "value", Value.ToString());
            b.AddAttribute(3, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                Value = Enum.Parse<FilterOperator>((string)e.Value);
                return ValueChanged.InvokeAsync(Value);
            }));
            foreach (var op in PropType == typeof(string) ? TextOperators : ValueOperators)
            {
                b.OpenElement(4, "option");
                b.AddAttribute(5, "value", op.ToString());
                b.AddContent(6, op.ToString().SplitPascalCase());
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
