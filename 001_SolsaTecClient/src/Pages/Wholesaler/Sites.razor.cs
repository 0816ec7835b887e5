/*
 * Hosts the wholesaler sites page. It adds a page-level style block and then places
 * WholesalerListGrid behind an organization-role check. Users in one of the listed roles see the
 * grid, which loads its own data. All other users see a not-authorized message.
 */
using SolsaTec.Client.Pages.Wholesaler.Components;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using BIUsers.Authorization.Blazor;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http.Json;

namespace SolsaTec.Client.Pages.Wholesaler;

[Authorize]
[Route("/wholesaler/sites")]
public class Sites : ComponentBase
{
    /// <summary>
    /// Emitted as raw markup on every render. The .k-card-header rule hides any element with that
    /// class while this page is shown.
    /// </summary>
    private const string TileStyles =
        "<style>\n" +
        "    .wholesalerTileHLnk {\n" +
        "        width: 100%;\n" +
        "        height: 100%;\n" +
        "    }\n\n" +
        "    .wholesalerTileImg {\n" +
        "        max-width: 95%;\n" +
        "        max-height: 95%;\n" +
        "        position: absolute;\n" +
        "        top: 50%;\n" +
        "        transform: translate(-50%, -50%);\n" +
        "    }\n\n" +
        "    .contentDiv {\n" +
        "        width: 100%;\n" +
        "        height: 100%;\n" +
        "        justify-content: center;\n" +
        "        align-items: center;\n" +
        "        text-align: center;\n" +
        "        position: relative;\n" +
        "    }\n\n" +
        "    .k-card-header {\n" +
        "        display: none;\n" +
        "    }\n" +
        "</style>\n\n";

    [Inject]
    private IHttpFeatureFlagService HttpFeatureFlagService { get; set; } = default!;

    [Inject]
    private HttpClient Http { get; set; } = default!;

    private bool isLoading { get; set; }

    private List<ClientConfigurationViewModel> clients = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The style block sits outside the authorization view, so it is added for unauthorized
        // users too.
        builder.AddMarkupContent(0, TileStyles);
        builder.OpenComponent<BIAuthorizeView>(1);
        // The roles are passed as one comma-separated string for BIAuthorizeView to interpret.
        builder.AddAttribute(2, "OrganizationRoles", "ALL-Associates,BB_SUPERADMIN");
        builder.AddAttribute(3, "Authorized", (RenderFragment<AuthenticationState>)(pageContext => content =>
        {
            // The grid receives no parameters; it fetches the client list itself when it
            // initializes.
            content.OpenComponent<WholesalerListGrid>(4);
            content.CloseComponent();
        }));
        builder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(pageContext => content =>
        {
            content.AddMarkupContent(6, "<p>I'm sorry, you are not authorized to view this page.</p>");
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
    }
}
