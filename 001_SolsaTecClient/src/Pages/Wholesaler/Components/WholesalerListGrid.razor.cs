/*
 * Lists wholesaler sites as a grid of logo tiles. Each tile opens the client's redirect address in
 * a new tab. OnInitializedAsync fetches every client configuration from
 * "ClientConfiguration/Clients" and holds a loading flag while it does. BuildRenderTree shows a
 * spinner while that flag is set and otherwise renders one tile per client, skipping the internal
 * client. The tile is built as nested MudBlazor components: grid, item, link, paper and logo.
 */
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http.Json;

namespace SolsaTec.Client.Pages.Wholesaler.Components;
using SolsaTec.Client.Shared.Layout;
using SolsaTec.Shared;

[Authorize]
public class WholesalerListGrid : ComponentBase
{
    [Inject]
    private HttpClient Http { get; set; } = default!;

    private bool _isLoading = false;
    /// <summary>
    /// Starts empty so a render before the fetch completes produces an empty grid rather than
    /// failing.
    /// </summary>
    private IEnumerable<ClientConfigurationViewModel> _clients = new List<ClientConfigurationViewModel>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The early return means the grid and its tiles are not built while the fetch is running.
        if (_isLoading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "width: 100%; height: 100%");
            builder.AddAttribute(2, "class", "d-flex justify-center align-center");
            builder.OpenComponent<MudProgressCircular>(3);
            builder.AddAttribute(4, "Size", Size.Large);
            builder.AddAttribute(5, "Indeterminate", true);
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        builder.OpenComponent<MudGrid>(6);
        builder.AddAttribute(7, "Justify", Justify.SpaceEvenly);
        builder.AddAttribute(8, "Spacing", 2);
        builder.AddAttribute(9, "Class", "pa-1");
        builder.AddAttribute(10, "Style", "background-color: #f8f9fa;");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(grid =>
        {
            foreach (var client in _clients)
            {
                // The comparison ignores case, so "Internal" or "INTERNAL" is skipped just like
                // "internal".
                if (client.ClientClaim.Equals("internal", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                grid.OpenComponent<MudItem>(12);
                // MudBlazor's grid has twelve columns, so xs 3 gives four tiles per row at every
                // screen width.
                grid.AddAttribute(13, "xs", 3);
                // Each foreach iteration has its own client variable, so every nested fragment
                // renders the client of its own tile.
                grid.AddAttribute(14, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudLink>(15);
                    item.AddAttribute(16, "Href", client.RedirectUri);
                    item.AddAttribute(17, "Target", "_blank");
                    // UserAttributes passes the wholesaler name as the link's title tooltip.
                    item.AddAttribute(18, "UserAttributes", new Dictionary<string, object> { { "title", client.WholesalerName } });
                    item.AddAttribute(19, "ChildContent", (RenderFragment)(link =>
                    {
                        link.OpenComponent<MudPaper>(20);
                        link.AddAttribute(21, "Class", "d-flex pa-2 justify-center align-center");
                        link.AddAttribute(22, "Style", "height: 150px;");
                        link.AddAttribute(23, "ChildContent", (RenderFragment)(paper =>
                        {
                            paper.OpenComponent<Logo>(24);
                            paper.AddAttribute(25, "LogoUrl", client.LogoUrl);
                            paper.AddAttribute(26, "Style", "max-height: 100px; width: 95%;");
                            paper.CloseComponent();
                        }));
                        link.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
    
    protected override async Task OnInitializedAsync()
    {
        _isLoading = true;

        _clients =
            await Http.GetFromJsonAsync<IEnumerable<ClientConfigurationViewModel>>("ClientConfiguration/Clients") ??
            new List<ClientConfigurationViewModel>();
        
        // Blazor re-renders after OnInitializedAsync completes, and that render replaces the
        // spinner with the grid.
        _isLoading = false;
    }
}
