/*
 * Page at /bff/loginfailed that renders the shared loading screen inside an empty layout, with the
 * loading dots hidden and a fixed "Login failed" message.
 */
using SolsaTec.Client.Shared.Layout;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Bff
{
    /// <summary>
    /// AllowAnonymous overrides Authorize here, so the page is reachable without a signed-in user,
    /// which a failed login requires.
    /// </summary>
    [Authorize]
    [AllowAnonymous]
    [Route("/bff/loginfailed")]
    [Layout(typeof(EmptyLayout))]
    public class LoginFailed : ComponentBase
    {
        private const bool DEFAULT_HIDE_LOADING_DOTS = true;
        private const string DEFAULT_MESSAGE = "Login failed";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LoadingScreen>(0);
            builder.AddAttribute(1, "HideLoadingDots", DEFAULT_HIDE_LOADING_DOTS);
            builder.AddAttribute(2, "Message", DEFAULT_MESSAGE);
            builder.CloseComponent();
        }
    }
}
