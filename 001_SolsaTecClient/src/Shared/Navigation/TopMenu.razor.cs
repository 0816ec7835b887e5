/*
 * Renders expandable top-level menu entries. TopMenu draws a NavLink row of icon, header text and
 * a plus or minus icon. Clicking that row flips _expandSubMenu, and the child links are rendered
 * in a flush list only while it is set. ExpandableMenu is a thin wrapper that forwards its Label
 * as HeaderText, along with Icon and ChildContent, to a TopMenu.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace SolsaTec.Client.Shared.Navigation
{
    /// <summary>
    /// A top-level menu entry with an icon that opens and closes the links it holds.
    /// </summary>
    [Authorize]
    public class TopMenu : MenuItemBase
    {
        [Parameter]
        public string HeaderText { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Per instance and not stored anywhere: each menu starts collapsed and is collapsed again
        /// when the component is recreated.
        /// </summary>
        private bool _expandSubMenu = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item px-1");
            builder.OpenComponent<NavLink>(2);
            builder.AddAttribute(3, "class", "nav-link");
            // An EventCallback re-renders its receiver after the handler runs, so the icon and the
            // list update without calling StateHasChanged.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _expandSubMenu = !_expandSubMenu; }));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", "row");
                content.OpenElement(8, "div");
                content.AddAttribute(9, "class", "col-3");
                content.OpenComponent<BBIcon>(10);
                content.AddAttribute(11, "Icon", Icon);
                content.AddAttribute(12, "Class", "nav-icon");
                content.CloseComponent();
                content.CloseElement();
                content.OpenElement(13, "div");
                content.AddAttribute(14, "class", "pl-0 col-auto my-auto");
                content.OpenElement(15, "span");
                content.AddAttribute(16, "class", "align-middle");
                content.AddContent(17, HeaderText);
                content.CloseElement();
                content.CloseElement();
                content.OpenElement(18, "div");
                content.AddAttribute(19, "class", "col-auto my-auto ml-auto");
                content.OpenComponent<BBIcon>(20);
                content.AddAttribute(21, "Class", "category-icon");
                // Minus while the menu is open, plus while it is closed.
                content.AddAttribute(22, "Icon", _expandSubMenu ? "minus-icon" : "plus-icon");
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
            // A collapsed menu renders no child list at all, so its links are removed from the
            // page rather than hidden.
            if (_expandSubMenu)
            {
                builder.OpenElement(23, "ul");
                builder.AddAttribute(24, "class", "list-group list-group-flush");
                // ChildContent is placed as is; InternalNavLink and ExternalNavLink each render an
                // li element that fits this ul.
                builder.AddContent(25, ChildContent);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// The GARVOLIN menus' name for a top-level menu entry.
    /// </summary>
    [Authorize]
    public class ExpandableMenu : MenuItemBase
    {
        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TopMenu>(0);
            builder.AddAttribute(1, "Icon", Icon);
            builder.AddAttribute(2, "HeaderText", Label);
            // ChildContent is handed over unchanged, so the links render inside TopMenu's list.
            builder.AddAttribute(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }
}
