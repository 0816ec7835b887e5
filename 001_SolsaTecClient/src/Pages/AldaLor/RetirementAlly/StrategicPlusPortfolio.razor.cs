/*
 * Renders the Strategic Plus detail page by passing fixed content to PortfolioPageComponent: a
 * portfolio name, a document category and subcategory, a header image with its focal position, and
 * a ChildContent grid. The grid holds two text blocks, a tile image and a PortfolioLinkCard. The
 * text blocks are built from MudText components and a raw ul list. The link card is fed from a
 * per-instance list of routes to the other portfolios. That list is the only state. It is created
 * once with the component and passed unchanged on every render.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Pages.AldaLor.RetirementAlly;

/// <summary>
/// The route is the lowercase path that the overview card for Strategic Plus links to.
/// </summary>
[Authorize]
[Route("/retirementally/portfolios/strategic-plus")]
public class StrategicPlusPortfolio : ComponentBase
{
    /// <summary>
    /// Lists the two other portfolio pages and leaves this one out, so the link card only points
    /// away from the current page. Each Link must match the Route attribute of the target page. The
    /// same List reference goes to the child on every render. Blazor treats such a reference-type
    /// parameter as possibly changed and re-renders the child whenever this page renders.
    /// </summary>
    private readonly List<PortfolioLinkCardItemModel> _linkCardItems = new List<PortfolioLinkCardItemModel>
    {
        new PortfolioLinkCardItemModel { Name = "Core Series", Link = "/retirementally/portfolios/core-series" },
        new PortfolioLinkCardItemModel { Name = "Tactical", Link = "/retirementally/portfolios/tactical" }
    };

    /// <summary>
    /// As on the overview page, the sequence numbers are fixed literals unique within this method,
    /// so the render diff can pair frames across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PortfolioPageComponent>(0);
        builder.AddAttribute(1, "PortfolioName", "Strategic Plus Portfolio");
        // The subcategory text equals the title of this portfolio's card on the overview page. The
        // strings are passed as-is.
        builder.AddAttribute(2, "DocumentCategory", "Product Sheets");
        builder.AddAttribute(3, "DocumentSubcategory", "Strategic Plus");
        // Unlike the overview cards, which pass only a file name, the images here are absolute
        // URLs. The tile image further down reuses the same picture as this portfolio's overview
        // card.
        builder.AddAttribute(4, "HeaderImageUrl", "https://media.example/sites/aldalor/images/BB_Retirement-Ally_Hero_2.jpg");
        builder.AddAttribute(5, "ImagePosition", (ObjectPosition?)ObjectPosition.Center);
        builder.AddAttribute(6, "ChildContent", new RenderFragment(page =>
        {
            page.OpenComponent<MudGrid>(7);
            page.AddAttribute(8, "Class", "pa-4");
            page.AddAttribute(9, "ChildContent", new RenderFragment(grid =>
            {
                // The lg layout wraps like this. This 9-column item sits alone on the first row,
                // because adding the next item's 8 would make 17. The next row then holds 8 + 2 +
                // 2 = 12: the text column, the tile image and the link card.
                grid.OpenComponent<MudItem>(10);
                grid.AddAttribute(11, "lg", 9);
                grid.AddAttribute(12, "ChildContent", new RenderFragment(item =>
                {
                    item.OpenComponent<MudStack>(13);
                    item.AddAttribute(14, "ChildContent", new RenderFragment(stack =>
                    {
                        stack.OpenComponent<MudText>(15);
                        stack.AddAttribute(16, "Typo", Typo.h5);
                        stack.AddAttribute(17, "ChildContent", new RenderFragment(text =>
                            text.AddMarkupContent(18, "<strong style=\"font-size: 1.75rem\">Adaptive portfolio management</strong>")));
                        stack.CloseComponent();
                        stack.AddMarkupContent(19, "\n                ");
                        stack.OpenComponent<MudText>(20);
                        stack.AddAttribute(21, "ChildContent", new RenderFragment(text =>
                            text.AddMarkupContent(22, "\n                    Strategic Plus models use an adaptive asset allocation strategy. This allows the portfolio manager to take advantage of positive market movements (within the limits of client risk scores), while also being able to move 50 percent of the portfolio to cash or bonds in a negative market environment. This supports two major goals:\n                ")));
                        stack.CloseComponent();
                        stack.AddMarkupContent(23, "\n                ");
                        // A plain HTML element, not a component. Its style attribute must be added
                        // right after OpenElement, before any child frames. Each li must be closed
                        // before the next opens, and the ul is closed last.
                        stack.OpenElement(24, "ul");
                        stack.AddAttribute(25, "style", "margin-left: 26px; list-style-type: disc;");
                        stack.OpenElement(26, "li");
                        stack.OpenComponent<MudText>(27);
                        stack.AddAttribute(28, "ChildContent", new RenderFragment(text =>
                            text.AddMarkupContent(29, "Participate in positive market returns, relative to the client’s risk tolerance; and")));
                        stack.CloseComponent();
                        stack.CloseElement();
                        stack.AddMarkupContent(30, "\n                    ");
                        stack.OpenElement(31, "li");
                        stack.OpenComponent<MudText>(32);
                        stack.AddAttribute(33, "ChildContent", new RenderFragment(text =>
                            text.AddContent(34, "help protect against some principal loss during market corrections.")));
                        stack.CloseComponent();
                        stack.CloseElement();
                        // Closes the ul, balancing the OpenElement above after both li elements
                        // are closed.
                        stack.CloseElement();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(35, "\n        ");
                grid.OpenComponent<MudItem>(36);
                // At md this cell spans all 12 columns. The tile image and link cells below are 6
                // each, so they share the next row.
                grid.AddAttribute(37, "md", 12);
                grid.AddAttribute(38, "lg", 8);
                grid.AddAttribute(39, "ChildContent", new RenderFragment(item =>
                {
                    item.OpenComponent<MudStack>(40);
                    item.AddAttribute(41, "ChildContent", new RenderFragment(stack =>
                    {
                        stack.OpenComponent<MudText>(42);
                        stack.AddAttribute(43, "Typo", Typo.h5);
                        stack.AddAttribute(44, "ChildContent", new RenderFragment(text =>
                            text.AddMarkupContent(45, "<strong style=\"font-size: 1.75rem\">80/60 investment performance modeling</strong>")));
                        stack.CloseComponent();
                        stack.AddMarkupContent(46, "\n                ");
                        stack.OpenComponent<MudText>(47);
                        stack.AddAttribute(48, "ChildContent", new RenderFragment(text =>
                            text.AddMarkupContent(49, "\n                    The Strategic Plus portfolio is managed to perform at 80 percent of the market’s positive returns and 60 percent of the market’s negative returns for the client’s scored risk tolerance. This approach seeks to avoid the dramatic highs and lows that can come with investing in ETFs and mutual funds.\n                ")));
                        stack.CloseComponent();
                        stack.AddMarkupContent(50, "\n                ");
                        stack.OpenComponent<MudText>(51);
                        stack.AddAttribute(52, "Typo", Typo.h5);
                        stack.AddAttribute(53, "ChildContent", new RenderFragment(text =>
                            text.AddMarkupContent(54, "<strong style=\"font-size: 1.75rem\">A low-cost ETF core to help reduce overall expenses</strong>")));
                        stack.CloseComponent();
                        stack.AddMarkupContent(55, "\n                ");
                        stack.OpenComponent<MudText>(56);
                        stack.AddAttribute(57, "ChildContent", new RenderFragment(text =>
                            text.AddMarkupContent(58, "\n                    By using ETF investments for core positions (including U.S. large-cap, international large-cap, and core bond investments), Strategic Plus portfolios maintain a highly competitive cost structure.\n                ")));
                        stack.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(59, "\n        ");
                grid.OpenComponent<MudItem>(60);
                grid.AddAttribute(61, "sm", 12);
                grid.AddAttribute(62, "md", 6);
                grid.AddAttribute(63, "lg", 2);
                grid.AddAttribute(64, "ChildContent", new RenderFragment(item =>
                {
                    // Sits in a 2-column cell at lg, so it is narrow next to the 8-column text.
                    item.OpenComponent<MudImage>(65);
                    item.AddAttribute(66, "Src", "https://media.example/sites/aldalor/images/BB_Retirement-Ally_Tile-Side_2.jpg");
                    item.AddAttribute(67, "Alt", "Strategic Plus");
                    // Fluid lets the image scale down to the width of its cell instead of keeping
                    // its natural size.
                    item.AddAttribute(68, "Fluid", true);
                    item.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(69, "\n        ");
                grid.OpenComponent<MudItem>(70);
                grid.AddAttribute(71, "sm", 12);
                grid.AddAttribute(72, "md", 6);
                grid.AddAttribute(73, "lg", 2);
                grid.AddAttribute(74, "ChildContent", new RenderFragment(item =>
                {
                    item.OpenComponent<PortfolioLinkCard>(75);
                    // Passes the field's list reference; the entries are the other two portfolio
                    // routes.
                    item.AddAttribute(76, "Items", _linkCardItems);
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            page.CloseComponent();
        }));
        // Closes PortfolioPageComponent. All its attributes, including ChildContent, must be added
        // before this call.
        builder.CloseComponent();
    }
}
