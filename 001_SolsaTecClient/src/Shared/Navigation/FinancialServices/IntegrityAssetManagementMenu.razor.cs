/*
 * Builds the Managed Wealth Portfolios section as an expandable menu of three in-app links: two
 * under the RetirementAlly route and one under integrityportfolios. The link texts and routes are
 * literals. All three render unconditionally, since nothing here checks roles or permissions.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Left Nav shortcut contents for Asset Management
    /// </summary>
    [Authorize]
    public class IntegrityAssetManagementMenu : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandableMenu>(0);
            builder.AddAttribute(1, "Label", "Managed Wealth Portfolios");
            builder.AddAttribute(2, "Icon", "iw-portfolios-icon");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                // These LinkUrl values are app-relative paths, so renaming one of those page
                // routes means updating the matching string here.
                content.OpenComponent<InternalNavLink>(4);
                content.AddAttribute(5, "LinkText", "Retirement Ally Portfolios");
                content.AddAttribute(6, "LinkUrl", "/RetirementAlly/Portfolios");
                content.CloseComponent();

                content.OpenComponent<InternalNavLink>(8);
                content.AddAttribute(9, "LinkText", "Wealth Solutions Models");
                content.AddAttribute(10, "LinkUrl", "/integrityportfolios/wealthsolutions");
                content.CloseComponent();

                content.OpenComponent<InternalNavLink>(12);
                content.AddAttribute(13, "LinkText", "Portfolio Builder");
                content.AddAttribute(14, "LinkUrl", "/RetirementAlly/PortfolioBuilder");
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
