/*
 * Shows a red alert banner whose text is fetched from a configured endpoint, and renders nothing
 * while the text is empty. The endpoint path is chosen from the client configuration and the
 * SiteType parameter. The request asks for a cached copy no older than five minutes, with
 * revalidation required once it is stale.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using SolsaTec.Shared;
using Newtonsoft.Json;
using SolsaTec.Shared.Services;
using SolsaTec.Shared.Enums;

namespace SolsaTec.Client.Components.Dashboard {
  [Authorize]
  public class DashboardAlert : ComponentBase {
    [Inject]
    private IConfiguration Configuration { get; set; }
    [Inject]
    private IClientConfigurationService ClientConfiguration { get; set; }
    [Inject]
    private HttpClient HttpClient { get; set; }

    private string _alertMessage = string.Empty;

    [Parameter]
    public WholesalerSiteTypes SiteType { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
      if (!string.IsNullOrEmpty(_alertMessage)) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-100 px-3 py-3 alert-danger");
        builder.AddAttribute(2, "style", "margin-bottom: 1em;");
        builder.AddContent(3, _alertMessage);
        builder.CloseElement();
      }
    }

    protected override async Task OnParametersSetAsync()
    {
      // Once a non-empty message is loaded, later parameter changes skip the request. An empty or
      // unsuccessful response leaves the field empty, so the next parameter set tries again.
      if (string.IsNullOrEmpty(_alertMessage)) {
        var baseUrl = Configuration["DashboardAlertUrl"];
        // Later checks overwrite earlier ones, so demo beats LiveSite, which beats internal; for
        // example, an internal client with SiteType LiveSite requests "{baseUrl}/garvolin".
        var url = $"{baseUrl}/wholesaler";
        if (ClientConfiguration.ClientConfiguration.IsInternal())
          url = $"{baseUrl}/internal";
        if (SiteType == WholesalerSiteTypes.LiveSite) 
          url = $"{baseUrl}/garvolin";
        if (ClientConfiguration.ClientConfiguration.IsDemo())
          url = $"{baseUrl}/demo";

        var message = new HttpRequestMessage(HttpMethod.Get, url);
        message.Headers.CacheControl = new CacheControlHeaderValue() {
          MaxAge = TimeSpan.FromMinutes(5),
          MustRevalidate = true
        };
        var response = await HttpClient.SendAsync(message);

        // Non-success status codes are ignored, so the banner stays hidden.
        if (response.IsSuccessStatusCode) {
          _alertMessage = await response.Content.ReadAsStringAsync();
        }
      }
    }
  }
}
