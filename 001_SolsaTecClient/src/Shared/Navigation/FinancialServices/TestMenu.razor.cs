/*
 * Builds a navigation entry for authorized users that links to the /test page. The link is the
 * ChildContent of a BIAuthorizeView whose RequiredPermission is PermissionType.AspenPermissions.
 * Inside the link, a row puts the commissions icon in a narrow column beside the text "Test Page".
 */
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices;

[Authorize]
public partial class TestMenu : ComponentBase
{
    #region Protected Members

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<BIAuthorizeView>(0);
        // The permission is passed as a nullable PermissionType, the parameter type the view
        // declares.
        __builder.AddAttribute(1, "RequiredPermission", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<PermissionType>>(PermissionType.AspenPermissions));
        // ChildContent here is a RenderFragment of AuthenticationState, so the lambda receives the
        // auth state as context, but the link markup does not use it.
        __builder.AddAttribute(2, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
        __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Routing.NavLink>(3);
        __builder2.AddAttribute(4, "class", "nav-link");
        __builder2.AddAttribute(5, "href", "/test");
        __builder2.AddAttribute(6, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
            __builder3.OpenElement(7, "div");
            __builder3.AddAttribute(8, "class", "row");
            __builder3.OpenElement(9, "div");
            __builder3.AddAttribute(10, "class", "col-3");
            __builder3.OpenComponent<BBIcon>(11);
            __builder3.AddAttribute(12, "class", "nav-icon");
            __builder3.AddAttribute(13, "Icon", "commissions-icon");
            __builder3.CloseComponent();
            __builder3.CloseElement();
            __builder3.AddMarkupContent(14, "\n                ");
            // The label is added as a fixed HTML string, so changing the text means editing this
            // literal.
            __builder3.AddMarkupContent(15, "<div class=\"pl-0 col-auto my-auto\"><span class=\"align-middle\">Test Page</span></div>");
            __builder3.CloseElement();
        }
        ));
        __builder2.CloseComponent();
    }
    ));
        __builder.CloseComponent();
    }

    #endregion
}
