/*
 * Renders the tactical portfolio page by passing a PortfolioPageComponent its title, document
 * category and subcategory, header image, image position and a child fragment built with the
 * render tree builder. The child fragment is a MudGrid of four MudItem cells: a management
 * summary, a characteristics section of three paragraphs, a side image, and a PortfolioLinkCard
 * listing the two sibling portfolios from _linkCardItems. Each nested lambda receives its own
 * builder parameter, and every Open call is matched by a Close inside the same lambda, which keeps
 * the frame tree balanced.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Pages.AldaLor.RetirementAlly;

[Authorize]

[Route("/retirementally/portfolios/tactical")]
public class TacticalPortfolio : ComponentBase
{
    /// <summary>
    /// The list is created once per component instance and passed as the same reference on every
    /// render, so editing it in place would not hand PortfolioLinkCard a new reference. Its links
    /// point to the other two portfolio routes, not to this page.
    /// </summary>
    private readonly List<PortfolioLinkCardItemModel> _linkCardItems = new()
    {
        new PortfolioLinkCardItemModel {Name = "Core Series", Link = "/retirementally/portfolios/core-series"},
        new PortfolioLinkCardItemModel {Name = "Strategic Plus", Link = "/retirementally/portfolios/strategic-plus"},
    };

    /// <summary>
    /// The sequence numbers passed to every builder call are literal constants, one per source
    /// position, rising from 0 to 63 across all the nested lambdas. Blazor's diffing matches frames
    /// by these numbers, so a new element needs its own unused literal, not a computed or reused
    /// value.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<PortfolioPageComponent>(0);
        // Attribute names are matched to the target component's parameters by string, so renaming
        // a parameter on PortfolioPageComponent fails when parameters are set at render time, not
        // at build time.
        __builder.AddAttribute(1, "PortfolioName", "Tactical Portfolio");
        __builder.AddAttribute(2, "DocumentCategory", "Product Sheets");
        // "Product Sheets" is the same category string that RetirementAllyPortfolioBuilder
        // requests, with "Tactical" added as the subcategory for this page.
        __builder.AddAttribute(3, "DocumentSubcategory", "Tactical");
        __builder.AddAttribute(4, "HeaderImageUrl", "https://assets.example/sites/portal/images/BB_Retirement-Ally_Hero_3.jpg");
        __builder.AddAttribute(5, "ImagePosition", ObjectPosition.Center);
        // The lambda is cast to RenderFragment because AddAttribute takes an object. It runs only
        // when the receiving component renders its child content.
        __builder.AddAttribute(6, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudGrid>(7);
            __builder2.AddAttribute(8, "Class", "pa-4");
            __builder2.AddAttribute(9, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MudItem>(10);
                // Breakpoint values are column counts out of MudGrid's 12. At lg the four cells
                // are 9, 8, 2 and 2 wide: 9 + 8 exceeds 12, so the second cell wraps to a new row,
                // where 8 + 2 + 2 = 12 fills it exactly.
                __builder3.AddAttribute(11, "lg", 9);
                __builder3.AddAttribute(12, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.OpenComponent<MudStack>(13);
                    __builder4.AddAttribute(14, "ChildContent", (RenderFragment)(__builder5 =>
                    {
                        __builder5.OpenComponent<MudText>(15);
                        __builder5.AddAttribute(16, "Typo", Typo.h5);
                        __builder5.AddAttribute(17, "ChildContent", (RenderFragment)(__builder6 =>
                        {
                            __builder6.AddMarkupContent(18, "<strong style=\"font-size: 1.75rem\">Tactical Growth Portfolio Management</strong>");
                        }
                        ));
                        __builder5.CloseComponent();
                        // AddMarkupContent inserts its string as raw markup, not as encoded text.
                        // These newline-and-space strings only add whitespace between the rendered
                        // elements.
                        __builder5.AddMarkupContent(19, "\n                ");
                        __builder5.OpenComponent<MudText>(20);
                        __builder5.AddAttribute(21, "ChildContent", (RenderFragment)(__builder6 =>
                        {
                            __builder6.AddMarkupContent(22, "\n                    This portfolio uses an active risk-management approach that seeks to provide high value-added returns with less volatility over a full market cycle. Investment assets are allocated across capital markets, including global bonds and equities.\n                ");
                        }
                        ));
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(23, "\n        ");
                __builder3.OpenComponent<MudItem>(24);
                // At md this cell takes all 12 columns and sits on a row of its own, leaving the
                // next two cells, at 6 each, to share the following row.
                __builder3.AddAttribute(25, "md", 12);
                __builder3.AddAttribute(26, "lg", 8);
                __builder3.AddAttribute(27, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.OpenComponent<MudStack>(28);
                    __builder4.AddAttribute(29, "ChildContent", (RenderFragment)(__builder5 =>
                    {
                        __builder5.OpenComponent<MudText>(30);
                        __builder5.AddAttribute(31, "Typo", Typo.h5);
                        __builder5.AddAttribute(32, "ChildContent", (RenderFragment)(__builder6 =>
                        {
                            __builder6.AddMarkupContent(33, "<strong style=\"font-size: 1.75rem\">Tactical Growth Portfolio Characteristics</strong>");
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(34, "\n                ");
                        __builder5.OpenComponent<MudText>(35);
                        __builder5.AddAttribute(36, "ChildContent", (RenderFragment)(__builder6 =>
                        {
                            __builder6.AddMarkupContent(37, "\n                    The Strategic Plus Tactical Growth portfolio has an active equity approach. Our portfolio manager seeks high-quality ETFs and Stocks with above-average earnings per share growth that are trading at a reasonable long-term earnings potential.\n                ");
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(38, "\n                ");
                        __builder5.OpenComponent<MudText>(39);
                        __builder5.AddAttribute(40, "ChildContent", (RenderFragment)(__builder6 =>
                        {
                            __builder6.AddMarkupContent(41, "\n                    A traditional buy-and-hold approach can potentially expose assets to unwarranted risks. By understanding risk-reward relationships and monitoring investment behavior proxies, we can adjust portfolios accordingly. We evaluate macro- and micro-economic trends, the global interest rate environment and changes in investor risk perception.\n                ");
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(42, "\n                ");
                        __builder5.OpenComponent<MudText>(43);
                        __builder5.AddAttribute(44, "ChildContent", (RenderFragment)(__builder6 =>
                        {
                            __builder6.AddMarkupContent(45, "\n                    In varying market conditions, this portfolio may hold as much as 98 percent in global equites or as much as 50 percent in cash. This strategy strives to outperform a 90 percent equity/10 percent fixed income benchmark over the course of a full market cycle.\n                ");
                        }
                        ));
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(46, "\n        ");
                __builder3.OpenComponent<MudItem>(47);
                // The third and fourth cells use the same sm 12, md 6 and lg 2 widths, so they
                // stack at sm and sit side by side at md and lg.
                __builder3.AddAttribute(48, "sm", 12);
                __builder3.AddAttribute(49, "md", 6);
                __builder3.AddAttribute(50, "lg", 2);
                __builder3.AddAttribute(51, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.OpenComponent<MudImage>(52);
                    __builder4.AddAttribute(53, "Src", "https://assets.example/sites/portal/images/BB_Retirement-Ally_Tile-Side_3.jpg");
                    __builder4.AddAttribute(54, "Alt", "Tactical");
                    // Fluid lets the image scale to the width of its cell rather than keep its
                    // natural size.
                    __builder4.AddAttribute(55, "Fluid", true);
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(56, "\n        ");
                __builder3.OpenComponent<MudItem>(57);
                __builder3.AddAttribute(58, "sm", 12);
                __builder3.AddAttribute(59, "md", 6);
                __builder3.AddAttribute(60, "lg", 2);
                __builder3.AddAttribute(61, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.OpenComponent<PortfolioLinkCard>(62);
                    // Passes the readonly _linkCardItems list, the only field this component
                    // holds.
                    __builder4.AddAttribute(63, "Items", _linkCardItems);
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        // Closes the PortfolioPageComponent opened at sequence 0. An unbalanced Open or Close here
        // would leave the frame tree for this render malformed.
        __builder.CloseComponent();
    }
}
