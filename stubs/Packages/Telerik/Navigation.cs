// Stand-in for Telerik UI for Blazor (not served here): TelerikMenu (nested <ul> of links), TabStrip, TileLayout,
// TreeView (flat data bound by Id/ParentId) and ListView with its command button.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.DataSource;

namespace Telerik.Blazor.Components
{
    /// <summary>Items show TextField with the icon class of IconClassField or IconField, link to UrlField and open
    /// ItemsField as a submenu on hover or click; every click raises OnClick with the item.</summary>
    public class TelerikMenu<TItem> : ComponentBase
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public string TextField { get; set; } = "Text";
        [Parameter] public string UrlField { get; set; } = "Url";
        [Parameter] public string ItemsField { get; set; } = "Items";
        [Parameter] public string IconField { get; set; } = "Icon";
        [Parameter] public string IconClassField { get; set; } = "IconClass";
        [Parameter] public EventCallback<TItem> OnClick { get; set; }

        readonly HashSet<TItem> _open = new();

        protected override void BuildRenderTree(RenderTreeBuilder b) => RenderItems(b, Data, true);

        void RenderItems(RenderTreeBuilder b, IEnumerable<TItem> items, bool root)
        {
            b.OpenElement(0, "ul");
            b.AddAttribute(1, "class", root ? "k-menu k-menu-horizontal" : "k-menu-group");
            b.AddAttribute(2, "style", root ? "display:flex;list-style:none;margin:0;padding:0"
                : "list-style:none;margin:0;padding:0;position:absolute;right:0;min-width:12em;background:#fff;border:1px solid #ddd;z-index:10003");
            foreach (var item in items ?? Enumerable.Empty<TItem>())
            {
                var children = MemberAccess.Get(item, ItemsField) as IEnumerable<TItem>;
                var icon = MemberAccess.Get(item, IconClassField) ?? MemberAccess.Get(item, IconField);
                b.OpenElement(3, "li");
                b.AddAttribute(4, "class", "k-item k-menu-item");
                b.AddAttribute(5, "style", "position:relative");
                if (children != null)
                {
                    b.AddAttribute(6, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () => _open.Add(item)));
                    b.AddAttribute(7, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, () => _open.Remove(item)));
                }
                b.OpenElement(8, "a");
                b.AddAttribute(9, "class", "k-link k-menu-link");
                b.AddAttribute(10, "href", MemberAccess.Get(item, UrlField) as string);
                b.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Click(item, children != null)));
                if (icon != null) b.AddMarkupContent(12, $"<span class=\"{icon}\"></span>");
                b.AddContent(13, MemberAccess.Get(item, TextField));
                b.CloseElement();
                if (children != null && _open.Contains(item))
                {
                    b.OpenRegion(14);
                    RenderItems(b, children, false);
                    b.CloseRegion();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }

        Task Click(TItem item, bool hasChildren)
        {
            if (!hasChildren) _open.Clear();
            else if (!_open.Remove(item)) _open.Add(item);
            return OnClick.InvokeAsync(item);
        }
    }

    public class TelerikTabStrip : ComponentBase
    {
        [Parameter] public int ActiveTabIndex { get; set; }
        [Parameter] public EventCallback<int> ActiveTabIndexChanged { get; set; }
        [Parameter] public TabPosition TabPosition { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal readonly List<TabStripTab> Tabs = new();

        internal void Add(TabStripTab tab)
        {
            Tabs.Add(tab);
            StateHasChanged();
        }

        internal bool IsActive(TabStripTab tab) => Tabs.IndexOf(tab) == ActiveTabIndex;

        Task Select(int index) => ActiveTabIndexChanged.InvokeAsync(ActiveTabIndex = index);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            // Only Left changes the layout in this stub. Top, Bottom and Right all put the tabs
            // above the content, while Telerik places them on the named side.
            var left = TabPosition == TabPosition.Left;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", left ? "k-tabstrip k-tabstrip-left" : "k-tabstrip k-tabstrip-top");
            b.AddAttribute(2, "style", left ? "display:flex" : null);
            b.OpenElement(3, "ul");
            b.AddAttribute(4, "class", "k-tabstrip-items k-reset");
            b.AddAttribute(5, "style", "list-style:none;margin:0;padding:0;display:flex" + (left ? ";flex-direction:column" : ""));
            for (var i = 0; i < Tabs.Count; i++)
            {
                var index = i;
                b.OpenElement(6, "li");
                b.AddAttribute(7, "class", index == ActiveTabIndex ? "k-item k-active" : "k-item");
                b.AddAttribute(8, "style", "cursor:pointer;padding:.5em 1em");
                b.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Select(index)));
                b.AddMarkupContent(10, $"<span class=\"k-link\">{System.Net.WebUtility.HtmlEncode(Tabs[index].Title)}</span>");
                b.CloseElement();
            }
            b.CloseElement();
            b.OpenElement(11, "div");
            b.AddAttribute(12, "style", "flex:1");
            b.OpenComponent<CascadingValue<TelerikTabStrip>>(13);
            b.AddAttribute(14, "Value", this);
            b.AddAttribute(15, "IsFixed", true);
            b.AddAttribute(16, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class TabStripTab : ComponentBase, IDisposable
    {
        [CascadingParameter] TelerikTabStrip Strip { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void OnInitialized() => Strip.Add(this);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Strip.IsActive(this)) return;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-content k-active");
            b.AddContent(2, ChildContent);
            b.CloseElement();
        }

        public void Dispose() => Strip.Tabs.Remove(this);
    }

    public class TelerikTileLayout : ComponentBase
    {
        [Parameter] public int Columns { get; set; } = 1;
        [Parameter] public string RowHeight { get; set; }
        [Parameter] public RenderFragment TileLayoutItems { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-tilelayout");
            b.AddAttribute(2, "style", $"display:grid;gap:16px;grid-template-columns:repeat({Columns},1fr);" + (RowHeight == null ? "" : $"grid-auto-rows:{RowHeight}"));
            b.AddContent(3, TileLayoutItems);
            b.CloseElement();
        }
    }

    public class TileLayoutItem : ComponentBase
    {
        [Parameter] public string HeaderText { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public RenderFragment Content { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-tilelayout-item k-card " + Class);
            if (HeaderText != null) b.AddMarkupContent(2, $"<div class=\"k-tilelayout-item-header k-card-header\">{System.Net.WebUtility.HtmlEncode(HeaderText)}</div>");
            b.OpenElement(3, "div");
            b.AddAttribute(4, "class", "k-tilelayout-item-body k-card-body");
            b.AddContent(5, Content);
            b.CloseElement();
            b.CloseElement();
        }
    }

    /// <summary>Builds the tree from flat Data: an item's children carry its Id in ParentIdField; shows Text.</summary>
    public class TelerikTreeView : ComponentBase
    {
        [Parameter] public IEnumerable<object> Data { get; set; }
        [Parameter] public RenderFragment TreeViewBindings { get; set; }
        /// <summary>
        /// SelectionMode is ignored. A click always selects just the clicked item, even where
        /// Telerik's Multiple mode would add to the selection or its None mode would select
        /// nothing.
        /// </summary>
        [Parameter] public TreeViewSelectionMode SelectionMode { get; set; }
        [Parameter] public EventCallback<IEnumerable<object>> SelectedItemsChanged { get; set; }
        [Parameter] public IEnumerable<object> ExpandedItems { get; set; }
        [Parameter] public EventCallback<IEnumerable<object>> ExpandedItemsChanged { get; set; }

        internal string ParentIdField = "ParentId";
        object _selected;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<CascadingValue<TelerikTreeView>>(0);
            b.AddAttribute(1, "Value", this);
            b.AddAttribute(2, "IsFixed", true);
            b.AddAttribute(3, "ChildContent", TreeViewBindings);
            b.CloseComponent();
            Deferred.Render(b, 4, tree =>
            {
                var items = Data?.ToList() ?? new List<object>();
                // Ids and labels always come from properties named Id and Text. Only ParentIdField
                // is taken from TreeViewBinding, while Telerik's binding also lets IdField,
                // TextField and other fields name them.
                var ids = items.Select(i => MemberAccess.Get(i, "Id")).ToHashSet();
                var children = items.ToLookup(i => MemberAccess.Get(i, ParentIdField));
                RenderLevel(tree, items.Where(i => !ids.Contains(MemberAccess.Get(i, ParentIdField))), children);
            });
        }

        void RenderLevel(RenderTreeBuilder b, IEnumerable<object> level, ILookup<object, object> children)
        {
            b.OpenElement(0, "ul");
            b.AddAttribute(1, "class", "k-treeview-lines k-treeview-group");
            b.AddAttribute(2, "style", "list-style:none;padding-left:1em");
            foreach (var item in level)
            {
                var id = MemberAccess.Get(item, "Id");
                var kids = id == null ? new List<object>() : children[id].ToList();
                var open = kids.Count > 0 && ExpandedItems?.Contains(item) == true;
                b.OpenElement(3, "li");
                b.AddAttribute(4, "class", "k-treeview-item");
                if (kids.Count > 0)
                {
                    b.OpenElement(5, "span");
                    b.AddAttribute(6, "class", open ? "k-icon k-i-collapse" : "k-icon k-i-expand");
                    b.AddAttribute(7, "style", "cursor:pointer");
                    b.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Toggle(item)));
                    b.AddContent(9, open ? "\u25be " : "\u25b8 ");
                    b.CloseElement();
                }
                b.OpenElement(10, "span");
                b.AddAttribute(11, "class", Equals(item, _selected) ? "k-treeview-leaf k-selected" : "k-treeview-leaf");
                b.AddAttribute(12, "style", "cursor:pointer");
                b.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedItemsChanged.InvokeAsync(new List<object> { (_selected = item) })));
                b.AddContent(14, MemberAccess.Get(item, "Text"));
                b.CloseElement();
                if (open)
                {
                    b.OpenRegion(15);
                    RenderLevel(b, kids, children);
                    b.CloseRegion();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }

        Task Toggle(object item)
        {
            var expanded = (ExpandedItems ?? Enumerable.Empty<object>()).ToList();
            if (!expanded.Remove(item)) expanded.Add(item);
            ExpandedItems = expanded;
            return ExpandedItemsChanged.InvokeAsync(expanded);
        }
    }

    public class TreeViewBinding : ComponentBase
    {
        [CascadingParameter] TelerikTreeView TreeView { get; set; }
        [Parameter] public string ParentIdField { get; set; } = "ParentId";
        protected override void OnParametersSet() => TreeView.ParentIdField = ParentIdField;
    }

    public class ListViewCommandEventArgs { public object Item { get; set; } }

    internal interface IListView { Task Command(string name, object item); }

    public class TelerikListView<TItem> : ComponentBase, IListView
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public EventCallback<ListViewCommandEventArgs> OnDelete { get; set; }
        [Parameter] public RenderFragment<TItem> Template { get; set; }

        /// <summary>
        /// Only the "Delete" command reaches a handler; every other name does nothing. Telerik's
        /// list view also handles Add, Edit, Save and Cancel commands.
        /// </summary>
        Task IListView.Command(string name, object item)
            => name == "Delete" ? OnDelete.InvokeAsync(new ListViewCommandEventArgs { Item = item }) : Task.CompletedTask;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-listview " + Class);
            b.OpenComponent<CascadingValue<IListView>>(2);
            b.AddAttribute(3, "Value", this);
            b.AddAttribute(4, "IsFixed", true);
            b.AddAttribute(5, "ChildContent", (RenderFragment)(list =>
            {
                foreach (var item in Data ?? Enumerable.Empty<TItem>())
                {
                    list.OpenComponent<CascadingValue<object>>(0);
                    list.AddAttribute(1, "Name", "ListViewItem");
                    list.AddAttribute(2, "Value", item);
                    list.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenElement(0, "div");
                        row.AddAttribute(1, "class", "k-listview-item");
                        row.AddContent(2, Template?.Invoke(item));
                        row.CloseElement();
                    }));
                    list.CloseComponent();
                }
            }));
            b.CloseComponent();
            b.CloseElement();
        }
    }

    /// <summary>Raises the list view's command (OnDelete for "Delete") for the item it is rendered in.</summary>
    public class ListViewCommandButton : ComponentBase
    {
        [CascadingParameter] IListView ListView { get; set; }
        [CascadingParameter(Name = "ListViewItem")] object Item { get; set; }
        [Parameter] public string Command { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", "k-button " + Class);
            b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ListView.Command(Command, Item)));
            b.AddContent(4, ChildContent);
            b.CloseElement();
        }
    }
}
