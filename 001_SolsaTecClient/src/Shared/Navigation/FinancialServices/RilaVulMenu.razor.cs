/*
 * Renders a single top-level menu item for the RILA/VUL information page. The item sits inside a
 * BIAuthorizeView given PermissionType.RilaVul as its required permission, so its visibility rests
 * with that view rather than with this class.
 */
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Left Nav shortcut contents for RILA/VUL
    /// </summary>
    [Authorize]
    public class RilaVulMenu : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BIAuthorizeView>(0);
            builder.AddAttribute(1, "RequiredPermission", (PermissionType?)PermissionType.RilaVul);
            // The authentication state passed in as context is ignored. The item's text, route,
            // icon and icon class names are all fixed literals.
            builder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(context => authorized =>
            {
                authorized.OpenComponent<InternalNavLinkMenuItem>(3);
                authorized.AddAttribute(4, "LinkText", "RILA/VUL Information");
                authorized.AddAttribute(5, "LinkUrl", "/rila-vul");
                authorized.AddAttribute(6, "Icon", "iw-get-a-quote-icon");
                authorized.AddAttribute(7, "IconClassNames", "iw-icon");
                authorized.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
