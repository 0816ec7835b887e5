/*
 * Assembles the whole Financial Services left navigation by rendering thirteen section menus in
 * sequence, with no parameters. Each child component decides for itself what, if anything, it
 * shows. Role and permission checks therefore live in the children, not here.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Left Nav shortcut contents for Financial Services section
    /// </summary>
    [Authorize]
    public class FinancialServicesMenu : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The order of these calls is the order of the sections on screen. The sequence
            // numbers step by two; a new entry only needs a literal that keeps them increasing in
            // source order.
            builder.OpenComponent<PerformanceReportingMenu>(0);
            builder.CloseComponent();

            builder.OpenComponent<InvestmentResearchMenu>(2);
            builder.CloseComponent();

            builder.OpenComponent<ProposalsMenu>(4);
            builder.CloseComponent();

            builder.OpenComponent<OpenAnAccountMenu>(6);
            builder.CloseComponent();

            builder.OpenComponent<BrokersFinancialMenu>(8);
            builder.CloseComponent();

            builder.OpenComponent<IntegrityAssetManagementMenu>(10);
            builder.CloseComponent();

            builder.OpenComponent<RilaVulMenu>(12);
            builder.CloseComponent();

            builder.OpenComponent<CommissionsMenu>(14);
            builder.CloseComponent();

            builder.OpenComponent<FinancialPlanningMenu>(16);
            builder.CloseComponent();

            builder.OpenComponent<ComplianceBlottersMenu>(18);
            builder.CloseComponent();

            builder.OpenComponent<AlertsMenu>(20);
            builder.CloseComponent();

            builder.OpenComponent<DocumentsMenu>(22);
            builder.CloseComponent();

            builder.OpenComponent<CrmLinksMenu>(24);
            builder.CloseComponent();
        }
    }
}
