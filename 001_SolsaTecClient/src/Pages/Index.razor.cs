/*
 * Page at "/home" that renders nothing for logged-in users and only a login message otherwise,
 * through AuthorizeView on top of the page-level [Authorize].
 */
using SolsaTec.Client.Authorization;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Pages;

[Route("/home")]
[Authorize]
public class Index : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(0);
        // This Authorized fragment adds no content, so an authenticated user sees an empty page
        // body.
        __builder.AddAttribute(1, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
        }));
        __builder.AddAttribute(2, "NotAuthorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
            __builder2.AddMarkupContent(3, "<p>I\'m sorry, I can\'t display anything until you log in</p>");
        }));
        __builder.CloseComponent();
    }
}
