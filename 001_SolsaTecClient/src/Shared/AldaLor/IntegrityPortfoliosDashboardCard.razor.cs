/*
 * Draws one portfolio as a flat MudCard: a heading with the portfolio name, an optional
 * description, a clickable image, and a Learn More text button. The image and the button both link
 * to Model.Url. Model must be set before rendering, because each part reads it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Shared.AldaLor
{
    [Authorize]
    public class IntegrityPortfoliosDashboardCard : ComponentBase
    {
        [Parameter]
        public DashboardPortfolioCardModel Model { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With elevation 0 the card has no shadow, and its width is capped at 575 pixels.
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "Style", "max-width: 575px");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderCardBody);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders three parts in order: content with the texts, a div holding the linked image,
        /// and the actions with the button. Each child fragment starts its own sequence numbering
        /// at 0 because the child component renders it separately.
        /// </summary>
        private void RenderCardBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCardContent>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(0);
                content.AddAttribute(1, "Style", "padding: 0");
                content.AddAttribute(2, "Typo", Typo.h5);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, Model.PortfolioName)));
                content.CloseComponent();

                // A null Description leaves out the second text, so the card then shows only the
                // heading above the image.
                if (Model.Description != null)
                {
                    content.OpenComponent<MudText>(4);
                    content.AddAttribute(5, "Style", "padding: 0");
                    content.AddAttribute(6, "Typo", Typo.body2);
                    content.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, Model.Description)));
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            // The negative top and bottom margins pull the image up toward the card content and
            // the button up toward the image, tightening the gaps left by the surrounding card
            // sections.
            builder.AddAttribute(3, "style", "margin-top: -16px; margin-bottom: -12px;");
            builder.OpenComponent<MudLink>(4);
            builder.AddAttribute(5, "Href", Model.Url);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(link =>
            {
                link.OpenComponent<MudImage>(0);
                link.AddAttribute(1, "Fluid", true);
                link.AddAttribute(2, "Src", Model.ImageUrl);
                // The portfolio name doubles as the alt text, so the image link still has a
                // readable label when the image does not load.
                link.AddAttribute(3, "Alt", Model.PortfolioName);
                link.AddAttribute(4, "ObjectFit", ObjectFit.Contain);
                // ImageClasses may be null, as for the first dashboard entry, in which case no
                // extra classes are applied.
                link.AddAttribute(5, "Class", Model.ImageClasses);
                link.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MudCardActions>(7);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(0);
                actions.AddAttribute(1, "Variant", Variant.Text);
                actions.AddAttribute(2, "Href", Model.Url);
                actions.AddAttribute(3, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Learn More")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
