/*
 * Renders the document title as text in a span with a class the stylesheet can target; a null
 * title gives an empty span.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Shared.Components.DocumentPreviewDialog
{
    /// <summary>The title of a document preview.</summary>
    public class DocumentPreviewTitleContent : ComponentBase
    {
        [Parameter] public string DocumentTitle { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "document-preview-title");
            builder.AddContent(2, DocumentTitle);
            builder.CloseElement();
        }
    }
}
