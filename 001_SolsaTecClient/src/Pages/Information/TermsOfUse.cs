/*
 * Shows the terms-of-use disclosure component to authenticated users and a login prompt to
 * everyone else. AuthorizeView chooses between the two fragments by authentication state alone.
 */
using SolsaTec.Client.Shared.Disclosures;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace SolsaTec.Client.Pages.Information;

[Microsoft.AspNetCore.Authorization.Authorize]
[Microsoft.AspNetCore.Components.Route("/information/terms-of-use")]
public class TermsOfUse : Microsoft.AspNetCore.Components.ComponentBase
{

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Needs authentication only. No BIAuthorizeView permission is required, so any logged-in
        // user can see the disclosure.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(0);
        __builder.AddAttribute(1, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
// The disclosure component is given no parameters, so everything it shows comes from the component
// itself.
__builder2.OpenComponent<SolsaTec.Client.Shared.Disclosures.TermsOfUseDisclosure>(2);
__builder2.CloseComponent();
        }));
        __builder.AddAttribute(3, "NotAuthorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
__builder2.AddMarkupContent(4, "<p>I\'m sorry, I can\'t display anything until you log in</p>");
        }));
        __builder.CloseComponent();
    }
}
