/*
 * Renders a collapsible "Submitted Analytics" navigation group whose entries come from the Power
 * BI catalog service. OnInitializedAsync loads the report categories once into _reports. While
 * that list is empty, BuildRenderTree draws nothing; otherwise it draws a clickable header and,
 * when _expandSubMenu is set, one list item per category. Clicking the header flips _expandSubMenu
 * through ToggleSubMenu, and the re-render that follows redraws the plus or minus icon and shows
 * or hides the list.
 */
using BIUsers.Authorization.Blazor.Web;
using SolsaTec.Client.Pages.Compliance;
using SolsaTec.Client.Pages.PowerBI;
using SolsaTec.Client.Pages.Trailmix;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.Analytics;
using SolsaTec.Shared.PowerBI;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FeatureManagement;

namespace SolsaTec.Client.Shared.Navigation
{
    [Authorize]
    public class AnalyticsMenu : ComponentBase
    {
        [Inject] private IHttpFeatureFlagService HttpFeatureFlagService { get; set; }
        [Inject] private IPowerBiCatalogService PowerBiCatalogService { get; set; }

        private bool _expandSubMenu;
        /// <summary>
        /// Starts as an empty list rather than null, so a render that happens before the catalog
        /// call returns takes the empty branch instead of throwing.
        /// </summary>
        List<ReportsDTO> _reports = new();

        protected override async Task OnInitializedAsync()
        {
            _reports = await PowerBiCatalogService.GetReportsAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // An empty catalog hides the whole menu, header included, so there is nothing to click
            // and the list below can never open.
            if (!_reports.Any())
            {
                return;
            }

            builder.OpenComponent<NavLink>(0);
            builder.AddAttribute(1, "class", "nav-link");
            // Creating the callback with this as receiver makes Blazor re-render the component
            // after ToggleSubMenu runs, which is what swaps the icon and shows or hides the list.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSubMenu));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenElement(4, "div");
                header.AddAttribute(5, "class", "row");

                header.OpenElement(6, "div");
                header.AddAttribute(7, "class", "col-3");
                header.OpenComponent<BBIcon>(8);
                header.AddAttribute(9, "class", "nav-icon");
                header.AddAttribute(10, "Icon", "analytics-icon");
                header.CloseComponent();
                header.CloseElement();

                header.AddMarkupContent(11, "<div class=\"pl-0 col-auto my-auto\"><span class=\"align-middle\">Submitted Analytics</span></div>");

                header.OpenElement(12, "div");
                header.AddAttribute(13, "class", "col-auto my-auto ml-auto");
                header.OpenComponent<BBIcon>(14);
                header.AddAttribute(15, "class", "category-icon");
                header.AddAttribute(16, "Icon", _expandSubMenu ? "minus-icon" : "plus-icon");
                header.CloseComponent();
                header.CloseElement();

                header.CloseElement();
            }));
            builder.CloseComponent();

            if (!_expandSubMenu)
            {
                return;
            }

            // Sequence numbers here jump from the header's 4 to 16 range to 20; they only have to
            // stay fixed per source position, not contiguous.
            builder.OpenElement(20, "ul");
            builder.AddAttribute(21, "class", "list-group list-group-flush");
            builder.AddAttribute(22, "slot", "nav-group-items");

            // Each catalog entry becomes one ReportCategory given the category name and that
            // category's reports; an entry whose Reports collection is empty still gets its own
            // list item.
            foreach (var report in _reports)
            {
                builder.OpenElement(23, "li");
                builder.AddAttribute(24, "class", "nav-item");
                builder.OpenComponent<ReportCategory>(25);
                builder.AddAttribute(26, "CategoryName", report.CategoryName);
                builder.AddAttribute(27, "Reports", report.Reports);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void ToggleSubMenu()
        {
            _expandSubMenu = !_expandSubMenu;
        }
    }
}
