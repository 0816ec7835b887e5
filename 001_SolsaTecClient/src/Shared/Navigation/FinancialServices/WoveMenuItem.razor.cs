/*
 * Shows a Wove single sign-on link in the navigation for authorized users whose SSO accounts
 * include a WOVE user. OnInitializedAsync loads the current user and sets a flag. BuildRenderTree
 * reads that flag and renders NavMenuSsoLink only when it is true, and renders nothing otherwise.
 */
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices;

[Authorize]
public partial class WoveMenuItem : ComponentBase
{
    #region Private Fields

    /// <summary>
    /// Stays false until the user lookup finishes, so a render that happens before the await
    /// completes shows no link.
    /// </summary>
    private bool _hasWoveSsoAccount;

    #endregion

    #region Private Properties

    [Inject]
    private IUserProvider UserProvider { get; set; }
    [Inject]
    private IConfiguration Configuration { get; set; }

    #endregion

    #region Protected Methods

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (_hasWoveSsoAccount)
        {
            __builder.OpenComponent<NavMenuSsoLink>(0);
            __builder.AddAttribute(1, "SsoType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BIFSSSOType>(BIFSSSOType.Wove));
            __builder.AddAttribute(2, "LinkText", "Wove");
            // FallbackUrl comes from the WoveConfig:LoginUrl setting, and a missing key passes
            // null.
            __builder.AddAttribute(3, "FallbackUrl", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Configuration["WoveConfig:LoginUrl"]));
            __builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        var user = await UserProvider.GetCurrentUser();
        _hasWoveSsoAccount = user.SsoAccounts.ContainsSsoUser("WOVE");
    }

    #endregion
}
