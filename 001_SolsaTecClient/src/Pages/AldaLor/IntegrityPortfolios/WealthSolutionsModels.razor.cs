/*
 * Renders the wealth solutions landing page, with a header holding a title and subtitle above a
 * grid of three PortfolioCard items, each linking to one model page. BuildRenderTree wraps both
 * sections in an outer MudStack and passes BuildHeader and BuildCards as child-content fragments,
 * which run when those components render. Both builders are static because they read no instance
 * state, and every value they pass is a literal.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Pages.AldaLor.IntegrityPortfolios;

/// <summary>
/// Requires an authorized user, as the tax managed page does.
/// </summary>
[Authorize]
[Route("/integrityportfolios/wealthsolutions")]
public class WealthSolutionsModels : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "Class", "pa-2");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(page =>
        {
            page.OpenComponent<MudStack>(3);
            page.AddAttribute(4, "ChildContent", (RenderFragment)BuildHeader);
            page.CloseComponent();
            // This is numbered past BuildHeader's range of 5 to 13, so every sequence literal in
            // the component stays distinct and stable across renders.
            page.AddMarkupContent(14, "\n    ");

            page.OpenComponent<MudGrid>(15);
            page.AddAttribute(16, "ChildContent", (RenderFragment)BuildCards);
            page.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void BuildHeader(RenderTreeBuilder header)
    {
        header.OpenComponent<MudText>(5);
        header.AddAttribute(6, "Typo", Typo.h4);
        header.AddAttribute(7, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(8, "Wealth Solutions Models");
        }));
        header.CloseComponent();
        header.AddMarkupContent(9, "\n        ");

        header.OpenComponent<MudText>(10);
        header.AddAttribute(11, "Typo", Typo.subtitle1);
        header.AddAttribute(12, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(13, "Wealth Solutions models are outcome focused models created by BNY Mellon that are crafted to meet targeted client outcomes.");
        }));
        header.CloseComponent();
    }

    private static void BuildCards(RenderTreeBuilder grid)
    {
        // Each card takes all 12 columns at sm, 6 at md (two per row, with the third wrapping) and
        // 4 at lg (all three in one row).
        grid.OpenComponent<MudItem>(17);
        grid.AddAttribute(18, "sm", 12);
        grid.AddAttribute(19, "md", 6);
        grid.AddAttribute(20, "lg", 4);
        grid.AddAttribute(21, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<PortfolioCard>(22);
            item.AddAttribute(23, "Title", "Focus (Taxable)");
            // Image is a bare file name, unlike the full URL that the tax managed page passes to
            // MudImage, so turning it into a path is left to PortfolioCard.
            item.AddAttribute(24, "Image", "BB_Wealth-Solutions_Tile-Side_img-1.png");
            item.AddAttribute(25, "ImageAlt", "Focus");
            // The string contains <i> tags, and whether they show as italics or as literal text
            // depends on how PortfolioCard writes out TextBody.
            item.AddAttribute(26, "TextBody", "Integrity’s Focus model offers your clients fewer restrictions and more flexibility in their investments. Choose one of five portfolio options for wealth accumulation, depending on your clients’ risk tolerance: <i>conservative, moderately conservative, moderate, moderately aggressive,</i> and <i>aggressive.</i>");
            // Each LinkRoute must equal the target page's route template, and this route and the
            // Foundation route are also used by the link card on the tax managed page.
            item.AddAttribute(27, "LinkRoute", "/integrityportfolios/wealthsolutions/focus");
            item.AddAttribute(28, "ButtonText", "Learn More");
            item.CloseComponent();
        }));
        grid.CloseComponent();
        grid.AddMarkupContent(29, "\n        ");

        grid.OpenComponent<MudItem>(30);
        grid.AddAttribute(31, "sm", 12);
        grid.AddAttribute(32, "md", 6);
        grid.AddAttribute(33, "lg", 4);
        grid.AddAttribute(34, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<PortfolioCard>(35);
            item.AddAttribute(36, "Title", "Tax Managed (Tax Optimized)");
            item.AddAttribute(37, "Image", "BB_Wealth-Solutions_Tile-Side_img-2.png");
            item.AddAttribute(38, "ImageAlt", "Tax Managed");
            item.AddAttribute(39, "TextBody", "Our Tax Managed model seeks to minimize the tax burden on your client’s investments. Five portfolio options offer clients a range based on their risk tolerance: <i>conservative, moderately conservative, moderate, moderategly aggressive,</i> and <i>aggressive.</i>");
            // This must match the [Route] on TaxManagedModel exactly, so changing either one alone
            // breaks the link.
            item.AddAttribute(40, "LinkRoute", "/integrityportfolios/wealthsolutions/taxmanaged");
            item.AddAttribute(41, "ButtonText", "Learn More");
            item.CloseComponent();
        }));
        grid.CloseComponent();
        grid.AddMarkupContent(42, "\n        ");

        // The third card uses the same widths, so at lg all three share one row (4+4+4 = 12).
        grid.OpenComponent<MudItem>(43);
        grid.AddAttribute(44, "sm", 12);
        grid.AddAttribute(45, "md", 6);
        grid.AddAttribute(46, "lg", 4);
        grid.AddAttribute(47, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<PortfolioCard>(48);
            item.AddAttribute(49, "Title", "Foundation (Retirement)");
            item.AddAttribute(50, "Image", "BB_Wealth-Solutions_Tile-Side_img-3.png");
            item.AddAttribute(51, "ImageAlt", "Foundation");
            item.AddAttribute(52, "TextBody", "Integrity’s Foundation model helps support steady growth and money management during retirement. Select from three portfolio options, depending on your client’s risk tolerance: <i>Stable Income (downside protection), Strategic Income (income focused),</i> and <i>Growth & Income (Potential Return).</i>");
            item.AddAttribute(53, "LinkRoute", "/integrityportfolios/wealthsolutions/foundation");
            item.AddAttribute(54, "ButtonText", "Learn More");
            item.CloseComponent();
        }));
        grid.CloseComponent();
    }
}
