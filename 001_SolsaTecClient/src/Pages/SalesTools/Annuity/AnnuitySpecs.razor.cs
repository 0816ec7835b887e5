/*
 * Shows the annuity specs page to users with the AnnuitySpecs permission. On a live site it embeds
 * an iframe whose address is fetched from "api/AnnuitySpecs". On a demo site it shows a static
 * image instead. OnInitializedAsync decides the mode from client configuration, loads what that
 * mode needs and sets the loading flag around that work. BuildRenderTree reads the flag first and
 * renders only a loading message while it is set.
 */
using BIUsers.Authorization.Blazor;
using SolsaTec.Shared.Services;
using BIPermissions.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using SolsaTec.Client.Shared.SSO;
using Microsoft.FeatureManagement;
using SolsaTec.Shared;

namespace SolsaTec.Client.Pages.SalesTools.Annuity;

[Authorize]
[Route("/sales-tools/annuity/annuity-specs")]
public class AnnuitySpecs : ComponentBase
{
    [Inject] private IFeatureManager FeatureManager { get; set; } = default!;
    
    [Inject] private IDemoSSO DemoSSO { get; set; } = default!;

    [Inject] private IClientConfigurationService Configuration { get; set; } = default!;

    [Inject] private HttpClient Http { get; set; } = default!;

    private string Url;

    private bool isDemoSite;

    private string demoImageUrl;
    
    /// <summary>
    /// Set at the start of initialization so that a render taking place during the awaited HTTP
    /// call shows the placeholder rather than an iframe with no address.
    /// </summary>
    private bool _loading;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning here skips the authorization wrapper entirely, so nothing permission-based
        // renders until loading ends.
        if (_loading)
        {
            builder.AddMarkupContent(14, "<span>Loading...</span>");
            return;
        }

        builder.OpenComponent<BIAuthorizeView>(0);
        builder.AddAttribute(1, "RequiredPermission", (PermissionType?)PermissionType.AnnuitySpecs);
        builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            // isDemoSite is fixed during initialization, so the same branch is chosen on every
            // render.
            if (!isDemoSite)
            {
                content.OpenElement(3, "div");
                content.AddAttribute(4, "class", "embed-responsive");
                content.AddAttribute(5, "style", "height: 100%");
                content.OpenElement(6, "iframe");
                content.AddAttribute(7, "class", "embed-responsive-item");
                content.AddAttribute(8, "src", Url);
                content.CloseElement();
                content.CloseElement();
                return;
            }

            content.OpenElement(9, "img");
            content.AddAttribute(10, "src", demoImageUrl);
            content.AddAttribute(11, "style", "height: 100%; width: 100%;");
            content.CloseElement();
        }));
        builder.AddAttribute(12, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.AddMarkupContent(13, "<p>I'm sorry, you are not authorized to view this page.</p>");
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        // The mode is read once here; a later configuration change is not picked up by this
        // component instance.
        isDemoSite = Configuration.ClientConfiguration.IsDemo();

        if (!isDemoSite)
        {
            // The response body is used directly as the iframe address.
            Url = await Http.GetStringAsync("api/AnnuitySpecs");
        }
        else
        {
            // The demo path makes no await, so initialization completes synchronously and the
            // loading placeholder is replaced before the first render.
            demoImageUrl = DemoSSO.GetDemoImageUrl("AnnuitySpecs.png");
        }

        // Clearing the flag after the awaited work lets Blazor's automatic render after
        // OnInitializedAsync show the real content.
        _loading = false;
    }
}
