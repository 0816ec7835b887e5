/*
 * Renders the final-expense quote tool. On a demo site it shows only a screenshot image. Otherwise
 * it shows an embedded quote widget followed by a list of carrier logo links. Both image and
 * widget addresses come from configuration keys, with built-in defaults used when a key is
 * missing. Carrier links are loaded once in OnInitializedAsync, and only when the site is not a
 * demo.
 */
using BIApiGateway.DTO.SalesTools;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;

namespace SolsaTec.Client.Pages.SalesTools.Life;

[Authorize]
[Route("/sales-tools/life/fex-quote")]
public class FexQuote : ComponentBase
{
    [Inject] private IClientConfigurationService ClientConfiguration { get; set; } = default!;

    [Inject] private IFexQuoteService FexService { get; set; } = null!;

    [Inject] private IConfiguration Configuration { get; set; } = null!;

    /// <summary>
    /// Starts as an empty array so the carrier list renders with just its heading until the service
    /// returns.
    /// </summary>
    private IReadOnlyList<FexCarrierLinkDto> _carrierLinks = Array.Empty<FexCarrierLinkDto>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The demo check is evaluated on every render as well as in OnInitializedAsync, so the
        // render and the data loading stay consistent.
        if (ClientConfiguration.ClientConfiguration.IsDemo())
        {
            // The IConfiguration indexer returns null for a missing key, so the ?? supplies the
            // default image address.
            builder.AddMarkupContent(0, "<div class=\"container-fluid\"><img id=\"fex-quote-screenshot\" src=\"" + (Configuration["FexQuotesDemoImageUrl"] ?? "https://assets.example/sites/demo/FEXSalesTools.PNG") + "\" alt=\"Final Expense Quote Tool Screenshot\"></div>");
            return;
        }

        // The widget markup is built as a raw string, and the configured FexQuotesUrl replaces the
        // default address whenever the key is present.
        builder.AddMarkupContent(1, "<div class=\"fex-iframe\"><iframe src='" + (Configuration["FexQuotesUrl"] ?? "https://fexquotes.com/wqt/v1/webrate.pl?id=YOUR_FEXQUOTES_ID&fn=1&vrt=m&tgt=2&cpn=0&style=blackice") + "' scrolling='0' frameborder='0' width='325px' height='425px' allowtransparency='true'><a href='https://fexquotes.com'>Final Expense Quote Engine</a></iframe></div>");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "carrier-list");
        builder.AddMarkupContent(5, "<h3>Carrier Links</h3>");
        // Sorting happens on each render; for example, labels "Zeta" and "Alpha" show with Alpha
        // first regardless of the service's order.
        foreach (var carrierLink in _carrierLinks.OrderBy(x => x.Label))
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "carrier-link");
            builder.OpenElement(9, "a");
            builder.AddAttribute(10, "href", carrierLink.Url);
            builder.AddAttribute(11, "target", "_blank");
            builder.OpenElement(13, "img");
            builder.AddAttribute(14, "src", carrierLink.ImageUrl);
            builder.AddAttribute(15, "alt", carrierLink.Label);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        if (!ClientConfiguration.ClientConfiguration.IsDemo())
        {
            _carrierLinks = await FexService.ListCarrierLinks();
        }
    }
}
