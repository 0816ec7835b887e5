/*
 * Renders one collapsible group in the analytics navigation. A header NavLink shows the category
 * name with a plus or minus icon, and each click toggles the component's private _expandCategory
 * flag. While the group is expanded, it lists one NavLink per report, whose href is built from
 * slugged category and report names plus the report id.
 */
using SolsaTec.Shared.PowerBI;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;

namespace SolsaTec.Client.Shared.Analytics
{
    [Authorize]
    public class ReportCategory : ComponentBase
    {
        [Parameter]
        public string CategoryName { get; set; }
        /// <summary>
        /// Only spaces become hyphens before lowercasing, so "Sales Summary" becomes
        /// "sales-summary"; other punctuation is kept as is.
        /// </summary>
        private string CategoryPathName => CategoryName.Replace(' ', '-').ToLower();
        [Parameter]
        public List<Report> Reports { get; set; }

        /// <summary>
        /// Each instance starts collapsed and keeps its own state, which is lost when the component
        /// is recreated.
        /// </summary>
        private bool _expandCategory = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<NavLink>(0);
            builder.AddAttribute(1, "class", "nav-link container");
            // The click handler is an EventCallback, so Blazor re-renders this component after the
            // toggle and the icon and list update.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _expandCategory = !_expandCategory;
            }));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(4, "div");
                content.AddAttribute(5, "class", "row");

                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", "col-auto");
                content.OpenElement(8, "span");
                content.AddAttribute(9, "class", "align-middle");
                content.AddContent(10, CategoryName);
                content.CloseElement();
                content.CloseElement();

                // Each branch has its own sequence numbers, so Blazor treats switching between the
                // minus and plus icons as swapping two distinct subtrees.
                if (_expandCategory)
                {
                    content.OpenElement(11, "div");
                    content.AddAttribute(12, "class", "col-auto my-auto ml-auto");
                    content.OpenComponent<BBIcon>(13);
                    content.AddAttribute(14, "class", "category-icon");
                    content.AddAttribute(15, "Icon", "minus-icon");
                    content.CloseComponent();
                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(16, "div");
                    content.AddAttribute(17, "class", "col-auto my-auto ml-auto");
                    content.OpenComponent<BBIcon>(18);
                    content.AddAttribute(19, "class", "category-icon");
                    content.AddAttribute(20, "Icon", "plus-icon");
                    content.CloseComponent();
                    content.CloseElement();
                }

                content.CloseElement();
            }));
            builder.CloseComponent();

            // Reports is enumerated only while the group is expanded.
            if (_expandCategory)
            {
                builder.OpenElement(21, "ul");
                builder.AddAttribute(22, "class", "list-group list-group-flush");
                builder.AddAttribute(23, "slot", "nav-group-items");
                foreach (var report in Reports)
                {
                    // Every item reuses the same sequence numbers and has no key, so list items
                    // are matched by position across renders.
                    builder.OpenElement(24, "li");
                    builder.AddAttribute(25, "class", "nav-item");
                    builder.OpenComponent<NavLink>(26);
                    builder.AddAttribute(27, "class", "nav-link ml-4");
                    // Example: category "Sales Summary" with report "Monthly Revenue" and id 42
                    // gives "analytics/sales-summary/monthly-revenue/42", a relative path resolved
                    // against the app's base URI.
                    builder.AddAttribute(28, "href", $"analytics/{CategoryPathName}/{report.ReportName.Replace(' ', '-').ToLower()}/{report.ReportId}");
                    builder.AddAttribute(29, "ChildContent", (RenderFragment)(link =>
                    {
                        link.AddContent(30, report.ReportName);
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
    }
}
