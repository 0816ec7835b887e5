/*
 * Shows one contract's summary line, its requirements and its attachments, and handles attachment
 * preview and download. OnInitializedAsync fetches the attachment list by the contract id,
 * replaces AttachmentList with it, and then sets the flag that hides the loading overlay. Choosing
 * preview in the grid stores the attachment and opens AttachmentPreviewWindow. The window then
 * asks for each page through GetPagePreviewData. Downloads from either the grid or the window go
 * through DownloadAttachment, which fetches the file and saves it with FileHelper.
 * ContractSummaryViewModel is read without null checks during initialization and rendering, so the
 * parent must supply it.
 */
using SolsaTec.Client.Interop;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.Cards;
using SolsaTec.Client.Shared.Grids;
using SolsaTec.Client.Shared.Windows;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using SolsaTec.Shared;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using static SolsaTec.Client.Shared.Grids.AttachmentsGrid;

namespace SolsaTec.Client.Shared.Views
{
    [Authorize]
    public class ContractDocumentsView : ComponentBase
    {
        [Parameter]
        public ContractSummaryViewModel? ContractSummaryViewModel { get; set; }

        [Parameter]
        public List<AttachmentInfo>? AttachmentList { get; set; }

        [Parameter]
        public EventCallback OnBack { get; set; }

        [Inject]
        private ILogger<ContractDocumentsView> Logger { get; set; } = default!;

        [Inject]
        private IFileHelper FileHelper { get; set; } = default!;

        [Inject]
        private IContractService ContractClient { get; set; } = default!;

        #region Private Fields

        /// <summary>
        /// Two-way bound to the preview window: PreviewAttachment sets it to true, and the window's
        /// IsVisibleChanged writes back false when the window closes.
        /// </summary>
        private bool _showAttachmentPreview = false;
        /// <summary>
        /// Stays false until the attachment fetch completes, and keeps the loader overlay in
        /// BuildAttachments visible until then.
        /// </summary>
        private bool _initialDataLoadComplete = false;
        /// <summary>
        /// Holds the attachment most recently chosen for preview and is passed to the window as its
        /// Attachment. It is never cleared on close, so the window keeps it until the next
        /// selection.
        /// </summary>
        private AttachmentInfo? _selectedAttachmentPreview;

        #endregion

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "docListView");

            // Back link
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "pb-2 text-primary");
            builder.AddAttribute(4, "style", "cursor: pointer; width: fit-content;");
            // The handler does nothing when the parent has not bound OnBack.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
            builder.OpenComponent<BBIcon>(6);
            builder.AddAttribute(7, "Class", "mr-2");
            builder.AddAttribute(8, "Icon", "left-arrow-icon");
            builder.CloseComponent();
            builder.AddMarkupContent(9, "<span class=\"align-middle\">Back</span>");
            builder.CloseElement();

            // Contract summary
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card bg-white text-primary");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "card-body p-2");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "card-text");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "d-flex py-1 px-2 text-center justify-content-around");

            builder.OpenElement(18, "div");
            builder.AddMarkupContent(19, "<label class=\"mr-2 mb-0 align-middle\" for=\"carrierName\">Carrier:</label>");
            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "id", "carrierName");
            builder.AddAttribute(22, "class", "align-middle");
            builder.AddContent(23, ContractSummaryViewModel.CarrierName);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddMarkupContent(25, "<label class=\"mr-2 mb-0 align-middle\" for=\"agentName\">Agent:</label>");
            builder.OpenElement(26, "span");
            builder.AddAttribute(27, "id", "agentName");
            builder.AddAttribute(28, "class", "align-middle");
            builder.AddContent(29, ContractSummaryViewModel.AgentName);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddMarkupContent(31, "<label class=\"mr-2 mb-0 align-middle\" for=\"agentNumber\">Agent #:</label>");
            builder.OpenElement(32, "span");
            builder.AddAttribute(33, "id", "agentNumber");
            builder.AddAttribute(34, "class", "align-middle");
            builder.AddContent(35, ContractSummaryViewModel.AgentNumber);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(36, "div");
            builder.AddMarkupContent(37, "<label class=\"mr-2 mb-0 align-middle\" for=\"lineOfBusiness\">Line of Business:</label>");
            builder.OpenElement(38, "span");
            builder.AddAttribute(39, "id", "lineOfBusiness");
            builder.AddAttribute(40, "class", "align-middle");
            // Converted to text explicitly, unlike the other summary fields, which are passed to
            // AddContent as they are.
            builder.AddContent(41, ContractSummaryViewModel.LineOfBusiness.ToString());
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Requirements and attachments
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "pt-2");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "row");

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "col-6");
            builder.OpenComponent<GridDetailCard>(48);
            builder.AddAttribute(49, "Title", "Requirements");
            // Passed as a fragment, so the card calls it with its own builder. That is why
            // sequence numbers inside BuildRequirements start again from 0.
            builder.AddAttribute(50, "ChildContent", (RenderFragment)BuildRequirements);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "col-6");
            builder.OpenComponent<GenericCard>(53);
            // Also runs under the card's own builder, so its sequence numbers restart as well.
            builder.AddAttribute(54, "ChildContent", (RenderFragment)BuildAttachments);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Attachment preview
            builder.OpenComponent<AttachmentPreviewWindow>(55);
            builder.AddAttribute(56, "Attachment", _selectedAttachmentPreview);
            builder.AddAttribute(57, "OnDownload", EventCallback.Factory.Create<DownloadAttachmentRequestedEventArgs>(this, DownloadAttachment));
            // The window calls this delegate for each page it needs. The page number passes
            // through unchanged.
            builder.AddAttribute(58, "PagePreviewDataProvider", new AttachmentPreviewWindow.PagePreviewDataProviderDelegate(GetPagePreviewData));
            builder.AddAttribute(59, "IsVisible", _showAttachmentPreview);
            // Writes the window's visibility back into the field so the next render passes a
            // matching IsVisible.
            builder.AddAttribute(60, "IsVisibleChanged", EventCallback.Factory.Create<bool>(this, value => _showAttachmentPreview = value));
            builder.CloseComponent();
        }

        private void BuildRequirements(RenderTreeBuilder builder)
        {
            // Detail counts only when some item has non-whitespace text. For example, requirements
            // whose items are only "" and " " count as none. Then the whole section is replaced by
            // a message, even Alert or Status entries, which never display their items.
            var hasDetails = ContractSummaryViewModel.Requirements
                .Any(r => r.Items.Any(item => !string.IsNullOrWhiteSpace(item)));

            if (!hasDetails)
            {
                // This nested card sits inside the outer Requirements card.
                builder.OpenComponent<GridDetailCard>(0);
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(2, "There are no requirement details currently available.")));
                builder.CloseComponent();
                return;
            }

            foreach (var requirement in ContractSummaryViewModel.Requirements)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row pt-1 pb-1");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "col");

                // The ordinal, case-sensitive comparison means only "Alert" and "Status" exactly
                // take these branches. Both branches show the type as title and body and ignore
                // Items.
                if (requirement.Type == "Alert")
                {
                    builder.OpenComponent<GridDetailCardAlert>(7);
                    builder.AddAttribute(8, "Title", requirement.Type);
                    builder.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(10, requirement.Type)));
                    builder.CloseComponent();
                }
                else if (requirement.Type == "Status")
                {
                    builder.OpenComponent<GridDetailCard>(11);
                    builder.AddAttribute(12, "Title", requirement.Type);
                    builder.AddAttribute(13, "ChildContent", (RenderFragment)(content => content.AddContent(14, requirement.Type)));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<GridDetailCard>(15);
                    builder.AddAttribute(16, "Title", requirement.Type);
                    builder.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenElement(18, "ul");
                        // This filter drops only null or empty items. A whitespace-only item
                        // passes and renders as an empty list entry when another requirement gave
                        // the section detail.
                        foreach (var detail in requirement.Items.Where(d => !string.IsNullOrEmpty(d)))
                        {
                            if (detail.Contains("https://"))
                            {
                                content.OpenElement(19, "li");
                                content.AddContent(20, "Please ");
                                content.OpenComponent<NavLink>(21);
                                content.AddAttribute(22, "href", detail);
                                content.AddAttribute(23, "target", "_blank");
                                content.AddAttribute(24, "ChildContent", (RenderFragment)(link => link.AddContent(25, "Click Here")));
                                content.CloseComponent();
                                content.AddContent(26, " to review and approve the contract request.");
                                content.CloseElement();
                            }
                            else
                            {
                                content.OpenElement(27, "li");
                                content.AddContent(28, detail ?? string.Empty);
                                content.CloseElement();
                            }
                        }
                        content.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
        }

        private void BuildAttachments(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLoaderContainer>(0);
            builder.AddAttribute(1, "OverlayThemeColor", "light");
            // Shown over the grid only until OnInitializedAsync finishes. The grid is built
            // underneath either way, using whatever AttachmentList holds at that moment.
            builder.AddAttribute(2, "Visible", !_initialDataLoadComplete);
            builder.AddAttribute(3, "Template", (RenderFragment)(template =>
            {
                template.OpenComponent<TelerikLoader>(4);
                template.AddAttribute(5, "Type", LoaderType.InfiniteSpinner);
                template.AddAttribute(6, "Size", "lg");
                template.CloseComponent();
            }));
            builder.CloseComponent();

            // The grid's preview and download requests both return here, and its download requests
            // share DownloadAttachment with the preview window.
            builder.OpenComponent<AttachmentsGrid>(7);
            builder.AddAttribute(8, "Attachments", AttachmentList);
            builder.AddAttribute(9, "OnPreviewSelected", EventCallback.Factory.Create<AttachmentInfo>(this, PreviewAttachment));
            builder.AddAttribute(10, "OnDownloadSelected", EventCallback.Factory.Create<DownloadAttachmentRequestedEventArgs>(this, DownloadAttachment));
            builder.CloseComponent();
        }

        #endregion

        #region Component Lifecycle
        protected override async Task OnInitializedAsync()
        {
            // The first render happens at this await, so the loader overlay shows during the
            // fetch. Blazor renders again once the method completes. If the call throws, the flag
            // below is never set and the overlay stays visible.
            IReadOnlyList<AttachmentInfo>? attachments = await ContractClient.ListAttachments(ContractSummaryViewModel.ContractId);
            // Overwrites the AttachmentList parameter with the fetched list. A later parent render
            // that passes AttachmentList again will replace this value.
            AttachmentList = attachments.ToList();
            _initialDataLoadComplete = true;
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Fetches the file for the current contract and the requested document. It passes the
        /// requester's progress callback through so the grid or window can report progress. It then
        /// hands the bytes, file name and MIME type to FileHelper to save.
        /// </summary>
        protected async Task DownloadAttachment(DownloadAttachmentRequestedEventArgs eventArgs)
        {
            var file = await ContractClient.DownloadAttachment(
                ContractSummaryViewModel.ContractId,
                eventArgs.AttachmentInfo.DocumentId,
                eventArgs.ProgressCallback);

            await FileHelper.SaveFile(file.Data, file.FileName, file.MimeType);
        }

        /// <summary>
        /// Sets both fields and returns at once. The event callback triggers the render that passes
        /// the new attachment and IsVisible true to the window, so the order of the two assignments
        /// does not matter.
        /// </summary>
        protected Task PreviewAttachment(AttachmentInfo attachment)
        {
            _showAttachmentPreview = true;
            _selectedAttachmentPreview = attachment;
            return Task.CompletedTask;
        }

        protected async Task GoBack()
        {
            if(OnBack.HasDelegate)
            {
                await OnBack.InvokeAsync();
            }
        }

        /// <summary>
        /// Pairs the view's contract id with the attachment's DocumentId, so a page is always
        /// fetched in the context of the contract shown. The returned task comes straight from the
        /// service without awaiting it here.
        /// </summary>
        private Task<DocumentFileInfo> GetPagePreviewData(AttachmentInfo attachment, int pageNumber)
        {
            return ContractClient.GetAttachmentPagePreview(
                ContractSummaryViewModel.ContractId, attachment.DocumentId, pageNumber);
        }

        #endregion
        
    }
}
