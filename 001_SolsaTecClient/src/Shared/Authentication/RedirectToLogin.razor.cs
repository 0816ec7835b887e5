/*
 * Sends the browser to the login route as soon as the component initializes, carrying the current
 * address so that login can return there.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Shared.Authentication;

[Authorize]
public class RedirectToLogin : ComponentBase
{
    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    protected override void OnInitialized()
    {
        // EscapeDataString encodes the whole current URI, so its own ? and & do not split the
        // outer query; the relative path resolves against the app base URI.
        Navigation.NavigateTo(
            $"authentication/login?returnUrl={(Uri.EscapeDataString(Navigation.Uri))}");
    }
}
