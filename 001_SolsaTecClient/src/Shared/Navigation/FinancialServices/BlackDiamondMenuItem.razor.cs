/*
 * Renders a single BlackDiamond SSO link in the navigation, handing NavMenuSsoLink a fallback URL
 * read from the BlackDiamondConfig:LoginUrl configuration key.
 */
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices;

[Authorize]
public class BlackDiamondMenuItem : ComponentBase
{
    [Inject]
    private IConfiguration Configuration { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<NavMenuSsoLink>(0);
        builder.AddAttribute(1, "SsoType", BIFSSSOType.BlackDiamond);
        builder.AddAttribute(2, "LinkText", "BlackDiamond");
        // IConfiguration returns null for a missing key, so the fallback is null when the setting
        // is absent.
        builder.AddAttribute(3, "FallbackUrl", Configuration["BlackDiamondConfig:LoginUrl"]);
        builder.CloseComponent();
    }
}
