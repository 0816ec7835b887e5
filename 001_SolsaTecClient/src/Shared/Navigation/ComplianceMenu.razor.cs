/*
 * Renders the Compliance top-level menu, which holds a single link to the compliance materials
 * page. The menu is placed inside BIAuthorizeView with Client_BB_COMP as the required permission.
 * The TopMenu comes from BIAuthorizeView's ChildContent fragment, and the authentication state
 * passed in as context is not read.
 */
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using BIUsers.Authorization.Blazor.Web;
using SolsaTec.Client.Pages.Trailmix;
using SolsaTec.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace SolsaTec.Client.Shared.Navigation
{
    [Authorize]
    public class ComplianceMenu : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BIAuthorizeView>(0);
            builder.AddAttribute(1, "RequiredPermission", (PermissionType?)PermissionType.Client_BB_COMP);
            // ChildContent is a RenderFragment of AuthenticationState, so the value is a function
            // from context to a builder callback; the nested builders continue the same sequence
            // numbering.
            builder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(context => menu =>
            {
                menu.OpenComponent<TopMenu>(3);
                menu.AddAttribute(4, "Icon", "compliance-icon-magnifying-glass");
                menu.AddAttribute(5, "HeaderText", "Compliance");
                menu.AddAttribute(6, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenElement(7, "li");
                    items.AddAttribute(8, "class", "nav-item");
                    items.OpenComponent<NavLink>(9);
                    items.AddAttribute(10, "class", "nav-link");
                    items.AddAttribute(11, "href", "materials/compliance");
                    items.AddAttribute(12, "ChildContent", (RenderFragment)(link => link.AddContent(13, "Compliance Material")));
                    items.CloseComponent();
                    items.CloseElement();
                }));
                menu.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
