/*
 * Page at /bff/logout that requires an authorized user and renders only a static "Logging out..."
 * heading, with no sign-out step of its own.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Bff
{
    [Authorize]
    [Route("/bff/logout")]
    public class Logout : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Logging out...</h3>");
        }
    }
}
