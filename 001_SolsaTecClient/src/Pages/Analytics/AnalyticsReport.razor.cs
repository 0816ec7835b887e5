/*
 * Routable Blazor page that shows a Power BI report viewer for the report id taken from the URL.
 * The viewer sits inside an AuthorizeView, so a user without an authenticated state sees a short
 * login prompt instead. The route carries category and report path segments, but only the integer
 * id is handed to the viewer.
 */
using System.Threading.Tasks;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.Analytics;
using SolsaTec.Shared.PowerBI;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Analytics
{
    [Authorize]
    [Route("/analytics/{categorypath}/{reportpath}/{reportid:int}")]
    public class AnalyticsReport : ComponentBase
    {
        [Inject]
        private IHttpFeatureFlagService HttpFeatureFlagService { get; set; } = default!;

        [Inject]
        private IPowerBiCatalogService PowerBiCatalogService { get; set; } = default!;



        private ReportDTO? _report;
        private string? _errorMessage;

        [Parameter]
        public string? CategoryPath { get; set; }

        [Parameter]
        public string? ReportPath { get; set; }

        [Parameter]
        public int ReportId { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            // Each fragment takes the AuthenticationState and returns a nested RenderFragment that
            // writes into its own builder, so its sequence numbers only need to be stable within
            // that fragment.
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
            {
                authorized.OpenComponent<PowerBiReportViewer>(2);
                // Only the id is forwarded; CategoryPath and ReportPath take part in route
                // matching but do not reach the viewer.
                authorized.AddAttribute(3, "ReportId", ReportId);
                authorized.CloseComponent();
            }));
            builder.AddAttribute(4, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorized =>
            {
                notAuthorized.AddMarkupContent(5, "<p>I'm sorry, I can't display anything until you log in</p>");
            }));
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
        }
    }
}
