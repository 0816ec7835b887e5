/*
 * Renders the Focus Models portfolio page by passing fixed strings and a header image to
 * PortfolioPageComponent, along with a child fragment laid out on a MudBlazor grid. The grid holds
 * a heading with a description, two breakpoint-dependent spacer items wrapped in MudHidden, a side
 * image, and a PortfolioLinkCard fed from _linkCardItems. The only state is that readonly list,
 * which is built at construction and read on each render; nothing here loads data or handles
 * events.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Pages.AldaLor.IntegrityPortfolios;

/// <summary>
/// Route makes this class a page at the given path, and Authorize marks it for the app's
/// authorization checks; what an unauthorized visitor sees depends on the router setup.
/// </summary>
[Authorize]
[Route("/integrityportfolios/wealthsolutions/focus")]
public class FocusModel : ComponentBase
{
    /// <summary>
    /// Blazor diffs each rebuilt tree against the last by these integer sequence numbers, so each
    /// must stay fixed for its position and rise within its fragment; a new frame should take a
    /// number that keeps that order rather than renumbering others.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
{
    // Every AddAttribute must follow its Open call directly, before any child content, or the
    // builder throws; CloseComponent then ends the frame.
    __builder.OpenComponent<PortfolioPageComponent>(0);
    __builder.AddAttribute(1, "PortfolioName", 
                        "Focus Models" 
    );
    __builder.AddAttribute(2, "DocumentCategory", 
                              "Product Sheets" 
    );
    __builder.AddAttribute(3, "DocumentSubcategory", 
                                 "Focus" 
    );
    __builder.AddAttribute(4, "HeaderImageUrl", 
                              "https://cdn.example/images/wealth-solutions-hero-1.jpg" 
    );
    // This lambda runs with its own builder only if and when PortfolioPageComponent renders its
    // ChildContent, not during this method.
    __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
        __builder2.OpenComponent<MudBlazor.MudGrid>(6);
        __builder2.AddAttribute(7, "Class", "pa-4");
        __builder2.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
            __builder3.OpenComponent<MudBlazor.MudItem>(9);
            // MudGrid splits a row into 12 columns: the text spans all 12 at md and 9 at lg,
            // leaving 3 for the spacer below.
            __builder3.AddAttribute(10, "md", 
                    12
            );
            __builder3.AddAttribute(11, "lg", 
                                                      9
            );
            __builder3.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                __builder4.OpenComponent<MudBlazor.MudStack>(13);
                __builder4.AddAttribute(14, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                    __builder5.OpenComponent<MudBlazor.MudText>(15);
                    __builder5.AddAttribute(16, "Typo", MudBlazor.Typo.h5);
                    __builder5.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                        __builder6.OpenElement(18, "strong");
                        __builder6.AddAttribute(19, "style", "font-size: 1.75rem");
                        __builder6.AddContent(20, 
                                  "Focus Models"
                        );
                        __builder6.CloseElement();
                    }
                    ));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(21, "\n                ");
                    __builder5.OpenComponent<MudBlazor.MudText>(22);
                    __builder5.AddAttribute(23, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                        __builder6.AddContent(24, "Developed and managed in partnership with BNY Mellon, Integrity’s Focus model portfolios offer investments based on a client’s preferred return characteristics and risk outcome. Focus models enable you to offer clients fewer restrictions and more flexibility in their investments.");
                    }
                    ));
                    __builder5.CloseComponent();
                }
                ));
                __builder4.CloseComponent();
            }
            ));
            __builder3.CloseComponent();
            __builder3.AddMarkupContent(25, "\n        ");
            // MudHidden with MdAndDown hides its content at md and narrower, so this 3-column
            // spacer shows only from lg up, where 9 + 3 fills the row.
            __builder3.OpenComponent<MudBlazor.MudHidden>(26);
            __builder3.AddAttribute(27, "Breakpoint", MudBlazor.Breakpoint.MdAndDown);
            __builder3.AddAttribute(28, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                __builder4.OpenComponent<MudBlazor.MudItem>(29);
                __builder4.AddAttribute(30, "md", 
                        0
                );
                __builder4.AddAttribute(31, "lg", 
                                                       3
                );
                __builder4.CloseComponent();
            }
            ));
            __builder3.CloseComponent();
            __builder3.AddMarkupContent(32, "\n        ");
            // Hidden only at xs, this spacer pads each wider row to 12 together with the image and
            // the link card: sm 3 + 4 + 5, md 5 + 3 + 4, lg 7 + 2 + 3. At xs the image and card
            // take 12 each and stack.
            __builder3.OpenComponent<MudBlazor.MudHidden>(33);
            __builder3.AddAttribute(34, "Breakpoint", MudBlazor.Breakpoint.Xs);
            __builder3.AddAttribute(35, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                __builder4.OpenComponent<MudBlazor.MudItem>(36);
                __builder4.AddAttribute(37, "xs", 
                        0
                );
                __builder4.AddAttribute(38, "sm", 
                                               3
                );
                __builder4.AddAttribute(39, "md", 
                                                      5
                );
                __builder4.AddAttribute(40, "lg", 
                                                             7
                );
                __builder4.CloseComponent();
            }
            ));
            __builder3.CloseComponent();
            __builder3.AddMarkupContent(41, "\n        ");
            __builder3.OpenComponent<MudBlazor.MudItem>(42);
            __builder3.AddAttribute(43, "xs", 
                    12
            );
            __builder3.AddAttribute(44, "sm", 
                                               4
            );
            __builder3.AddAttribute(45, "md", 
                                                      3
            );
            __builder3.AddAttribute(46, "lg", 
                                                             2
            );
            __builder3.AddAttribute(47, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                __builder4.OpenComponent<MudBlazor.MudImage>(48);
                __builder4.AddAttribute(49, "Src", "https://cdn.example/images/wealth-solutions-tile-side-1.png");
                __builder4.AddAttribute(50, "Alt", "Focus");
                __builder4.AddAttribute(51, "Fluid", 
                                  true
                );
                __builder4.CloseComponent();
            }
            ));
            __builder3.CloseComponent();
            __builder3.AddMarkupContent(52, "\n        ");
            __builder3.OpenComponent<MudBlazor.MudItem>(53);
            __builder3.AddAttribute(54, "xs", 
                    12
            );
            __builder3.AddAttribute(55, "sm", 
                                               5
            );
            __builder3.AddAttribute(56, "md", 
                                                      4
            );
            __builder3.AddAttribute(57, "lg", 
                                                             3
            );
            __builder3.AddAttribute(58, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                // The card gets the same list object held in _linkCardItems; how it shows names
                // and links is up to PortfolioLinkCard.
                __builder4.OpenComponent<PortfolioLinkCard>(59);
                __builder4.AddAttribute(60, "Items", 
                         _linkCardItems
                );
                __builder4.CloseComponent();
            }
            ));
            __builder3.CloseComponent();
        }
        ));
        __builder2.CloseComponent();
    }
    ));
    __builder.CloseComponent();
}

    /// <summary>
    /// Links to the other two wealth-solutions routes but not to this page's own. Since the field
    /// is readonly and initialised at construction, the list exists before the first render, and
    /// each component instance keeps its own list.
    /// </summary>
    private readonly List<PortfolioLinkCardItemModel> _linkCardItems = new()
    {
        new PortfolioLinkCardItemModel
        {
            Name = "Tax Managed", Link = "/integrityportfolios/wealthsolutions/taxmanaged"
        },
        new PortfolioLinkCardItemModel
        {
            Name = "Foundation", Link = "/integrityportfolios/wealthsolutions/foundation"
        },
    };
}
