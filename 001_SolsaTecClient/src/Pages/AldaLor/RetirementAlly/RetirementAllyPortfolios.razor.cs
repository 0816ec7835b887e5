/*
 * Builds the portfolio overview page in code: a padded MudStack holds a heading block and a
 * MudGrid of three PortfolioCard tiles. Each card receives a title, an image file name, alt text,
 * a description, a lowercase route to its detail page and a button label. The class keeps no
 * fields and fetches nothing, so every render emits the same tree of components.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Pages.AldaLor.RetirementAlly;

/// <summary>
/// Authorize marks the page as needing an authorized user. Blazor route matching ignores case, so
/// this mixed-case path can sit beside the lowercase detail routes.
/// </summary>
[Authorize]
[Route("/RetirementAlly/Portfolios")]
public class RetirementAllyPortfolios : ComponentBase
{
    /// <summary>
    /// Sequence numbers are literal constants that rise through the method, including inside the
    /// nested fragments, so the renderer's diff can match each frame with the same frame on the
    /// next render. Computing them in a loop or reusing one would break that matching.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "Class", "pa-2");
        // The outer builder only records this delegate. It runs when MudStack renders its own
        // content, and receives that component's builder as page.
        builder.AddAttribute(2, "ChildContent", new RenderFragment(page =>
        {
            page.OpenComponent<MudStack>(3);
            page.AddAttribute(4, "ChildContent", new RenderFragment(header =>
            {
                header.OpenComponent<MudText>(5);
                header.AddAttribute(6, "Typo", Typo.h4);
                // AddContent HTML-encodes the text, so any angle brackets would show literally.
                header.AddAttribute(7, "ChildContent", new RenderFragment(text =>
                    text.AddContent(8, "Retirement Ally Portfolios")));
                header.CloseComponent();
                // Whitespace text between the two MudText siblings, written as-is between them.
                header.AddMarkupContent(9, "\n        ");
                header.OpenComponent<MudText>(10);
                header.AddAttribute(11, "Typo", Typo.subtitle1);
                header.AddAttribute(12, "ChildContent", new RenderFragment(text =>
                    text.AddContent(13, "Retirement Ally is an investment management program specializing in providing advanced portfolio solutions using Strategic, Adaptive, and Tactical allocation strategies.")));
                header.CloseComponent();
            }));
            page.CloseComponent();
            page.AddMarkupContent(14, "\n    ");
            page.OpenComponent<MudGrid>(15);
            page.AddAttribute(16, "ChildContent", new RenderFragment(grid =>
            {
                // Widths are out of 12 columns: 12 at sm (one card per row), 6 at md (two per row)
                // and 4 at lg (three per row). At lg the three cards fill exactly one row, 4 + 4 +
                // 4 = 12.
                grid.OpenComponent<MudItem>(17);
                grid.AddAttribute(18, "sm", 12);
                grid.AddAttribute(19, "md", 6);
                grid.AddAttribute(20, "lg", 4);
                grid.AddAttribute(21, "ChildContent", new RenderFragment(item =>
                {
                    // Every Open call must be matched by a Close in the same builder before the
                    // fragment returns, or the frame tree is left unbalanced.
                    item.OpenComponent<PortfolioCard>(22);
                    item.AddAttribute(23, "Title", "Core Series");
                    item.AddAttribute(24, "Image", "BB_Retirement-Ally_Tile-Side_1.jpg");
                    item.AddAttribute(25, "ImageAlt", "Core Series");
                    item.AddAttribute(26, "TextBody", "The Retirement Ally Core models are customized allocations developed in collaboration with BlackRock’s Model Construction Team (Aladdin). By using a strategic investment philosophy, BlackRock sets annual model allocations in globally diversified investments, which are adjusted 3 to 6 times a year based on market performance.");
                    // Must equal the Route attribute of the matching detail page, such as the
                    // strategic-plus route on StrategicPlusPortfolio, for the button to land on
                    // it.
                    item.AddAttribute(27, "LinkRoute", "/retirementally/portfolios/core-series");
                    item.AddAttribute(28, "ButtonText", "Learn More");
                    item.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(29, "\n        ");
                // Same breakpoint sizing as the first cell; changing one cell alone leaves the lg
                // row short of or over 12 columns.
                grid.OpenComponent<MudItem>(30);
                grid.AddAttribute(31, "sm", 12);
                grid.AddAttribute(32, "md", 6);
                grid.AddAttribute(33, "lg", 4);
                grid.AddAttribute(34, "ChildContent", new RenderFragment(item =>
                {
                    item.OpenComponent<PortfolioCard>(35);
                    item.AddAttribute(36, "Title", "Strategic Plus");
                    item.AddAttribute(37, "Image", "BB_Retirement-Ally_Tile-Side_2.jpg");
                    item.AddAttribute(38, "ImageAlt", "Strategic Plus");
                    // This text is repeated on the Strategic Plus detail page, so editing it here
                    // does not change that page.
                    item.AddAttribute(39, "TextBody", "Strategic Plus models use an adaptive asset allocation strategy. This allows the portfolio manager to take advantage of positive market movements (within the limits of client risk scores), while also being able to move 50 percent of the portfolio to cash or bonds in a negative market environment.");
                    item.AddAttribute(40, "LinkRoute", "/retirementally/portfolios/strategic-plus");
                    item.AddAttribute(41, "ButtonText", "Learn More");
                    item.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(42, "\n        ");
                grid.OpenComponent<MudItem>(43);
                grid.AddAttribute(44, "sm", 12);
                grid.AddAttribute(45, "md", 6);
                grid.AddAttribute(46, "lg", 4);
                grid.AddAttribute(47, "ChildContent", new RenderFragment(item =>
                {
                    item.OpenComponent<PortfolioCard>(48);
                    item.AddAttribute(49, "Title", "Tactical");
                    item.AddAttribute(50, "Image", "BB_Retirement-Ally_Tile-Side_3.jpg");
                    item.AddAttribute(51, "ImageAlt", "Tactical");
                    item.AddAttribute(52, "TextBody", "This portfolio uses an active risk-management approach that seeks to provide high value-added returns with less volatility over a full market cycle. Investment assets are allocated across capital markets, including global bonds and equities.");
                    item.AddAttribute(53, "LinkRoute", "/retirementally/portfolios/tactical");
                    item.AddAttribute(54, "ButtonText", "Learn More");
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            page.CloseComponent();
        }));
        // Closes the outermost MudStack opened first in the method; it must be the final builder
        // call.
        builder.CloseComponent();
    }
}
