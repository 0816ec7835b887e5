/*
 * Lays out a training banner: a clickable thumbnail on the left and a featured text card on the
 * right. Each takes full width on small screens and half width from the md breakpoint up. Clicking
 * the thumbnail calls OpenMudVideoModal, which stores the video details in private fields and
 * opens a Training VideoDialog through the injected IDialogService. The card shows a BBIcon, a
 * header, a bold heading and the caller's ChildContent. An inline style block supplies the icon
 * sizing and title-bar styling.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Client.Pages.Contracting.ContractingTraining;
[Authorize]
public class ContractingTrainingTopRow : ComponentBase
{
    /// <summary>
    /// These fields hold the last video request. OpenVideoModal writes all of them, while
    /// OpenMudVideoModal leaves _contentType and _isVisibleVideo untouched and passes the content
    /// type straight to the dialog.
    /// </summary>
    string _contentType = "video";
    private bool _isVisibleVideo = false;
    private string _titleOfWindow;
    private string _titleOfVid;
    private string _linkToVid;
    /// <summary>
    /// Defaults to 60vw and becomes 80vw when IsPhoneScreen is true at the moment a modal is
    /// opened.
    /// </summary>
    private string _windowWidth = "60vw";
    private bool _swapToMudBlazor;
    
    
    [Parameter] public string VidLink { get; set; }
    [Parameter] public string ImgLink { get; set; }
    [Parameter] public string AltText { get; set; }
    [Parameter] public string ImgTitle { get; set; }
    [Parameter] public string IconType { get; set; }
    [Parameter] public string HeaderText { get; set; }
    [Parameter] public string HeadingText { get; set; }
    [Parameter] public string DescriptionText { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    
    private bool IsPhoneScreen { get; set; }
    /// <summary>
    /// Media query for a phone-sized screen, up to 700px wide.
    /// </summary>
    private string PhoneScreenMediaQuery { get; set; } = "(max-width: 700px)";
    
    [Inject] private IDialogService DialogService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        // The grid content is a lambda so both MudItems render inside MudGrid. Sequence numbers
        // stay fixed constants so Blazor's diff can match frames between renders.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(2);
            grid.AddAttribute(3, "sm", 12);
            grid.AddAttribute(4, "md", 6);
            // Method-group RenderFragments keep each column's markup in its own method. Their
            // sequence numbers restart at 0 because each fragment builds its own frames.
            grid.AddAttribute(5, "ChildContent", (RenderFragment)RenderThumbnail);
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(6);
            grid.AddAttribute(7, "sm", 12);
            grid.AddAttribute(8, "md", 6);
            grid.AddAttribute(9, "ChildContent", (RenderFragment)RenderFeaturedContent);
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(10, @"<style>
      .content-icon {
          height: 2em;
          width: 2em;
          float: left;
          padding: 0 0 0 0;
      }

     div.k-window.VideoTitle .k-window-titlebar
     {
         background-color: #0c2640;
         border-color: #dee2e6;
         color: #FFFFFF;
         font-family: Montserrat, sans-serif;
         padding: 10px;
     }
     
     div.k-window.VideoTitle{
         min-height: 618px;
     }
     
     .buttonPlacement {
         margin-bottom: 4px;
         color: #2a7ac3;
         font-weight: 700;
         font-family: Montserrat, sans-serif;
         text-transform: uppercase;
         font-size: .75em;
         position: sticky;
         top: 100%;
     }
     
     .buttonPlacement:hover {
         margin-bottom: 4px;
         color: white;
         background-color: #2a7ac3;
         text-decoration: none;
     }
</style>");
    }

    private void RenderThumbnail(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "VideoThumbnailItem");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "item");
        builder.OpenElement(4, "img");
        builder.AddAttribute(5, "src", ImgLink);
        builder.AddAttribute(6, "alt", AltText);
        builder.AddAttribute(7, "title", ImgTitle);
        builder.AddAttribute(8, "width", "100%");
        // The EventCallback is bound to this component, so it re-renders after the click handler
        // runs. The dialog title and window text are fixed, and only VidLink varies.
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
            () => OpenMudVideoModal("Contracting Section Features", VidLink, "video", "Contracting Section Features", "videoClass")));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderFeaturedContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "featuredContentCard");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "featuredHeaderHeaderText");
        builder.OpenComponent<SolsaTec.Client.Shared.BBIcon>(4);
        builder.AddAttribute(5, "class", "content-icon");
        builder.AddAttribute(6, "Icon", IconType);
        builder.CloseComponent();
        builder.OpenElement(7, "h4");
        builder.AddContent(8, HeaderText);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "featuredContentInner");
        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "class", "item");
        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "class", "testContent");
        builder.OpenElement(15, "h4");
        builder.OpenElement(16, "b");
        builder.AddContent(17, HeadingText);
        builder.CloseElement();
        builder.CloseElement();
        // ChildContent follows the bold heading inside the same testContent span, so callers
        // supply the card's body text here.
        builder.AddContent(18, ChildContent);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
    
    protected override async Task OnInitializedAsync()
    {

    }

    /// <summary>
    /// Only assigns fields and computes the width; it opens no dialog itself.
    /// </summary>
    void OpenVideoModal(bool isVisible, string titleOfVid, string linkToVid, string contentType, string titleOfWindow)
    {
        _isVisibleVideo = isVisible;
        _titleOfVid = titleOfVid;
        _linkToVid = linkToVid;
        _contentType = contentType;
        _titleOfWindow = titleOfWindow;
        _windowWidth = IsPhoneScreen ? "80vw" : "60vw";
    }
    
    void OpenMudVideoModal(string titleOfVid, string linkToVid, string contentType, string titleOfWindow, string cssClass)
    {
        _titleOfVid = titleOfVid;
        _linkToVid = linkToVid;
        _titleOfWindow = titleOfWindow;
        _windowWidth = IsPhoneScreen ? "80vw" : "60vw";
        // The dialog is shown without awaiting its result. It receives the title, link, a fixed
        // 80% height, the window title and the content type ("video" from the thumbnail) as typed
        // parameters.
        DialogService.Show<Pages.Training.VideoDialog>(titleOfWindow, new DialogParameters<Pages.Training.VideoDialog>()
        {
           
            {x => x.Title, titleOfVid},
            {x => x.LinkToVid, linkToVid},
            {x => x.Height, "80%"},
            {x => x.WindowTitle, titleOfWindow},
            {x => x.DialogType, contentType},
            
        });
        
    }
}
