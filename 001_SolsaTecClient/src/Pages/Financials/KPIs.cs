/*
 * Shows a Power BI KPI report inside BIAuthorizeView, which is given KpiReportView as the required
 * permission. OnInitializedAsync chooses the report id from the demo flag. The authorized content
 * then passes that id and ShowNavigation true to PowerBiReportViewer. The NotAuthorized fragment
 * renders a refusal message instead.
 */
using BIPermissions.Models;
using BIUsers.Authorization.Blazor.Extensions;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.Analytics;
using SolsaTec.Shared;
using SolsaTec.Shared.PowerBI;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace SolsaTec.Client.Pages.Financials;

[Microsoft.AspNetCore.Authorization.Authorize]
[Microsoft.AspNetCore.Components.Route("/financials/kpis")]
public class Kpis : Microsoft.AspNetCore.Components.ComponentBase
{
    private ReportDTO _report;
    [Microsoft.AspNetCore.Components.Inject] private IHttpFeatureFlagService HttpFeatureFlagService { get; set; }
    [Microsoft.AspNetCore.Components.Inject] private IPowerBiCatalogService PowerBiCatalogService { get; set; }
    [Microsoft.AspNetCore.Components.Inject] private IClientConfigurationService Configuration { get; set; }
    /// <summary>
    /// Zero until OnInitializedAsync runs. That method finishes without awaiting, so the first
    /// render already sees the chosen id.
    /// </summary>
    private int _reportId;
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<BIUsers.Authorization.Blazor.BIAuthorizeView>(0);
        __builder.AddAttribute(1, "RequiredPermission", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<BIPermissions.Models.PermissionType>>(PermissionType.KpiReportView));
        __builder.AddAttribute(2, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
__builder2.OpenComponent<SolsaTec.Client.Shared.Analytics.PowerBiReportViewer>(3);
// The viewer receives whichever id OnInitializedAsync picked for this configuration.
__builder2.AddAttribute(4, "ReportId", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(_reportId));
__builder2.AddAttribute(5, "ShowNavigation", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
__builder2.CloseComponent();
        }));
        __builder.AddAttribute(6, "NotAuthorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
__builder2.AddMarkupContent(7, "<p>I\'m sorry, you are not authorized to view this page.</p>");
        }));
        __builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Demo configuration selects report 41, and any other configuration selects 39.
        _reportId = Configuration.ClientConfiguration.IsDemo() ? 41 : 39;
    }
}
