/*
 * Renders the privacy policy disclosure for signed-in users through AuthorizeView, and a log-in
 * prompt otherwise; the route also carries [Authorize].
 */
using SolsaTec.Client.Shared.Disclosures;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Information
{
    [Authorize]
    [Route("/information/privacy-policy")]
    public class PrivacyPolicy : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0–4 identify source positions so the renderer can diff the tree
            // between renders; keep them as fixed literals when editing, never computed values.
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                authorizedBuilder.OpenComponent<PrivacyPolicyDisclosure>(2);
                authorizedBuilder.CloseComponent();
            }));
            builder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder =>
            {
                notAuthorizedBuilder.AddMarkupContent(4, "<p>I'm sorry, I can't display anything until you log in</p>");
            }));
            builder.CloseComponent();
        }
    }
}
