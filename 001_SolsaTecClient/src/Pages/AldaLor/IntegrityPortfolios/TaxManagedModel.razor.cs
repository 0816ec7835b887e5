/*
 * Renders the tax managed models page by passing page-specific values to a shared
 * PortfolioPageComponent: a title, document category and subcategory, a header image and a body.
 * BuildRenderTree hands BuildGrid to that component as child content. BuildGrid nests
 * BuildGridItems, and BuildGridItems nests BuildIntroduction, so each builder runs only when its
 * parent component renders that fragment. The body is a grid with a 9-column introduction, empty
 * spacer items shown only at some breakpoints, an image, and a card linking to the two sibling
 * model pages.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Pages.AldaLor.IntegrityPortfolios;

/// <summary>
/// Requires an authorized user, and the route below must keep matching the LinkRoute that the
/// wealth solutions page uses to reach this one.
/// </summary>
[Authorize]
[Route("/integrityportfolios/wealthsolutions/taxmanaged")]
public class TaxManagedModel : ComponentBase
{
    /// <summary>
    /// Created once per component instance and passed by reference on every render; it lists only
    /// the sibling pages, not this one.
    /// </summary>
    private readonly List<PortfolioLinkCardItemModel> _linkCardItems = new()
    {
        new PortfolioLinkCardItemModel
        {
            Name = "Focus",
            Link = "/integrityportfolios/wealthsolutions/focus"
        },
        new PortfolioLinkCardItemModel
        {
            Name = "Foundation",
            Link = "/integrityportfolios/wealthsolutions/foundation"
        }
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the renderer can match frames between renders,
        // and each child builder continues numbering where its parent left off.
        builder.OpenComponent<PortfolioPageComponent>(0);
        // Attribute names are matched by string to PortfolioPageComponent parameters at render
        // time, so renaming a parameter there is not caught at compile time.
        builder.AddAttribute(1, "PortfolioName", "Tax Managed Models");
        builder.AddAttribute(2, "DocumentCategory", "Product Sheets");
        builder.AddAttribute(3, "DocumentSubcategory", "Tax Managed");
        builder.AddAttribute(4, "HeaderImageUrl", "https://content.example/sites/aldalor/images/BB_Wealth-Solutions_Hero_img-2.jpg");
        // The method group becomes a RenderFragment delegate, so BuildGrid runs when
        // PortfolioPageComponent renders its ChildContent, not during this call.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildGrid);
        builder.CloseComponent();
    }

    private void BuildGrid(RenderTreeBuilder grid)
    {
        grid.OpenComponent<MudGrid>(6);
        grid.AddAttribute(7, "Class", "pa-4");
        grid.AddAttribute(8, "ChildContent", (RenderFragment)BuildGridItems);
        grid.CloseComponent();
    }

    private void BuildGridItems(RenderTreeBuilder items)
    {
        items.OpenComponent<MudItem>(9);
        items.AddAttribute(10, "md", 12);
        items.AddAttribute(11, "lg", 9);
        items.AddAttribute(12, "ChildContent", (RenderFragment)BuildIntroduction);
        items.CloseComponent();
        items.AddMarkupContent(25, "\n        ");

        // Hidden at md and below, this spacer shows only at lg, where its 3 empty columns sit
        // beside the 9-column introduction to fill the 12-column row, so the next items start a
        // new row.
        items.OpenComponent<MudHidden>(26);
        items.AddAttribute(27, "Breakpoint", Breakpoint.MdAndDown);
        items.AddAttribute(28, "ChildContent", (RenderFragment)(hidden =>
        {
            hidden.OpenComponent<MudItem>(29);
            hidden.AddAttribute(30, "md", 0);
            hidden.AddAttribute(31, "lg", 3);
            hidden.CloseComponent();
        }));
        items.CloseComponent();
        items.AddMarkupContent(32, "\n        ");

        // Hidden only at xs, this spacer and the two items after it fill one row at each wider
        // breakpoint and push the image and links to the right: sm 3+4+5, md 5+3+4 and lg 7+2+3
        // each total 12.
        items.OpenComponent<MudHidden>(33);
        items.AddAttribute(34, "Breakpoint", Breakpoint.Xs);
        items.AddAttribute(35, "ChildContent", (RenderFragment)(hidden =>
        {
            hidden.OpenComponent<MudItem>(36);
            hidden.AddAttribute(37, "xs", 0);
            hidden.AddAttribute(38, "sm", 3);
            hidden.AddAttribute(39, "md", 5);
            hidden.AddAttribute(40, "lg", 7);
            hidden.CloseComponent();
        }));
        items.CloseComponent();
        items.AddMarkupContent(41, "\n        ");

        items.OpenComponent<MudItem>(42);
        items.AddAttribute(43, "xs", 12);
        items.AddAttribute(44, "sm", 4);
        items.AddAttribute(45, "md", 3);
        items.AddAttribute(46, "lg", 2);
        items.AddAttribute(47, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudImage>(48);
            item.AddAttribute(49, "Src", "https://content.example/sites/aldalor/images/BB_Wealth-Solutions_Tile-Side_img-2.png");
            item.AddAttribute(50, "Alt", "Tax Managed");
            item.AddAttribute(51, "Fluid", true);
            item.CloseComponent();
        }));
        items.CloseComponent();
        items.AddMarkupContent(52, "\n        ");

        items.OpenComponent<MudItem>(53);
        items.AddAttribute(54, "xs", 12);
        items.AddAttribute(55, "sm", 5);
        items.AddAttribute(56, "md", 4);
        items.AddAttribute(57, "lg", 3);
        items.AddAttribute(58, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<PortfolioLinkCard>(59);
            // The same list instance is passed on every render, and no copy is made here.
            item.AddAttribute(60, "Items", _linkCardItems);
            item.CloseComponent();
        }));
        items.CloseComponent();
    }

    private void BuildIntroduction(RenderTreeBuilder item)
    {
        item.OpenComponent<MudStack>(13);
        item.AddAttribute(14, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudText>(15);
            stack.AddAttribute(16, "Typo", Typo.h5);
            stack.AddAttribute(17, "ChildContent", (RenderFragment)(title =>
            {
                // The inline font size overrides the h5 size that the surrounding MudText sets
                // through Typo.
                title.OpenElement(18, "strong");
                title.AddAttribute(19, "style", "font-size: 1.75rem");
                title.AddContent(20, "Tax Managed Models");
                title.CloseElement();
            }));
            stack.CloseComponent();
            stack.AddMarkupContent(21, "\n                ");

            stack.OpenComponent<MudText>(22);
            stack.AddAttribute(23, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(24, "Integrity’s Tax Managed model portfolios, developed and managed in partnership with BNY Mellon, offer investments designed around clients’ preferred return characteristics and risk outcome. Tax Managed model are tailored to minimize the amount of your clients’ taxable income.");
            }));
            stack.CloseComponent();
        }));
        item.CloseComponent();
    }
}
