/*
 * Draws one card of the training grid. For a video type it builds a bordered card with a coloured
 * header holding an icon and Header, followed by the heading, the description and the fragment the
 * parent passes as child content, which the page uses for its play button. Other known types
 * render placeholder text, and unknown types render a message. The card style block is appended in
 * every case.
 */
using System.Threading.Tasks;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Training;

[Authorize]
public class LowerContent : ComponentBase
{
    /// <summary>
    /// Emitted with every card, so a page of four cards carries four identical copies. The .card
    /// rule uses height 100% to fill the height its container gives it.
    /// </summary>
    private const string CardStyles = @"<style>
    .content-icon {
        height: 2em;
        width: 2em;
        float: left;
        padding: 0 0 0 0;
    }

    .videoHeader .k-card-header {
        border-color: #dee2e6;
        color: white;
        background-color: #00365f;
        text-align: right;
        padding: 10px;
        border-radius: 10px 10px 0 0;
    }

    .videoHeader{
        overflow: inherit;
     }
     
     .videoHeaderContent
     {
         border-color: #dee2e6;
         color: white;
         background-color: #00365f;
         text-align: right;
         padding: 10px;
         border-radius: 10px 10px 0 0;
     }
     
    .lower-content-heading{
        font-weight: 700;
        padding: 10px 0 0 5px;
     }
     
    .heading{
        padding: 2%;
    }
    
    .CardContent{
        padding: 2%;
        font-weight: 400;
        font-size: 16px;
        height: inherit;
    }
    
    .card{
        background-color: white;
        border: #dee2e6 1px solid;
        border-radius: 10px;
        box-shadow: 0 4px gray;
        height:  100%;
    }
</style>";

    [Inject]
    private IHttpFeatureFlagService FeatureFlagService { get; set; } = null!;

    [Parameter]
    public string Header { get; set; }
    
    [Parameter]
    public string HeadingText { get; set; }
    
    [Parameter]
    public string DescriptionText { get; set; }
    
    [Parameter]
    public string iconType { get; set; }
    
    /// <summary>
    /// The parent supplies this under the name ChildContent. Blazor matches parameter names without
    /// regard to case, so the value lands here.
    /// </summary>
    [Parameter]
    public RenderFragment childContent { get; set; }

    [Parameter]
    public string TypeOfContent { get; set; }
    
    protected override async Task OnInitializedAsync()
    {

    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Only this test lowercases first, so Video or VIDEO still draws a card, while the later
        // checks are exact: Guide falls through to Nothing to Display. TypeOfContent must be
        // non-null, because every branch calls a method on it.
        if (TypeOfContent.ToLower().Equals("video"))
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "videoHeaderContent");
            builder.OpenComponent<BBIcon>(4);
            builder.AddAttribute(5, "class", "content-icon");
            // iconType is the icon name handed to BBIcon; the training page passes video-icon.
            builder.AddAttribute(6, "Icon", iconType);
            builder.CloseComponent();
            builder.OpenElement(8, "h4");
            builder.AddContent(9, Header);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(10, "<span class=\"check\"></span>");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "heading");
            builder.OpenElement(13, "h4");
            builder.AddAttribute(14, "class", "lower-content-heading");
            builder.AddContent(15, HeadingText);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "CardContent");
            builder.OpenElement(19, "p");
            builder.AddContent(20, DescriptionText);
            builder.CloseElement();
            builder.CloseElement();

            // Placed last inside the card div so the button appears under the description; a null
            // fragment adds nothing.
            builder.AddContent(22, childContent);
            builder.CloseElement();
        }
        else if (TypeOfContent.Equals("guide"))
        {
            builder.AddMarkupContent(23, "<span class=\"guideSpan\"><p>guide window</p></span>");
        }
        else if (TypeOfContent.Equals("template"))
        {
            builder.AddMarkupContent(24, "<span class=\"templateSpan\"><p>template window</p></span>");
        }
        else if (TypeOfContent.Equals("ebook"))
        {
            builder.AddMarkupContent(25, "<span class=\"ebookSpan\"><p>ebook window</p></span>");
        }
        else
        {
            builder.AddMarkupContent(26, "<span class=\"nonVid\"><p>Nothing to Display</p></span>");
        }

        builder.AddMarkupContent(27, CardStyles);
    }
}
