/*
 * Renders a Financials header link that opens and closes a list of finance links when clicked. The
 * header and the list both read the private _expandSubMenu flag. When the flag is false, only the
 * header is drawn, with a plus icon. When it is true, a minus icon replaces the plus and the ul of
 * links is rendered after the header. Each link sits inside its own BIAuthorizeView with a
 * different RequiredPermission, and the business plan link is also left out whenever the client
 * configuration reports IsDemo().
 */
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FeatureManagement;

namespace SolsaTec.Client.Shared.Navigation
{
    [Authorize]
    public class FinancialsMenu : ComponentBase
    {
        /// <summary>
        /// This is the menu's only state. It is false by default, so a newly created menu starts
        /// collapsed. The header's click handler flips it, and each render reads it twice: once to
        /// pick the plus or minus icon, and once to decide whether the list is emitted.
        /// </summary>
        private bool _expandSubMenu;

        /// <summary>
        /// Read on every expanded render, only to decide whether the business plan link is
        /// included.
        /// </summary>
        [Inject] private IClientConfigurationService Configuration { get; set; }
        [Inject] private IFeatureManager FeatureManager { get; set; }

        /// <summary>
        /// Each sequence number passed to a builder call is fixed for that call site and unique
        /// within this method. The renderer matches frames between renders by these numbers, so new
        /// markup needs new numbers and must not reuse existing ones.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(0);
            __builder.AddAttribute(1, "class", "nav-link");
            // The callback is created with this as its receiver, so ComponentBase re-renders the
            // menu after the flag flips. Each click alternates the state: one click expands the
            // menu and a second click collapses it again.
            __builder.AddAttribute(2, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ((System.Action)(() => _expandSubMenu = !_expandSubMenu))));
            __builder.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenElement(4, "div");
                __builder2.AddAttribute(5, "class", "row");
                __builder2.OpenElement(6, "div");
                __builder2.AddAttribute(7, "class", "col-3");
                __builder2.OpenComponent<BBIcon>(8);
                __builder2.AddAttribute(9, "class", "nav-icon");
                __builder2.AddAttribute(10, "Icon", "commissions-icon");
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(11, "\r\n        <div class=\"pl-0 col-auto my-auto\"><span class=\"align-middle\">Financials</span></div>");
                // The two icon branches use separate sequence numbers (12–16 and 17–21). A toggle
                // therefore swaps the whole icon div instead of patching one in place.
                if (_expandSubMenu)
                {
                    __builder2.OpenElement(12, "div");
                    __builder2.AddAttribute(13, "class", "col-auto my-auto ml-auto");
                    __builder2.OpenComponent<BBIcon>(14);
                    __builder2.AddAttribute(15, "class", "category-icon");
                    __builder2.AddAttribute(16, "Icon", "minus-icon");
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                else
                {
                    __builder2.OpenElement(17, "div");
                    __builder2.AddAttribute(18, "class", "col-auto my-auto ml-auto");
                    __builder2.OpenComponent<BBIcon>(19);
                    __builder2.AddAttribute(20, "class", "category-icon");
                    __builder2.AddAttribute(21, "Icon", "plus-icon");
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();

            // When collapsed, the list is removed from the render tree rather than hidden. None of
            // its BIAuthorizeView wrappers are rendered until the menu is expanded.
            if (_expandSubMenu)
                {
                __builder.OpenElement(22, "ul");
                __builder.AddAttribute(23, "class", "list-group list-group-flush");
                __builder.AddAttribute(24, "slot", "nav-group-items");
                // Each link is gated separately. For example, a user holding ViewKPIs but not
                // ViewCommissionStatements sees only the KPI's link.
                __builder.OpenComponent<BIAuthorizeView>(25);
                __builder.AddAttribute(26, "RequiredPermission", BIPermissions.Models.PermissionType.ViewCommissionStatements);
                __builder.AddAttribute(27, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                    __builder2.OpenElement(28, "li");
                    __builder2.AddAttribute(29, "class", "nav-item");
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(30);
                    __builder2.AddAttribute(31, "class", "nav-link");
                    __builder2.AddAttribute(32, "href", "/commissions/commission-statements");
                    __builder2.AddAttribute(33, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(34, "Commission Statement");
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                ));
                __builder.CloseComponent();
                // Adds whitespace between list items only; it renders nothing visible.
                __builder.AddMarkupContent(35, "\r\n        ");
                __builder.OpenComponent<BIAuthorizeView>(36);
                __builder.AddAttribute(37, "RequiredPermission", BIPermissions.Models.PermissionType.ViewProductionReports);
                __builder.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                    __builder2.OpenElement(39, "li");
                    __builder2.AddAttribute(40, "class", "nav-item");
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(41);
                    __builder2.AddAttribute(42, "class", "nav-link");
                    __builder2.AddAttribute(43, "href", "/financials/tpr");
                    __builder2.AddAttribute(44, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(45, "Production Report");
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                ));
                __builder.CloseComponent();
                __builder.AddMarkupContent(46, "\r\n        ");
                __builder.OpenComponent<BIAuthorizeView>(47);
                __builder.AddAttribute(48, "RequiredPermission", BIPermissions.Models.PermissionType.ViewKPIs);
                __builder.AddAttribute(49, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                    __builder2.OpenElement(50, "li");
                    __builder2.AddAttribute(51, "class", "nav-item");
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(52);
                    __builder2.AddAttribute(53, "class", "nav-link");
                    __builder2.AddAttribute(54, "href", "/financials/kpis");
                    __builder2.AddAttribute(55, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(56, "KPI\'s");
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                ));
                __builder.CloseComponent();
                // This check runs outside any permission wrapper. In a demo configuration the
                // business plan link is absent even for users who hold ViewBusinessPlan.
                if (!Configuration.ClientConfiguration.IsDemo()) {
                    __builder.OpenComponent<BIAuthorizeView>(57);
                    __builder.AddAttribute(58, "RequiredPermission", BIPermissions.Models.PermissionType.ViewBusinessPlan);
                    __builder.AddAttribute(59, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                        __builder2.OpenElement(60, "li");
                        __builder2.AddAttribute(61, "class", "nav-item");
                        __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(62);
                        __builder2.AddAttribute(63, "class", "nav-link");
                        __builder2.AddAttribute(64, "href", "/financials/businessplandashboard");
                        __builder2.AddAttribute(65, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(66, "Business Plan Dashboard");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                    }
                    ));
                    __builder.CloseComponent();
                }
                // Closes the ul opened at sequence 22. It must stay inside the _expandSubMenu
                // branch so that the open and close calls stay balanced in both states.
                __builder.CloseElement();
            }
        }
    }
}
