/*
 * Renders a fixed set of portfolio links as a vertical MudStack with no spacing, with one
 * IntegrityPortfoliosDashboardCard for each entry in the static Portfolios list, in list order.
 */
using BIPermissions.Models;
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Shared.AldaLor

{
    [Authorize]
    public class IntegrityPortfoliosDashboard : ComponentBase
    {
        /// <summary>
        /// Static, so every instance of this component shares the same two entries. Neither sets
        /// Description, so their cards show only name, image and button. The second adds padding
        /// classes to its image.
        /// </summary>
        static List<DashboardPortfolioCardModel> Portfolios = new List<DashboardPortfolioCardModel> 
        {
            new DashboardPortfolioCardModel
            {
                PortfolioName = "Retirement Ally Portfolios",
                ImageUrl = @"https://cdn.example/sites/portal/images/portfolio_logo_1.png",
                Url = @"/RetirementAlly/Portfolios"
            },
            new DashboardPortfolioCardModel
            {
                PortfolioName = "Wealth Solutions Models",
                ImageUrl = @"https://cdn.example/sites/portal/images/portfolio_logo_2.svg",
                Url = "/integrityportfolios/wealthsolutions",
                ImageClasses = "p-3"
            }
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The spacing of zero stacks the cards directly one under another; each card gets its
            // model through the Model parameter.
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Spacing", 0);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
            {
                foreach (DashboardPortfolioCardModel portfolio in Portfolios)
                {
                    stack.OpenComponent<IntegrityPortfoliosDashboardCard>(0);
                    stack.AddAttribute(1, "Model", portfolio);
                    stack.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
