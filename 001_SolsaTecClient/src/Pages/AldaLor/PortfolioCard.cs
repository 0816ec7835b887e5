/*
 * Renders a portfolio card for signed-in users: a MudPaper holding a vertical MudStack with a
 * heading, a fluid image, a body and an anchor styled as a button. OnParametersSet turns the Image
 * file name into ImageUrl before each render, and BuildRenderTree reads that value, so the image
 * source always follows the latest Image parameter.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Pages.AldaLor
{
    [Authorize]
    public class PortfolioCard : ComponentBase {
        [Parameter] public string? Title { get; set; }
        [Parameter] public string? Image { get; set; }
        [Parameter] public string? ImageAlt { get; set; }
        [Parameter] public string? TextBody { get; set; }
        [Parameter] public string? LinkRoute { get; set; }
        [Parameter] public string? ButtonText { get; set; }

        /// <summary>
        /// This is derived rather than a parameter, and holds the full image address that the
        /// MudImage Src attribute receives.
        /// </summary>
        private string ImageUrl { get; set; }

        protected override void OnParametersSet()
        {
            // This runs on every parameter update, so a new Image value is picked up before
            // BuildRenderTree. A null Image interpolates as empty, which leaves just the base
            // folder path.
            ImageUrl = $"https://storage.example/sites/portfolio/images/{Image}";
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Class", "card d-flex h-100 rounded-lg");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(3);
                paper.AddAttribute(4, "Class", "pa-4 d-flex flex-grow-1");
                paper.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudText>(6);
                    stack.AddAttribute(7, "Typo", Typo.h6);
                    stack.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, Title)));
                    stack.CloseComponent();

                    stack.OpenComponent<MudImage>(11);
                    stack.AddAttribute(12, "Src", ImageUrl);
                    stack.AddAttribute(13, "Fluid", true);
                    stack.AddAttribute(14, "Alt", ImageAlt);
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(16);
                    stack.AddAttribute(17, "Class", "flex-grow-1");
                    // TextBody is wrapped in MarkupString, so it is inserted as HTML markup rather
                    // than as escaped text, and any tags it contains take effect.
                    stack.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, new MarkupString(TextBody))));
                    stack.CloseComponent();

                    stack.OpenElement(21, "a");
                    stack.AddAttribute(22, "href", LinkRoute);
                    stack.AddAttribute(23, "class", "btn btn-lg btn-outline-primary rounded");
                    // The label falls back to Learn More when no ButtonText is given.
                    stack.AddContent(24, ButtonText ?? "Learn More");
                    stack.CloseElement();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
