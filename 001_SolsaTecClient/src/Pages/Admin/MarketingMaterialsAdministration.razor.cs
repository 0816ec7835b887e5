/*
 * Renders the marketing materials admin page behind [Authorize] and leaves the permission decision
 * to BIAuthorizeView. It passes the marketing materials view permission plus two fixed fragments:
 * a heading when Authorized and a refusal paragraph when NotAuthorized.
 */
using System.Net.Http;
using System.Net.Http.Json;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using SolsaTec.Client.Authorization;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Admin
{
    [Authorize]
    [Route("/admin/marketing-materials-administration")]
    public class MarketingMaterialsAdministration : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BIAuthorizeView>(0);
            builder.AddAttribute(1, "RequiredPermission", (PermissionType?)PermissionType.MarketingMaterials_Admin_View);
            // The fragments never read the AuthenticationState argument; each only adds a static
            // markup string, so no per-user data is shown.
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
                content.AddMarkupContent(3, "<h3>Marketing Materials</h3>")));
            builder.AddAttribute(4, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => content =>
                content.AddMarkupContent(5, "<p>I'm sorry, you are not authorized to view this page.</p>")));
            builder.CloseComponent();
        }
    }
}
