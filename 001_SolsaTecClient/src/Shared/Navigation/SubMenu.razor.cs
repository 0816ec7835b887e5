/*
 * Renders a collapsible navigation item: a header link showing HeaderText with a plus or minus
 * icon, and below it the caller's ChildContent in a list only while expanded. Clicking the header
 * flips a private flag. The next render reads that flag to choose the icon and to decide whether
 * to emit the child list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace SolsaTec.Client.Shared.Navigation
{
    [Authorize]
    public class SubMenu : ComponentBase
    {
        [Parameter]
        public string HeaderText { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Starts collapsed and belongs to each instance; the parent can neither set nor read it.
        /// </summary>
        private bool _expandSubMenu = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item");

            builder.OpenComponent<NavLink>(2);
            builder.AddAttribute(3, "class", "nav-link container");
            // The callback is created with this component as receiver, so Blazor re-renders
            // SubMenu after the toggle without an explicit StateHasChanged.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _expandSubMenu = !_expandSubMenu; }));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", "row");

                content.OpenElement(8, "div");
                content.AddAttribute(9, "class", "col-auto");
                content.OpenElement(10, "span");
                content.AddAttribute(11, "class", "align-middle");
                content.AddContent(12, HeaderText);
                content.CloseElement();
                content.CloseElement();

                // Minus marks an open group and plus a closed one. Both branches use the same
                // wrapper class, so only the icon changes.
                if (_expandSubMenu)
                {
                    content.OpenElement(13, "div");
                    content.AddAttribute(14, "class", "col-auto my-auto ml-auto");
                    content.OpenComponent<BBIcon>(15);
                    content.AddAttribute(16, "class", "category-icon");
                    content.AddAttribute(17, "Icon", "minus-icon");
                    content.CloseComponent();
                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(18, "div");
                    content.AddAttribute(19, "class", "col-auto my-auto ml-auto");
                    content.OpenComponent<BBIcon>(20);
                    content.AddAttribute(21, "class", "category-icon");
                    content.AddAttribute(22, "Icon", "plus-icon");
                    content.CloseComponent();
                    content.CloseElement();
                }

                content.CloseElement();
            }));
            builder.CloseComponent();

            // When collapsed, the child list is left out of the render tree entirely. Child
            // components are therefore removed and rebuilt on the next expand instead of just
            // being hidden.
            if (_expandSubMenu)
            {
                builder.OpenElement(23, "ul");
                builder.AddAttribute(24, "class", "list-group list-group-flush");
                builder.AddAttribute(25, "slot", "nav-group-items");
                builder.AddContent(26, ChildContent);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
