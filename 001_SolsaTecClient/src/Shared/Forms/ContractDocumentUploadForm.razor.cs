/*
 * Blazor form that uploads a document to a contract through a Telerik upload component and
 * notifies the parent once an upload succeeds. The target URL is fetched once at initialisation
 * from the contract id supplied by the parent. Before each request, a demo configuration cancels
 * the real upload and reports success immediately. Otherwise an antiforgery header plus the
 * comment text and line of business are attached as form data.
 */
using System;
using System.Collections.ObjectModel;
using SolsaTec.Client.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.FeatureManagement;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Forms
{
    [Authorize]
    public partial class ContractDocumentUploadForm : ComponentBase
    {
        /// <summary>
        /// 52,428,800 bytes is 50 × 1024 × 1024.
        /// </summary>
        private const int _maxFileSize = 52_428_800; //50 MB
        private string _uploadUrl;

        [Parameter]
        public ContractSummaryViewModel ContractSummaryViewModel { get; set; }

        [Parameter]
        public EventCallback<Guid> OnDocumentUploadSuccess { get; set; }

        [Inject]
        private IFeatureManager FeatureManager { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }
        
        [Inject]
        private IUserProvider UserProvider { get; set; }
        
        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IContractService ContractClient { get; set; }
        
        [Inject]
        private IClientConfigurationService ClientConfigurationViewModel { get; set; }

        protected ObservableCollection<IBrowserFile> SelectedFiles { get; set; } = new();

        private string _comments { get; set; }

        private bool _uploadInProgress { get; set; }

        protected override void OnInitialized()
        {
            // Requires ContractSummaryViewModel to be set by the parent before initialisation; the
            // URL is computed once and is not refreshed if the parameter changes later.
            _uploadUrl = ContractClient.GetAttachmentUploadUrl(ContractSummaryViewModel.ContractId);
        }

        private async Task OnUploadHandler(UploadEventArgs e)
        {
            if (ClientConfigurationViewModel.ClientConfiguration.IsDemo())
            {
                // In demo mode the real request is cancelled, yet the success callback still fires
                // so the parent behaves as if the file had been stored.
                e.IsCancelled = true;
                await OnDocumentUploadSuccess.InvokeAsync(ContractSummaryViewModel.ContractId);
            }
            else
            {
                TelerikUploadHelper.SetAntiforgeryHeader(e);
                // These form fields travel with each file request; _comments is read at send time,
                // so it holds whatever the user has typed by then.
                e.RequestData.Add("Comments", _comments);
                e.RequestData.Add("LineOfBusiness", ContractSummaryViewModel.LineOfBusiness.ToString());
            }
        }

        private async Task OnSuccessHandler(UploadSuccessEventArgs e)
        {
            // Only interested in managing UI for UploadOperationType.Upload.
            if (e.Operation.Equals(UploadOperationType.Upload))
            {
                await OnDocumentUploadSuccess.InvokeAsync(ContractSummaryViewModel.ContractId);
            }
        }
    }
}
