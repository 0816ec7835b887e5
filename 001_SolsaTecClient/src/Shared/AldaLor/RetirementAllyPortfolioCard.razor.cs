/*
 * Renders a portfolio card as a column div holding an image, the portfolio name, a description and
 * a "Learn More" link, all taken from Model. Every element carries the CssScope attribute, so
 * styles scoped to that attribute reach each part. Model must be set before rendering.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.AldaLor;

[Authorize]
public class RetirementAllyPortfolioCard : ComponentBase
{
    private const string CssScope = "b-ahcjfzm12p";

    [Parameter]
    public DashboardPortfolioCardModel Model { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // All nested elements share one sequence space, 0 to 20, in document order.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-4 d-flex flex-column");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "img");
        builder.AddAttribute(4, "class", "portfolio-image");
        builder.AddAttribute(5, "src", Model.ImageUrl);
        // A PortfolioName of "Growth" gives the alt text "Growth Background Image"; a null name
        // leaves " Background Image".
        builder.AddAttribute(6, "alt", Model.PortfolioName + " Background Image");
        builder.AddAttribute(7, CssScope);
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "portfolio-name");
        builder.AddAttribute(10, CssScope);
        builder.AddContent(11, Model.PortfolioName);
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "portfolio-description");
        builder.AddAttribute(14, CssScope);
        builder.AddContent(15, Model.Description);
        builder.CloseElement();

        builder.OpenElement(16, "a");
        builder.AddAttribute(17, "class", "learn-more-btn btn btn-outline-primary");
        // The link goes straight to Model.Url and has no click handler.
        builder.AddAttribute(18, "href", Model.Url);
        builder.AddAttribute(19, CssScope);
        builder.AddContent(20, "Learn More");
        builder.CloseElement();

        builder.CloseElement();
    }
}
