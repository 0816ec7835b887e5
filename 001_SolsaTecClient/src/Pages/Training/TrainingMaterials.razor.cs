/*
 * Builds the training page by hand in BuildRenderTree. Two media-query watchers record the screen
 * size, and a permission-gated fragment renders a modal window, a banner, a featured block whose
 * button opens a document, and a grid of video cards. OnInitializedAsync fills the card list once,
 * before the first render. Each card's button closure carries its own item's options into
 * OpenMudVideoModal, which opens VideoDialog through the dialog service. OpenDocument looks a
 * document up by name and category, downloads it and hands the bytes to the file helper.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using SolsaTec.Client.Pages.Training.Models;
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared;
using SolsaTec.Shared.Services;
using SolsaTec.Client.Interop;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Pages.Training;

/// <summary>
/// Marks the page as needing authorization; the specific AccelerateTraining permission is passed
/// separately to BIAuthorizeView in BuildRenderTree.
/// </summary>
[Authorize]
[Route("/accelerate/training_materials")]
public class TrainingMaterials : LayoutComponentBase
{
    #region Services

        /// <summary>
        /// Opens a VideoDialog when a card's button is clicked.
        /// </summary>
        [Inject] private IDialogService DialogService { get; set; } = null!;
        [Inject] private IClientConfigurationService Configuration { get; set; } = null!;
        /// <summary>
        /// Receives the downloaded bytes in OpenDocument and opens them in a new browser tab.
        /// </summary>
        [Inject] private IFileHelper FileHelper { get; set; } = null!;
        /// <summary>
        /// Looks up and downloads the featured document in OpenDocument.
        /// </summary>
        [Inject] private IMaterialService MaterialService { get; set; } = null!;
        [Inject] private IHttpFeatureFlagService FeatureFlagService { get; set; } = null!;

    #endregion

    #region Data

        /// <summary>
        /// Card data for the lower grid, filled by InitializeListOfContent; the grid renders one
        /// MudItem per entry, in list order.
        /// </summary>
        private List<LowerContentItem> LowerContentItems = new List<LowerContentItem>();
        /// <summary>
        /// Matches viewports up to 700px wide; the first TelerikMediaQuery copies the match into
        /// IsPhoneScreen.
        /// </summary>
        private string PhoneScreenMediaQuery { get; set; } = "(max-width: 700px)";
        /// <summary>
        /// Matches from 1301px up. Between 701px and 1300px neither query matches, so at 1000px
        /// both IsPhoneScreen and IsDesktopScreen are false.
        /// </summary>
        private string DesktopScreenMediaQuery { get; set; } = "(min-width: 1301px)";

        /// <summary>
        /// Emitted as a raw style tag at the end of every render, so these rules apply to the whole
        /// document, including the Telerik window title bar (VideoTitle) and the card buttons
        /// (buttonPlacementVid).
        /// </summary>
        private const string PageStyles = @"<style>
    .content-icon 
    {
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
    
    .VideoTitle{
        min-height: 0;
        height: fit-content;
    }
    
    .buttonPlacementVid {
        font-family: Montserrat, sans-serif ;
        font-weight: bold;
        text-transform: uppercase;
        color: #00365f;
        font-size: .75em;
        margin:  0 0 3% 3%;
        border: 1px solid black;
    }
    
    .buttonPlacementVid:hover
    {
        color: white;
        background-color: #00365f;
    }
    
    .k-tilelayout .k-card {
        border-width: 1px;
        box-shadow: 0 4px gray;
        border-radius: 10px;
        font-family: Montserrat, sans-serif;
    }
    
    div.k-tilelayout.telerik-blazor{
        padding: 16px 0 0 0 !important;
    }
</style>";

    #endregion

    #region State

        /// <summary>
        /// Bound two-way to the TelerikWindow's Visible; the window's VisibleChanged callback
        /// writes the new value back, for example when its Close action is used.
        /// </summary>
        private bool _isVisibleVideo;
        /// <summary>
        /// Width handed to the TelerikWindow. OpenMudVideoModal sets it to 80vw on phones and 60vw
        /// otherwise.
        /// </summary>
        private string _windowWidth = "60vw";
        /// <summary>
        /// These four fields are read by the TelerikWindow's title and content fragments each time
        /// they render.
        /// </summary>
        private string _titleOfWindow;
        private string _contentType;
        private string _titleOfVid;
        private string _linkToVid;
        /// <summary>
        /// Written only by the media-query OnChange callbacks, so each stays false until its first
        /// callback arrives.
        /// </summary>
        private bool IsPhoneScreen { get; set; } = false;
        private bool IsDesktopScreen { get; set; } = false;

    #endregion

    #region Lifecycle

        /// <summary>
        /// Fills the card list without awaiting anything, so the list is complete before the first
        /// render. This runs once per component instance, so the inserts are not repeated.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            InitializeListOfContent();
        }

    #endregion

    #region Rendering

        /// <summary>
        /// Each builder call carries a fixed sequence number that the renderer uses to match frames
        /// between renders. The numbers must stay constant literals, and they are only compared
        /// within the same fragment.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Reports through OnChange whether the phone query matches. Creating the callback with
            // this as receiver makes the page re-render after each change.
            builder.OpenComponent<TelerikMediaQuery>(0);
            builder.AddAttribute(1, "Media", PhoneScreenMediaQuery);
            builder.AddAttribute(2, "OnChange", EventCallback.Factory.Create<bool>(this, doesMatch => IsPhoneScreen = doesMatch));
            builder.CloseComponent();

            builder.OpenComponent<TelerikMediaQuery>(4);
            builder.AddAttribute(5, "Media", DesktopScreenMediaQuery);
            builder.AddAttribute(6, "OnChange", EventCallback.Factory.Create<bool>(this, doesMatch => IsDesktopScreen = doesMatch));
            builder.CloseComponent();

            // Wrapped as a fragment so it can become the ChildContent of TelerikRootComponent.
            // Telerik components such as the window and buttons inside it need that component as
            // an ancestor.
            RenderFragment rootContent = root =>
            {
                // The authentication state argument is ignored; the authorized branch is always
                // RenderAuthorizedContent.
                RenderFragment<AuthenticationState> authorized = context => RenderAuthorizedContent;
                RenderFragment<AuthenticationState> notAuthorized = context => message =>
                    message.AddMarkupContent(83, "<p>I'm sorry, I can't display anything until you log in</p>");

                // Gets the AccelerateTraining permission and both fragments; choosing between the
                // fragments is left to BIAuthorizeView.
                root.OpenComponent<BIAuthorizeView>(10);
                root.AddAttribute(11, "RequiredPermission", PermissionType.AccelerateTraining);
                root.AddAttribute(12, "Authorized", authorized);
                root.AddAttribute(82, "NotAuthorized", notAuthorized);
                root.CloseComponent();
            };

            builder.OpenComponent<TelerikRootComponent>(8);
            builder.AddAttribute(9, "ChildContent", rootContent);
            builder.CloseComponent();

            // Added after the root component on every render, so the style tag stays in the page
            // while it is shown.
            builder.AddMarkupContent(85, PageStyles);
        }

        /// <summary>
        /// Renders the gated content in order: the modal TelerikWindow, the Banner, the featured
        /// first row, then the card grid. The fragments are lambdas, so the window fields they read
        /// are taken when they render, not when they are created.
        /// </summary>
        private void RenderAuthorizedContent(RenderTreeBuilder builder)
        {
            // Title bar content: the video icon followed by the current _titleOfWindow and a line
            // break.
            RenderFragment windowTitle = title =>
            {
                title.OpenComponent<BBIcon>(21);
                title.AddAttribute(22, "class", "content-icon");
                title.AddAttribute(23, "Icon", "video-icon");
                title.CloseComponent();
                title.AddContent(24, _titleOfWindow);
                title.AddMarkupContent(25, "<br>");
            };

            // Passes the current link, title and content type to InnerWindowContent, which picks
            // an iframe or placeholder by TypeOfContent. Whenever this fragment renders,
            // _contentType must be non-null, because InnerWindowContent calls Equals on it.
            RenderFragment windowContent = content =>
            {
                content.OpenComponent<InnerWindowContent>(27);
                content.AddAttribute(28, "CssClass", "popoutVid");
                content.AddAttribute(29, "LinkToVid", _linkToVid);
                content.AddAttribute(30, "Title", _titleOfVid);
                content.AddAttribute(31, "TypeOfContent", _contentType);
                content.CloseComponent();
            };

            // Adds the built-in Close action to the window's title bar.
            RenderFragment windowActions = actions =>
            {
                actions.OpenComponent<WindowAction>(33);
                actions.AddAttribute(34, "Name", "Close");
                actions.CloseComponent();
            };

            // Visible and VisibleChanged together keep _isVisibleVideo in step with the window.
            // Without the callback, closing the window would leave the field true.
            builder.OpenComponent<TelerikWindow>(13);
            builder.AddAttribute(14, "Modal", true);
            builder.AddAttribute(15, "Width", _windowWidth);
            builder.AddAttribute(16, "Centered", true);
            builder.AddAttribute(17, "Class", "VideoTitle");
            builder.AddAttribute(18, "Visible", _isVisibleVideo);
            builder.AddAttribute(19, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _isVisibleVideo = value));
            builder.AddAttribute(20, "WindowTitle", windowTitle);
            builder.AddAttribute(26, "WindowContent", windowContent);
            builder.AddAttribute(32, "WindowActions", windowActions);
            builder.CloseComponent();

            builder.OpenComponent<Banner>(36);
            builder.CloseComponent();

            // The button calls OpenDocument with a fixed name and category. The EventCallback
            // awaits the returned Task and re-renders the page when it completes.
            RenderFragment featuredButton = button =>
            {
                RenderFragment buttonText = text => text.AddContent(54, "Read More");

                button.OpenComponent<TelerikButton>(50);
                button.AddAttribute(51, "Class", "buttonPlacement");
                button.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDocument("Learning Culture", MaterialCategory.Training)));
                button.AddAttribute(53, "ChildContent", buttonText);
                button.CloseComponent();
            };

            // Featured block: FirstRow receives a fixed thumbnail, texts and icon, and shows
            // featuredButton as its child content.
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "firstRow");
            builder.OpenComponent<FirstRow>(41);
            builder.AddAttribute(42, "ImgLink", "https://storage.example/sites/Accelerate-video-thumbnail.png");
            builder.AddAttribute(43, "ImgTitle", "Accelerate Training - Overview");
            builder.AddAttribute(44, "AltText", "Accelerate Training - Overview");
            builder.AddAttribute(45, "HeaderText", "Featured Content");
            builder.AddAttribute(46, "HeadingText", "Grow your business with Accelerate");
            builder.AddAttribute(47, "IconType", "featured-content-icon");
            builder.AddAttribute(48, "DescriptionText", "Accelerate’s goal is to centralize learning and expand offerings to include on-demand and just-in-time learning—allowing you to learn anywhere, anytime, and in a way that works best for you.");
            builder.AddAttribute(49, "ChildContent", featuredButton);
            builder.CloseComponent();
            builder.CloseElement();

            // Built as a fragment for MudGrid's ChildContent. The loop runs each time MudGrid
            // renders it and produces one MudItem per card.
            RenderFragment gridContent = grid =>
            {
                // Each foreach iteration has its own item variable, so every card's closures
                // capture that card's data rather than the last card's.
                foreach (var item in LowerContentItems)
                {
                    RenderFragment itemContent = card =>
                    {
                        RenderFragment cardButton = span =>
                        {
                            // Read when the span fragment renders; the click handler below
                            // captures this same options object.
                            var options = item.ItemButton.OnclickOptions;
                            RenderFragment buttonText = text => text.AddContent(81, options.InternalText);

                            span.OpenElement(74, "span");
                            span.AddAttribute(75, "class", "modalButton");
                            span.OpenComponent<MudButton>(77);
                            span.AddAttribute(78, "Class", item.ItemButton.Class);
                            // Opens the dialog with this card's title, link, content type and
                            // window title.
                            span.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => OpenMudVideoModal(options.isVisible, options.VideoTitle, options.VideoLink, options.ContentType, options.WindowTitle)));
                            span.AddAttribute(80, "ChildContent", buttonText);
                            span.CloseComponent();
                            span.CloseElement();
                        };

                        card.OpenComponent<LowerContent>(67);
                        card.AddAttribute(68, "TypeOfContent", item.TypeOfContent);
                        card.AddAttribute(69, "Header", item.Header);
                        card.AddAttribute(70, "HeadingText", item.HeadingText);
                        card.AddAttribute(71, "DescriptionText", item.DescriptionText);
                        card.AddAttribute(72, "iconType", item.iconType);
                        card.AddAttribute(73, "ChildContent", cardButton);
                        card.CloseComponent();
                    };

                    // MudBlazor's grid is 12 columns wide. A value of 12 gives one card per row on
                    // extra-small and small screens, and 4 gives three per row from medium up, so
                    // the four cards lay out as three and then one.
                    grid.OpenComponent<MudItem>(61);
                    grid.AddAttribute(62, "xs", 12);
                    grid.AddAttribute(63, "sm", 12);
                    grid.AddAttribute(64, "md", 4);
                    grid.AddAttribute(65, "lg", 4);
                    grid.AddAttribute(66, "ChildContent", itemContent);
                    grid.CloseComponent();
                }
            };

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "secondRow");
            builder.OpenComponent<MudGrid>(59);
            builder.AddAttribute(60, "ChildContent", gridContent);
            builder.CloseComponent();
            builder.CloseElement();
        }

    #endregion

    #region Private Methods

        /// <summary>
        /// Runs three dependent awaits in order: the lookup must return a document before its
        /// DocumentId can be used for the download. If FindDocToOpen returns null, reading
        /// DocumentId throws, and the exception surfaces through the button's EventCallback.
        /// </summary>
        public async Task OpenDocument(string name, MaterialCategory category)
        {
            // Step 1: find the doc ID.
            var document = await MaterialService.FindDocToOpen(name, category);    
            
            // Step 2: Download the material to the browser
            var downloadedMaterial = await MaterialService.DownloadMaterial(document.DocumentId, category);

            // Step 3: pull in the file helper and call the function to open the material in the browser/new tab.
            var fileHelper = FileHelper;
            // Buffers the whole response body in memory before handing it on.
            var data = await downloadedMaterial.Content.ReadAsByteArrayAsync();
            // The content type comes from the response header; the null-conditional makes it null
            // when the response carries none.
            await fileHelper.OpenInNewTab(data, "fileName"
                , downloadedMaterial.Content.Headers.ContentType?.ToString());
            
        }

        /// <summary>
        /// Copies the arguments into the window fields. On the next render the TelerikWindow shows
        /// these values and appears when isVisible is true.
        /// </summary>
        private void OpenVideoModal(bool isVisible, string titleOfVid, string linkToVid, string contentType, string titleOfWindow)
        {
                _isVisibleVideo = isVisible;
                _titleOfVid = titleOfVid;
                _linkToVid = linkToVid;
                _contentType = contentType;
                _titleOfWindow = titleOfWindow;
        }
        
        /// <summary>
        /// Updates the TelerikWindow fields and width first, then opens VideoDialog through the
        /// dialog service with the same values. ShowAsync returns a reference whose Result task
        /// completes when the dialog closes. This method, and the click callback awaiting it,
        /// therefore finish only after the dialog is dismissed.
        /// </summary>
        private async Task OpenMudVideoModal(bool isVisible, string titleOfVid, string linkToVid, string contentType, string titleOfWindow)
        {
            _titleOfVid = titleOfVid;
            _linkToVid = linkToVid;
            _titleOfWindow = titleOfWindow;
            // Uses the last value the phone query reported: at 600px this gives 80vw, at 1000px it
            // gives 60vw.
            _windowWidth = IsPhoneScreen == true ? "80vw" : "60vw";
            var result = await (await DialogService.ShowAsync<VideoDialog>(titleOfWindow, new DialogParameters<VideoDialog>()
            {
                { x => x.Title, titleOfVid }
                ,{ x => x.LinkToVid, linkToVid }
                ,{ x => x.Height, "80%" }
                ,{ x => x.WindowTitle, titleOfWindow }
                ,{ x => x.DialogType, contentType }
                
            })).Result;
        }
        
        /// <summary>
        /// Returns one column when the phone query matched and three otherwise, including before
        /// any media-query callback.
        /// </summary>
        private int GetColumnNumberSecondRow()
        {
            if(IsPhoneScreen != true)
                return 3;
            else
                return 1;
        }

        /// <summary>
        /// Adds four video cards. Each Insert index equals the current Count, so every item is
        /// appended and the list order is the on-screen order. Insert throws
        /// ArgumentOutOfRangeException when the index exceeds Count, so on an empty list these
        /// calls must stay in this order.
        /// </summary>
        private void InitializeListOfContent()
        {
            // TypeOfContent must read video for LowerContent to draw a card, and ContentType is
            // passed to the dialog as its DialogType.
            LowerContentItems.Insert(0,
            new LowerContentItem()
            {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Retirement and Income Planning with Annuities",
                DescriptionText = "Annuities can be key to retirement income planning. Find solutions to common retirement income obstacles using MYGAs and fixed index annuities. Get up to speed on social security benefit rules and strategies to help clients.",           
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton()
                {
                    Class = "buttonPlacementVid"
                    , OnclickOptions = new LowerContentItemButtonOnclickOptions()
                    {
                        isVisible = true
                        , VideoTitle = "Accelerate Training - Annuities"
                        , VideoLink = "https://player.vimeo.com/video/851337778?h=1d36316d1a&color=00365f&title=0&byline=0&portrait=0&transparent=1"
                        , ContentType = "video"
                        , WindowTitle = "Accelerate Training - Annuities"
                        , InternalText = "Watch the Video"
                    }
                }
            });
            
            LowerContentItems.Insert(1,
            new LowerContentItem()
            {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Life Insurance Solutions",
                DescriptionText = "Learn life insurance strategies to maximize opportunities for your clients. Find solutions for small business owners to help them recruit, retain, and reward key employees, and plan for transitions using life insurance solutions.",           
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton()
                {
                    Class = "buttonPlacementVid"
                    , OnclickOptions = new LowerContentItemButtonOnclickOptions()
                    {
                        isVisible = true
                        , VideoTitle = "Accelerate Training - Life Insurance"
                        , VideoLink = "https://player.vimeo.com/video/805169812?h=90f1578c49&color=00365f&title=0&byline=0&portrait=0&transparent=1"
                        , ContentType = "video"
                        , WindowTitle = "Accelerate Training - Life Insurance"
                        , InternalText = "Watch the Video"
                    }
                }
            });
            
            LowerContentItems.Insert(2,
            new LowerContentItem()
            {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Business Development",
                DescriptionText = "We have resources and tools to support all areas of your business. Learn best practices, break into new markets, increase referrals, refine your presentation skills, automate your business for efficiency, and much more.",           
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton()
                {
                    Class = "buttonPlacementVid"
                    , OnclickOptions = new LowerContentItemButtonOnclickOptions()
                    {
                        isVisible = true
                        , VideoTitle = "Accelerate Training - Business Development"
                        , VideoLink = "https://player.vimeo.com/video/804378089?h=c1c485143d&color=00265f&title=0&byline=0&portrait=0&transparent=1"
                        , ContentType = "video"
                        , WindowTitle = "Accelerate Training - Business Development"
                        , InternalText = "Watch the Video"
                    }
                }
            });
            
            LowerContentItems.Insert(3,
            new LowerContentItem()
            {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Accessing Accelerate",
                DescriptionText = " View the system requirements for Accelerate Training and learn how to access Accelerate through the Business Builder platform.",           
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton()
                {
                    Class = "buttonPlacementVid"
                    , OnclickOptions = new LowerContentItemButtonOnclickOptions()
                    {
                        isVisible = true
                        , VideoTitle = "Accelerate Training - Accessing Accelerate"
                        , VideoLink = "https://player.vimeo.com/video/846297972?h=ee58cc48c0&transparent=1"
                        , ContentType = "video"
                        , WindowTitle = "Accelerate Training - Accessing Accelerate"
                        , InternalText = "Watch the Video"
                    }
                }
            });
        }
    #endregion
}
