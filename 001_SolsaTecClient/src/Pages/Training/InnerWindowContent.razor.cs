/*
 * Renders the body of the training window from four string parameters. A video type gets a
 * responsive iframe pointing at LinkToVid, and three other known types get fixed placeholder text.
 * Anything else gets a Nothing to Display message. The style block is appended after whichever
 * branch ran.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Training;

[Authorize]
public class InnerWindowContent : ComponentBase
{
    /// <summary>
    /// A percentage padding-bottom is measured against the wrapper's width, so 56.25% (9/16) keeps
    /// a 16:9 box. An 800px-wide wrapper is 450px tall, and the absolutely positioned iframe fills
    /// it.
    /// </summary>
    private const string WindowStyles = @"<style>

    .videoWrapper {
        position: relative;
        padding-bottom: 56.25%; /* 16:9 */
        height: 0;
    }
    
    .videoWrapper iframe {
        position: absolute;
        top: 0;
        left: 0;
        width: 100%;
        height: 100%;
    }
    
</style>";

    [Parameter]
    public string TypeOfContent { get; set; }
    
    [Parameter]
    public string LinkToVid { get; set; }
    
    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public string CssClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // TypeOfContent must be non-null, since Equals is called on it. The comparison is ordinal
        // and case-sensitive, so Video falls through to the last branch.
        if (TypeOfContent.Equals("video"))
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "videoSpan");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "videoWrapper");
            builder.OpenElement(4, "iframe");
            builder.AddAttribute(5, "src", LinkToVid);
            builder.AddAttribute(6, "allow", "autoplay; fullscreen;");
            // Added without a value, which renders the attribute on its own as a boolean flag.
            builder.AddAttribute(7, "allowfullscreen");
            builder.AddAttribute(8, "title", Title);
            builder.AddAttribute(9, "class", CssClass);
            builder.AddAttribute(10, "style", "border: none");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (TypeOfContent.Equals("guide"))
        {
            builder.AddMarkupContent(11, "<span class=\"guideSpan\"><p>guide window</p></span>");
        }
        else if (TypeOfContent.Equals("template"))
        {
            builder.AddMarkupContent(12, "<span class=\"templateSpan\"><p>template window</p></span>");
        }
        else if (TypeOfContent.Equals("ebook"))
        {
            builder.AddMarkupContent(13, "<span class=\"ebookSpan\"><p>ebook window</p></span>");
        }
        else
        {
            builder.AddMarkupContent(14, "<span class=\"nonVid\"><p>Nothing to Display</p></span>");
        }

        builder.AddMarkupContent(15, WindowStyles);
    }
}
