/*
 * Renders a bare img element for a document preview; the caller supplies an already built image
 * source and the title.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Shared.Components.DocumentPreviewDialog
{
    /// <summary>The preview image (a data URL) of a document.</summary>
    public class DocumentPreviewDialogContent : ComponentBase
    {
        [Parameter] public string DataUrl { get; set; }
        [Parameter] public string DocumentTitle { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "class", "document-preview-image");
            // DataUrl is used as the image source directly, so it must already be a complete URL
            // the browser can load.
            builder.AddAttribute(2, "src", DataUrl);
            // The document title doubles as the image's alt text.
            builder.AddAttribute(3, "alt", DocumentTitle);
            // Caps the image at its container's width so large page images scale down instead of
            // overflowing.
            builder.AddAttribute(4, "style", "max-width:100%");
            builder.CloseElement();
        }
    }
}
