/*
 * Attaches documents to a pending case: the files go to the policy API's attachment address of the case, with the
 * comments and line of business; a demo site cancels the upload.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Forms
{
    [Authorize]
    public partial class CaseDocumentUploadForm : ComponentBase
    {
        /// <summary>
        /// 52,428,800 bytes is 50 × 1024 × 1024.
        /// </summary>
        private const int _maxFileSize = 52_428_800; //50 MB
        /// <summary>
        /// Rebuilt from the case id whenever parameters are set, so a new case gets its own upload
        /// address.
        /// </summary>
        private string _uploadUrl;
        /// <summary>
        /// Sent with every file of the upload; it stays null if nothing was typed.
        /// </summary>
        private string _comments;

        [Parameter]
        public CaseSummaryViewModel CaseSummaryViewModel { get; set; }

        [Inject]
        private IPolicyService PolicyClient { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IClientConfigurationService ClientConfigurationViewModel { get; set; }

        protected override void OnParametersSet()
        {
            // CaseSummaryViewModel must be set before this runs, since its CaseId is read here.
            _uploadUrl = PolicyClient.GetAttachmentUploadUrl(CaseSummaryViewModel.CaseId);
        }

        private void OnUploadHandler(UploadEventArgs e)
        {
            if (ClientConfigurationViewModel.ClientConfiguration.IsDemo())
            {
                e.IsCancelled = true;
                return;
            }

            // Adds the antiforgery header to the upload request before the form fields are added.
            TelerikUploadHelper.SetAntiforgeryHeader(e);
            // The comments and line of business are sent as form fields along with the files.
            e.RequestData.Add("Comments", _comments);
            e.RequestData.Add("LineOfBusiness", CaseSummaryViewModel.LineOfBusiness.ToString());
        }

        private void OnSuccessHandler(UploadSuccessEventArgs e)
        {
            // Only completed uploads get the success toast; other operations, such as a remove,
            // show nothing.
            if (e.Operation.Equals(UploadOperationType.Upload))
            {
                // Every file name of the batch is listed, comma-separated, before the policy
                // number.
                ToastService.ShowSuccess($"{string.Join(", ", e.Files.Select(f => f.Name))} attached to policy {CaseSummaryViewModel.PolicyNumber}.");
            }
        }

        /// <summary>
        /// An error from any operation shows the same retry message with the file names.
        /// </summary>
        private void OnErrorHandler(UploadErrorEventArgs e) =>
            ToastService.ShowError($"{string.Join(", ", e.Files.Select(f => f.Name))} could not be attached. Please try again later");
    }
}
