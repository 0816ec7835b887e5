/*
 * Renders a document tile with a title, a thumbnail image and a description, and overlays a
 * spinning loader while MaterialIsDownloading is true. The overlay block comes first inside the
 * card and appears only in that state, so toggling the flag adds or removes it without touching
 * the card body. The description serves both as the image alt text and as the visible caption.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Cards;

[Authorize]
public class MaterialsDocumentCard : ComponentBase
{
    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public string? DocumentName { get; set; }

    [Parameter]
    public string? Description { get; set; }

    [Parameter]
    public string? ThumbnailSrc { get; set; }

    [Parameter]
    public bool MaterialIsDownloading { get; set; }

    [Parameter]
    public int ThumbnailWidth { get; set; }

    [Parameter]
    public int ThumbnailHeight { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card h-100 shadow-sm");
        builder.AddAttribute(2, "style", "cursor: pointer;");

        // The greyout div and TelerikLoaderContainer appear only during a download; the loader
        // itself is passed in as the container's Template fragment.
        if (MaterialIsDownloading)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "loadingDocumentGreyout");

            builder.OpenComponent<TelerikLoaderContainer>(7);
            // Sets the container's overlay to the dark theme color behind the spinner.
            builder.AddAttribute(8, "OverlayThemeColor", "dark");
            builder.AddAttribute(9, "Template", (RenderFragment)(loaderBuilder =>
            {
                loaderBuilder.OpenComponent<TelerikLoader>(10);
                loaderBuilder.AddAttribute(11, "Type", LoaderType.InfiniteSpinner);
                loaderBuilder.AddAttribute(12, "Size", "lg");
                loaderBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        // The body renders in both states. Gaps in the sequence numbers are allowed; what matters
        // is that each literal stays fixed and unique.
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "card-body");

        builder.OpenElement(16, "h6");
        builder.AddAttribute(17, "class", "card-title");
        builder.OpenElement(19, "b");
        builder.AddContent(21, Title);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(22, "\n        ");

        builder.OpenElement(23, "div");

        builder.OpenElement(25, "img");
        builder.AddAttribute(26, "class", "card-img-top mb-4");
        builder.AddAttribute(27, "style", "margin-bottom: 0.75rem; max-width: 100%;");
        // A null ThumbnailSrc or Description leaves that attribute off, since Blazor omits
        // null-valued attributes.
        builder.AddAttribute(28, "src", ThumbnailSrc);
        builder.AddAttribute(29, "alt", Description);
        builder.CloseElement();

        builder.AddMarkupContent(31, "        \n            ");

        builder.OpenElement(32, "div");
        builder.AddContent(34, Description);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
