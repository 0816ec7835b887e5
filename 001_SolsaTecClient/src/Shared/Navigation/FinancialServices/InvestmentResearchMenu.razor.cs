/*
 * Builds the Investment Research section as an expandable menu holding two external links to
 * public research sites. Nothing is computed at run time: the label, icon, link texts and URLs are
 * all literals, and both links always render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Left Nav shortcut contents for Investment Research
    /// </summary>
    [Authorize]
    public class InvestmentResearchMenu : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandableMenu>(0);
            builder.AddAttribute(1, "Label", "Investment Research");
            builder.AddAttribute(2, "Icon", "iw-investment-research-icon");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                // Numbering continues from the outer builder's values. Blazor only needs each
                // number to stay fixed for its source position so the diff can match frames
                // between renders.
                content.OpenComponent<ExternalNavLink>(4);
                content.AddAttribute(5, "LinkText", "Morningstar");
                content.AddAttribute(6, "LinkUrl", "https://www.morningstar.com/");
                content.CloseComponent();

                content.OpenComponent<ExternalNavLink>(8);
                content.AddAttribute(9, "LinkText", "Yahoo Finance");
                content.AddAttribute(10, "LinkUrl", "https://finance.yahoo.com/");
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
