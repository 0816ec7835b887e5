/*
 * Dashboard page at the root route that first works out which income-statement report the user may
 * see, then renders tenant-specific content. OnInitializedAsync asks AuthHelper for one of two
 * permissions in turn, picks a report id from the matched permission and the demo flag, fetches
 * that report from the catalog service and only then sets _isLoaded. BuildRenderTree reads
 * _isLoaded and _reportId set there: a loader shows until initialization ends, after which
 * AuthorizeView picks the GARVOLIN dashboard, the internal wholesaler grid, or an alert followed
 * by the report viewer.
 */
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.PowerBI;
using SolsaTec.Shared.Services;
using System.Threading.Tasks;
using BIPermissions.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Pages;

[Route("/")]
[Authorize]
public class Dashboard : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        // _isLoaded turns true only after every awaited call in OnInitializedAsync, so the loader
        // markup covers the permission checks and the report fetch.
        if (_isLoaded) {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(0);
            __builder.AddAttribute(1, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                // Tenant checks run in order, GARVOLIN first and internal second; only a tenant
                // matching neither gets the alert and the report viewer.
                if (SolsaTec.Shared.ITenantExtensions.IsGARVOLIN((SolsaTec.Shared.ITenantReference)Configuration.ClientConfiguration)) {
                    __builder2.OpenComponent<SolsaTec.Client.Shared.Analytics.GarvolinDashboard>(2);
                    __builder2.CloseComponent();
                }
                else{
                    if (ITenantExtensions.IsInternal((ITenantReference)Configuration.ClientConfiguration)) {
                        __builder2.OpenComponent<SolsaTec.Client.Pages.Wholesaler.Components.WholesalerListGrid>(3);
                        __builder2.CloseComponent();
                    }
                    else {
                        __builder2.OpenComponent<SolsaTec.Client.Components.Dashboard.DashboardAlert>(4);
                        __builder2.AddAttribute(5, "SiteType", SolsaTec.Shared.Enums.WholesalerSiteTypes.LanreLor);
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(6, "\n                ");
                        // _reportId stays 0 when the user holds neither permission, so the viewer
                        // is skipped and only the alert shows; the viewer receives the id alone.
                        if (_reportId != 0) {
                            __builder2.OpenComponent<SolsaTec.Client.Shared.Analytics.PowerBiReportViewer>(7);
                            __builder2.AddAttribute(8, "ReportId", _reportId);
                            __builder2.CloseComponent();
                        }
                    }
                }
            }));
            __builder.CloseComponent();
        }
        else{
            __builder.AddMarkupContent(9, "<div style=\"display: flex; justify-content: center; align-items: center; height: 100%;\"><div class=\"loader mt-5\"><div style=\"background-color: #051d43\" class=\"loader-dot dot1\"></div>\n            <div style=\"background-color: #051d43\" class=\"loader-dot dot2\"></div>\n            <div style=\"background-color: #051d43\" class=\"loader-dot dot3\"></div></div></div>");
        }
    }
    [Inject] private IPowerBiCatalogService PowerBiCatalogService { get; set; }
    [Inject] private IHttpFeatureFlagService HttpFeatureFlagService { get; set; }
    [Inject] private IClientConfigurationService Configuration { get; set; }
    [Inject] private IAuthorizationHelper AuthHelper { get; set; }
    
    private bool _showWholesalerDashboard = false;
    private ReportDTO _report { get; set; }
    private bool _isLoaded { get; set; } = false;
    private int _reportId { get; set; }
    
    protected override async Task OnInitializedAsync()
    {
        // The second permission is only awaited when this one fails, so a user holding both gets
        // this branch's ids; e.g. a non-demo configuration here yields report 43.
        if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.LansatorIncomeStatementReportConsumer))
        {
             _reportId = Configuration.ClientConfiguration.IsDemo()
                ? 45
                : 43;
             _report = await PowerBiCatalogService.GetReport(_reportId);
        }
        else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.LanreLorIncomeStatementReportConsumer))
        {
             _reportId = Configuration.ClientConfiguration.IsDemo()
                 ? 46
                 : 44;  
             _report = await PowerBiCatalogService.GetReport(_reportId);
        }
        
        // Set whether or not a permission matched; if an awaited call throws, this line is not
        // reached and the loader keeps showing.
        _isLoaded = true;
    }

}
