/*
 * Embeds a per-user annuity rate watch page in an iframe, shown only to users who hold the
 * AnnuityRateWatch permission. OnInitializedAsync first asks the user provider for the current
 * user, then asks the rate watch service for that user's address. BuildRenderTree places that
 * address in the iframe's src. If those awaits have not finished when the first render happens,
 * Blazor renders the component once with Url still null and renders it again after initialization
 * completes.
 */
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.User;
using BIUsers.Authorization.Blazor;
using BIPermissions.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.SalesTools.Annuity;

[Authorize]
[Route("/sales-tools/annuity/annuity-rate-watch")]
public class AnnuityRateWatch : ComponentBase
{
    [Inject] private IAnnuityRateWatchService annuityRateWatchService { get; set; } = null!;
    [Inject] private IUserProvider userProvider { get; set; } = null!;
    [Inject] private HttpClient Http { get; set; } = null!;

    /// <summary>
    /// Holds the iframe address from the rate watch service; it stays null until OnInitializedAsync
    /// has finished both awaits.
    /// </summary>
    private string Url;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BIAuthorizeView>(0);
        // BIAuthorizeView takes a nullable PermissionType, so the enum value is cast to
        // PermissionType? before it is passed.
        builder.AddAttribute(1, "RequiredPermission", (PermissionType?)PermissionType.AnnuityRateWatch);
        builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.OpenElement(3, "div");
            content.AddAttribute(4, "class", "embed-responsive");
            content.AddAttribute(5, "style", "height: 100%");
            content.OpenElement(6, "iframe");
            content.AddAttribute(7, "class", "embed-responsive-item");
            content.AddAttribute(8, "src", Url);
            content.CloseElement();
            content.CloseElement();
        }));
        builder.AddAttribute(9, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.AddMarkupContent(10, "<p>I'm sorry, I can't display anything until you log in</p>");
        }));
        builder.CloseComponent();
    }
    
    protected override async Task OnInitializedAsync()
    {
        var user = await userProvider.GetCurrentUser();

        // The address depends on the user, so it can only be requested after GetCurrentUser has
        // returned.
        Url = await annuityRateWatchService.GetUrlAsync(user);
    }
}
