/*
 * Builds the contracting training page from feature flag and permission results. When the flag
 * component reports in, FeatureFlagInitialized checks two permissions, sets at most one of two
 * view fields and fills the card list that the markup loops over; while neither field is set, the
 * markup shows the not-found notice. A card's button passes its stored options to
 * OpenMudVideoModal, which shows VideoDialog through MudBlazor's dialog service. A guide link
 * passes a document name and category to OpenDocument, which looks the document up, downloads it
 * and opens the bytes in a new browser tab.
 */
using BIPermissions.Models;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Pages.Training;
using SolsaTec.Client.Pages.Training.Models;
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Authorization;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Web;
using MudBlazor;

namespace SolsaTec.Client.Pages.Contracting.ContractingTraining
{
    public partial class ContractingTraining
    {
        /// <summary>
        /// Used only by OpenDocument, to hand the downloaded bytes and content type to the browser
        /// as a new tab.
        /// </summary>
        [Inject]
        private IFileHelper FileHelper { get; set; }
        /// <summary>
        /// Used only by OpenDocument: it first resolves a guide name and category to a document,
        /// then downloads that document by its id.
        /// </summary>
        [Inject]
        private IMaterialService MaterialService { get; set; }

        /// <summary>
        /// Answers the two permission checks in FeatureFlagInitialized that decide which view, if
        /// any, the page shows.
        /// </summary>
        [Inject]
        private AuthorizationHelper AuthHelper { get; set; }

        /// <summary>
        /// MudBlazor dialog service that hosts VideoDialog for the how-to video cards.
        /// </summary>
        [Inject]
        private IDialogService DialogService { get; set; }


        private string _titleOfWindow;
        private string _contentType;
        /// <summary>
        /// Overwritten on every OpenMudVideoModal call, together with _titleOfWindow, with the
        /// clicked card's values.
        /// </summary>
        private string _titleOfVid;
        private string _linkToVid;
        /// <summary>
        /// Defaults to false; OpenMudVideoModal picks 80vw when it is true and 60vw otherwise.
        /// </summary>
        private bool IsPhoneScreen
        {
            get;
            set;
        }
        /// <summary>
        /// The markup renders these in list order inside MudGrid, three to a row from the md
        /// breakpoint up (md="4" of 12 columns) and one to a row below it. It starts empty, so the
        /// grid shows nothing until an initializer runs, and the initializers add to it without
        /// clearing it.
        /// </summary>
        List<LowerContentItem> LowerContentItems = new List<LowerContentItem>();

        /// <summary>
        /// Left empty: the view fields and the card list are set in FeatureFlagInitialized instead.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
        }

        /// <summary>
        /// At most one of these becomes true because the checks use else-if. isAgentView shows the
        /// agent top row with two guide links; isWsView shows the agency top row with agency
        /// guides, the agent video showcase and the agent guides. With both false, the markup shows
        /// the not-found notice.
        /// </summary>
        bool isAgentView = false;
        bool isWsView = false;

        //setup flag for agents or WS
        //using the Flag built into the site. This function cannot be converted to a function with no parameters as that will break the built in function that the flag uses.
        async Task FeatureFlagInitialized(bool enabled)
        {
            // The WS permission is checked first, so a user holding both permissions gets the
            // agency view and the principal video list, and the agent check runs only when this
            // one fails. The enabled argument is not read, so these checks run whatever value it
            // has.
            if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.Contracting_Training_WS))
            {
                isWsView = true;
                // Adds the five principal cards; they share their headings and text with the agent
                // cards and differ only in their video links.
                InitializeListOfContent_Principal();
            }
                
            else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.Contracting_Training_Agent))
            {
                isAgentView = true; 
                // Adds the five agent cards, which the grid shows under the agent top row.
                InitializeListOfContent_Agent();
            }
        }

       

       
        /// <summary>
        /// isVisible comes from the card's options but is not read here; contentType reaches the
        /// dialog as its DialogType parameter. The method returns only once the dialog has closed.
        /// </summary>
        async Task OpenMudVideoModal(
            bool isVisible, string titleOfVid, string linkToVid,
            string contentType, string titleOfWindow)
        {
            _titleOfVid = titleOfVid;
            _linkToVid = linkToVid;
            _titleOfWindow = titleOfWindow;
            
            // The value is stored in _windowWidth only; the dialog parameters below do not include
            // it.
            _windowWidth = IsPhoneScreen ? "80vw" : "60vw";

            // The typed builder names VideoDialog's properties through lambdas, so renaming a
            // property there breaks this call at compile time rather than at run time. Height is
            // fixed at 80% for every video.
            var parameters = new DialogParameters<VideoDialog>
            {
                { x => x.Title, @titleOfVid },
                { x => x.LinkToVid, @linkToVid },
                { x => x.Height, @"80%" },
                { x => x.WindowTitle, @titleOfWindow},
                { x => x.DialogType, @contentType }
            };

            // titleOfWindow goes in twice: as MudBlazor's own dialog title and as VideoDialog's
            // WindowTitle parameter.
            var dialog = await DialogService.ShowAsync<VideoDialog>(titleOfWindow, parameters);
            // Awaiting Result holds this handler open until the user closes the dialog; the
            // returned result is not used.
            var result = await dialog.Result;
        }
         
        

        /// <summary>
        /// Each Insert index equals the list's count at that moment. On an empty list, Insert(0)
        /// gives one item, Insert(1) appends a second, and so on up to Insert(4), so the cards
        /// appear in written order. Every index stays within range because each insert follows the
        /// ones before it. If the list already held items, these five would land at the front,
        /// ahead of them.
        /// </summary>
        void InitializeListOfContent_Principal()
        {
            LowerContentItems.Insert(0, new LowerContentItem {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "The “In Progress” Contract List and Features",
                DescriptionText = "The focus of this training video is to provide steps for using the Contracting section of Business Builder to view the “In-Progress” List of Contracts.",
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton{
                    Class="buttonPlacementVid",
                    OnclickOptions = new LowerContentItemButtonOnclickOptions {
                        isVisible = true,
                        VideoTitle = "The “In Progress” Contract List and Features",
                        VideoLink = "https://player.vimeo.com/video/985893843?badge=0&amp;autopause=0&amp;player_id=0&amp;app_id=58479",
                        ContentType = "video",
                        WindowTitle = "The “In Progress” Contract List and Features",
                        InternalText = "Watch the Video"
                    }
                }
            });               
            LowerContentItems.Insert(1, new LowerContentItem {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Completing “Action Needed” Requirements in Contracting",
                DescriptionText = "This video highlights how to identify and complete open Requirements in order to move contracts forward.",
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton{
                    Class="buttonPlacementVid",
                    OnclickOptions = new LowerContentItemButtonOnclickOptions {
                        isVisible = true,
                        VideoTitle = "Completing “Action Needed” Requirements in Contracting",
                        VideoLink = "https://player.vimeo.com/video/985894148?badge=0&amp;autopause=0&amp;player_id=0&amp;app_id=58479",
                        ContentType = "video",
                        WindowTitle = "Completing “Action Needed” Requirements in Contracting",
                        InternalText = "Watch the Video"
                    }
                }
            }); 
            LowerContentItems.Insert(2, new LowerContentItem {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Submitting Comments about a Requirement",
                DescriptionText = "This video highlights how to use the Comment feature when you have a question about an open Requirement.",
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton{
                    Class="buttonPlacementVid",
                    OnclickOptions = new LowerContentItemButtonOnclickOptions {
                        isVisible = true,
                        VideoTitle = "Submitting Comments about a Requirement",
                        VideoLink = "https://player.vimeo.com/video/985895043?badge=0&amp;autopause=0&amp;player_id=0&amp;app_id=58479",
                        ContentType = "video",
                        WindowTitle = "Submitting Comments about a Requirement",
                        InternalText = "Watch the Video"
                    }
                }
            });
            LowerContentItems.Insert(3, new LowerContentItem {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Accessing the Associated Documents Information",
                DescriptionText = "This video highlights how to use the Associated Documents information in Business Builder. ",
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton{
                    Class="buttonPlacementVid",
                    OnclickOptions = new LowerContentItemButtonOnclickOptions {
                        isVisible = true,
                        VideoTitle = "Accessing the Associated Documents Information",
                        VideoLink = "https://player.vimeo.com/video/985895461?badge=0&amp;autopause=0&amp;player_id=0&amp;app_id=58479",
                        ContentType = "video",
                        WindowTitle = "Accessing the Associated Documents Information",
                        InternalText = "Watch the Video"
                    }
                }
            });
            LowerContentItems.Insert(4, new LowerContentItem {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Text and Email Status Notices for Requirements and Comments",
                DescriptionText = "This video highlights the option to enable text and email notifications, so you stay informed of new Contract Requirements and Comments.",
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton{
                    Class="buttonPlacementVid",
                    OnclickOptions = new LowerContentItemButtonOnclickOptions {
                        isVisible = true,
                        VideoTitle = "Text and Email Status Notices for Requirements and Comments",
                        VideoLink = "https://player.vimeo.com/video/985895780?badge=0&amp;autopause=0&amp;player_id=0&amp;app_id=58479",
                        ContentType = "video",
                        WindowTitle = "Text and Email Status Notices for Requirements and Comments",
                        InternalText = "Watch the Video"
                    }
                }
            });    
        }

        /// <summary>
        /// Mirrors InitializeListOfContent_Principal, with the same five headings and texts and the
        /// same insert order from 0 to 4, but with the agent video links.
        /// </summary>
        void InitializeListOfContent_Agent()
        {
            LowerContentItems.Insert(0, new LowerContentItem {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "The “In Progress” Contract List and Features",
                DescriptionText = "The focus of this training video is to provide steps for using the Contracting section of Business Builder to view the “In-Progress” List of Contracts.",
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton{
                    Class="buttonPlacementVid",
                    OnclickOptions = new LowerContentItemButtonOnclickOptions {
                        isVisible = true,
                        VideoTitle = "The “In Progress” Contract List and Features",
                        VideoLink = "https://player.vimeo.com/video/984517391?badge=0&amp;autopause=0&amp;player_id=0&amp;app_id=58479",
                        ContentType = "video",
                        WindowTitle = "The “In Progress” Contract List and Features",
                        InternalText = "Watch the Video"
                    }
                }
            });               
            LowerContentItems.Insert(1, new LowerContentItem {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Completing “Action Needed” Requirements in Contracting",
                DescriptionText = "This video highlights how to identify and complete open Requirements in order to move contracts forward.",
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton{
                    Class="buttonPlacementVid",
                    OnclickOptions = new LowerContentItemButtonOnclickOptions {
                        isVisible = true,
                        VideoTitle = "Completing “Action Needed” Requirements in Contracting",
                        VideoLink = "https://player.vimeo.com/video/984518939?badge=0&amp;autopause=0&amp;player_id=0&amp;app_id=58479",
                        ContentType = "video",
                        WindowTitle = "Completing “Action Needed” Requirements in Contracting",
                        InternalText = "Watch the Video"
                    }
                }
            }); 
            LowerContentItems.Insert(2, new LowerContentItem {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Submitting Comments about a Requirement",
                DescriptionText = "This video highlights how to use the Comment feature when you have a question about an open Requirement.",
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton{
                    Class="buttonPlacementVid",
                    OnclickOptions = new LowerContentItemButtonOnclickOptions {
                        isVisible = true,
                        VideoTitle = "Submitting Comments about a Requirement",
                        VideoLink = "https://player.vimeo.com/video/984520774?badge=0&amp;autopause=0&amp;player_id=0&amp;app_id=58479",
                        ContentType = "video",
                        WindowTitle = "Submitting Comments about a Requirement",
                        InternalText = "Watch the Video"
                    }
                }
            });
            LowerContentItems.Insert(3, new LowerContentItem {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Accessing the Associated Documents Information",
                DescriptionText = "This video highlights how to use the Associated Documents information in Business Builder. ",
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton{
                    Class="buttonPlacementVid",
                    OnclickOptions = new LowerContentItemButtonOnclickOptions {
                        isVisible = true,
                        VideoTitle = "Accessing the Associated Documents Information",
                        VideoLink = "https://player.vimeo.com/video/984522494?badge=0&amp;autopause=0&amp;player_id=0&amp;app_id=58479",
                        ContentType = "video",
                        WindowTitle = "Accessing the Associated Documents Information",
                        InternalText = "Watch the Video"
                    }
                }
            });
            LowerContentItems.Insert(4, new LowerContentItem {
                TypeOfContent = "video",
                Header = "Video",
                HeadingText = "Text and Email Status Notices for Requirements and Comments",
                DescriptionText = "This video highlights the option to enable text and email notifications, so you stay informed of new Contract Requirements and Comments.",
                iconType = "video-icon",
                ItemButton = new LowerContentItemButton{
                    Class="buttonPlacementVid",
                    OnclickOptions = new LowerContentItemButtonOnclickOptions {
                        isVisible = true,
                        VideoTitle = "Text and Email Status Notices for Requirements and Comments",
                        VideoLink = "https://player.vimeo.com/video/984523017?badge=0&amp;autopause=0&amp;player_id=0&amp;app_id=58479",
                        ContentType = "video",
                        WindowTitle = "Text and Email Status Notices for Requirements and Comments",
                        InternalText = "Watch the Video"
                    }
                }
            });    
        }

        /// <summary>
        /// Always returns the same image path, so both top rows show the same picture.
        /// </summary>
        string LoadVideoImage()
        {
            return "/img/BusinessBuilderContractingTraining.jpg";
        }

        /// <summary>
        /// Starts at the non-phone width that OpenMudVideoModal also picks when IsPhoneScreen is
        /// false.
        /// </summary>
        private string _windowWidth = "60vw";
        
        
        /// <summary>
        /// Takes a display name such as "Agent Training Guide" and the category; both guide links
        /// on each top row pass ContractingTrainingMaterials. The lookup, download and opening run
        /// in that order because each step needs the result of the one before it.
        /// </summary>
        public async Task OpenDocument(string name, MaterialCategory category)
        {
            // Resolves the name and category to a document record, whose DocumentId the download
            // needs.
            var doc = await MaterialService.FindDocToOpen(name, category);
            HttpResponseMessage document = await MaterialService.DownloadMaterial(doc.DocumentId, category);
            // The whole response body is read into memory before the tab opens. The content type
            // comes from the response header, and the ?. operator passes null when the header is
            // absent. The file name is always the literal "fileName", whichever guide was chosen.
            await FileHelper.OpenInNewTab(await document.Content.ReadAsByteArrayAsync(), "fileName", document.Content.Headers.ContentType?.ToString());
        }
         
    }
}
