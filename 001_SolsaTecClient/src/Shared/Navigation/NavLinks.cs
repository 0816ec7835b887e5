/*
 * Defines the menu link components. Links inside a menu are list items, and top-level entries
 * carry an icon. Each is either a NavLink to a page of this site or a plain anchor with role
 * button for another site. LinkText, Attributes, OnClickHandler and, for the external kinds,
 * IconClassNames come from the base classes. The two top-level entries share NavMenuItemRow for
 * their icon-and-text row.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace SolsaTec.Client.Shared.Navigation
{
    /// <summary>
    /// A link inside a menu to a page of this site.
    /// </summary>
    [Authorize]
    public class InternalNavLink : NavLinkBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item");
            builder.OpenComponent<NavLink>(2);
            builder.AddAttribute(3, "class", "nav-link");
            // Extra attributes such as href pass through to NavLink; because they come after
            // class, an entry named class replaces nav-link, since the later attribute wins.
            builder.AddMultipleAttributes(4, Attributes);
            // Clicks also invoke OnClickHandler, as the NavLink receives the onclick as an extra
            // attribute.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickHandler.InvokeAsync()));
            // LinkText is added as text, so it is encoded and never parsed as markup.
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(link => link.AddContent(7, LinkText)));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// A link inside a menu that opens another site in a new tab, or runs its click handler.
    /// </summary>
    [Authorize]
    public class ExternalNavLink : ExternalNavLinkBase
    {
        /// <summary>
        /// Virtual so that a subclass can change the anchor's classes, as ExternalNavLinkNoMargin
        /// does.
        /// </summary>
        protected virtual string LinkClass => "nav-link";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item");
            builder.OpenElement(2, "a");
            builder.AddAttribute(3, "class", LinkClass);
            builder.AddAttribute(4, "role", "button");
            // Attributes come after class and role, so an entry with either name replaces them.
            builder.AddMultipleAttributes(5, Attributes);
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickHandler.InvokeAsync()));
            builder.AddContent(7, LinkText);
            // A small external-link icon follows the text, with IconClassNames added after the
            // ml-2 margin class.
            builder.OpenComponent<BBIcon>(8);
            builder.AddAttribute(9, "Icon", "external-link-icon");
            builder.AddAttribute(10, "Class", $"ml-2 {IconClassNames}");
            builder.AddAttribute(11, "Style", "height: 0.8em; width: 0.8em");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    [Authorize]
    public class ExternalNavLinkNoMargin : ExternalNavLink
    {
        /// <summary>
        /// The Bootstrap px-0 class removes the link's horizontal padding.
        /// </summary>
        protected override string LinkClass => "nav-link px-0";
    }

    /// <summary>
    /// A top-level menu entry with an icon that opens another site in a new tab.
    /// </summary>
    [Authorize]
    public class ExternalNavLinkMenuItem : ExternalNavLinkBase
    {
        [Parameter]
        public string Icon { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item px-1");
            builder.OpenElement(2, "a");
            builder.AddAttribute(3, "class", "nav-link");
            builder.AddAttribute(4, "role", "button");
            builder.AddMultipleAttributes(5, Attributes);
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickHandler.InvokeAsync()));
            // Passing true for external makes the row add the external-link icon at its right end.
            builder.AddContent(7, (RenderFragment)(row => NavMenuItemRow.Render(row, Icon, LinkText, true, IconClassNames)));
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// A top-level menu entry with an icon that opens a page of this site.
    /// </summary>
    [Authorize]
    public class InternalNavLinkMenuItem : NavLinkBase
    {
        [Parameter]
        public string Icon { get; set; }

        /// <summary>
        /// Declared here, while the external entries take IconClassNames from ExternalNavLinkBase.
        /// </summary>
        [Parameter]
        public string IconClassNames { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item px-1");
            builder.OpenComponent<NavLink>(2);
            builder.AddAttribute(3, "class", "nav-link");
            builder.AddMultipleAttributes(4, Attributes);
            // Passing false for external leaves out the external-link icon; no onclick is attached
            // to this entry.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(row => NavMenuItemRow.Render(row, Icon, LinkText, false, IconClassNames)));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    internal static class NavMenuItemRow
    {
        /// <summary>
        /// The row of a top-level menu entry: icon, text and, for links to other sites, the external-link icon.
        /// </summary>
        public static void Render(RenderTreeBuilder row, string icon, string text, bool external, string iconClassNames)
        {
            // Runs inside the caller's RenderFragment, whose sequence numbers start afresh, so
            // numbering from 0 here does not clash with the caller's.
            row.OpenElement(0, "div");
            row.AddAttribute(1, "class", "row");
            row.OpenElement(2, "div");
            // The icon takes three of Bootstrap's twelve grid columns; the text column sizes to
            // its content.
            row.AddAttribute(3, "class", "col-3");
            row.OpenComponent<BBIcon>(4);
            row.AddAttribute(5, "Icon", icon);
            row.AddAttribute(6, "Class", $"nav-icon {iconClassNames}");
            row.CloseComponent();
            row.CloseElement();
            row.OpenElement(7, "div");
            row.AddAttribute(8, "class", "pl-0 col-auto my-auto");
            row.OpenElement(9, "span");
            row.AddAttribute(10, "class", "align-middle");
            row.AddContent(11, text);
            row.CloseElement();
            row.CloseElement();
            if (external)
            {
                row.OpenElement(12, "div");
                // ml-auto pushes the external-link icon to the right end of the row.
                row.AddAttribute(13, "class", "col-auto my-auto ml-auto");
                row.OpenComponent<BBIcon>(14);
                row.AddAttribute(15, "Icon", "external-link-icon");
                row.AddAttribute(16, "Style", "height: 0.8em; width: 0.8em");
                row.CloseComponent();
                row.CloseElement();
            }
            row.CloseElement();
        }
    }
}
