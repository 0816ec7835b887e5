/*
 * Shows, previews and downloads the documents attached to a contract, fetching their bytes over
 * HTTP by the contract's detail id and each document's id. Each document is routed by its concrete
 * type: stored documents use the Document routes and cached ones the CachedDocument routes. A
 * preview sets CurrentDocument, DataUrl and Visible for the pane, and Download then fetches that
 * same document again. The Disabled and Loading flags are raised for the length of each request
 * and cleared in finally blocks, and any failure sets ErrorOccurred.
 */
using System.Linq;
using SolsaTec.Shared.Components.General;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using SolsaTec.Client.Interop;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind
{
    public class AssociatedDocumentPaneBase : ComponentBase
    {
        [Inject]
        private HttpClient HttpClient { get; set; }

        [Inject]
        private IFileHelper FileHelper { get; set; }

        [Inject]
        private IToastService NotificationService { get; set; }

        [Parameter]
        [EditorRequired]
        public ContractStatus CurrentContract { get; set; }

        [Parameter]
        [EditorRequired]
        public ICollection<IContractRequirementDocument> AssociatedDocuments { get; set; }

        [Parameter]
        public bool ErrorOccurred { get; set; }

        /// <summary>
        /// Set when the component initializes and cleared once parameters arrive.
        /// </summary>
        internal bool Loading;
        internal bool LoadingView;
        internal bool LoadingDownload;
        /// <summary>
        /// Shared by view and download so that only one request runs at a time from the controls.
        /// </summary>
        internal bool Disabled;

        internal bool Visible;
        internal int Value;
        internal string DocumentTitle;
        internal string DataUrl;
        internal IContractRequirementDocument CurrentDocument;

        protected override async void OnInitialized()
        {
            Loading = true;
            await base.OnInitializedAsync();
        }

        protected override void OnParametersSet()
        {
            Loading = false;
            base.OnParametersSet();
        }
        /// <summary>
        /// Any document that is not a ContractRequirementDocument is cast to
        /// ContractRequirementDocumentCache. Another implementation would throw there, and that
        /// exception is caught and reported through ErrorOccurred.
        /// </summary>
        internal async Task DownloadDocument(IContractRequirementDocument document)
        {
            LoadingDownload = true;
            Disabled = true;

            byte[] rawValue;

            try
            {
                if (document is ContractRequirementDocument)
                {
                    rawValue = await HttpClient.GetByteArrayAsync(
                        $"/Contract/{CurrentContract.ContractDetailId}/Document/{(document as ContractRequirementDocument).DocumentId}");
                } 
                else
                {
                    rawValue = await HttpClient.GetByteArrayAsync(
                        $"/Contract/{CurrentContract.ContractDetailId}/CachedDocument/{((ContractRequirementDocumentCache)document).DocumentId}");
                }
                
                // Saves the bytes under the document's own title and content type.
                await FileHelper.SaveFile(rawValue, document.DocumentTitle, document.ContentType);
            }
            catch (Exception)
            {
                // Overwrites the parameter locally, so the parent's value is not changed.
                ErrorOccurred = true;
            }
            finally
            {
                LoadingDownload = false;
                Disabled = false;
            }
        }

        internal async Task ViewDocument(IContractRequirementDocument document)
        {
            LoadingView = true;
            Disabled = true;
            DocumentTitle = document.DocumentTitle;

            try
            {
                if (document is ContractRequirementDocument contractDocument)
                {
                    var rawValue = await HttpClient.GetByteArrayAsync(
                        $"/Contract/{CurrentContract.ContractDetailId}/Document/{contractDocument.DocumentId}/Preview");
                    CurrentDocument = document;
                    Visible = true;
                    // The preview is always wrapped as a JPEG data URL, whatever the document's
                    // content type.
                    DataUrl = "data:image/jpeg;base64," + Convert.ToBase64String(rawValue);
                    return;
                }

                // For a cached document, the full response is needed so that a "not ready" reply
                // can be told apart from a real failure.
                var response = await HttpClient.GetAsync(
                    $"/Contract/{CurrentContract.ContractDetailId}/CachedDocument/{((ContractRequirementDocumentCache)document).DocumentId}/Preview");

                // A 400 reply carrying FileNotReady means the preview is still being produced. It
                // shows a warning and leaves ErrorOccurred unset.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var result = await response.Content.ReadFromJsonAsync<GetCachedImageNotReadyResult>();

                    if (result != null && result.FileNotReady)
                    {
                        LoadingView = false;
                        Disabled = false;
                        NotificationService.ShowWarning("Document preview is not available yet. Please try again shortly.");
                        return;
                    }
                }

                // A 400 reply without that flag, or any other non-success status, throws here and
                // ends in ErrorOccurred.
                response.EnsureSuccessStatusCode();
                var base64Value = await response.Content.ReadAsByteArrayAsync();
                CurrentDocument = document;
                Visible = true;
                DataUrl = "data:image/jpeg;base64," + Convert.ToBase64String(base64Value);
            }
            catch (Exception)
            {
                ErrorOccurred = true;
            }
            finally
            {
                LoadingView = false;
                Disabled = false;
            }
        }
        /// <summary>
        /// Hides the pane but keeps CurrentDocument, so Download still targets the last previewed
        /// document.
        /// </summary>
        internal void OnClosedClicked()
        {
            Visible = false;
        }
        
        internal async Task Download()
        {
            // Throws if nothing has been previewed yet, and that exception is not caught here.
            await DownloadDocument(CurrentDocument ?? throw new InvalidOperationException());
        }

        internal List<IContractRequirementDocument> DefaultSort(ICollection<IContractRequirementDocument> associatedDocuments)
        {
            // Only the calendar day counts for recency. For example, "B" uploaded at 09:00 and "A"
            // at 17:00 on the same day sort as A then B.
            return associatedDocuments.OrderByDescending(x => x.CreatedOn.Date).ThenBy(x => x.DocumentTitle).ThenBy(x => x.UploadedBy).ToList();
        }
    }
}
