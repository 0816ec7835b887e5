/*
 * Renders the Commissions menu item as a Gentech SSO link, handing NavMenuSsoLink the injected
 * GentechConfig's LoginUrl as its fallback URL.
 */
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices;

[Authorize]
public class CommissionsMenu : ComponentBase
{
    [Inject]
    private GentechConfig GentechConfig { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<NavMenuSsoLink>(0);
        builder.AddAttribute(1, "LinkText", "Commissions");
        builder.AddAttribute(2, "Icon", "iw-commissions-icon");
        builder.AddAttribute(3, "SsoType", BIFSSSOType.Gentech);
        // The value is read from the injected GentechConfig on each render rather than stored in
        // the component, so the fallback is whatever LoginUrl holds at render time.
        builder.AddAttribute(4, "FallbackUrl", GentechConfig.LoginUrl);
        builder.CloseComponent();
    }
}
