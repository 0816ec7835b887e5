/*
 * Loads the attachments of one policy case when the page starts and handles the markup's download,
 * preview and back actions. CaseSummaryViewModel must be set before initialization, because its
 * CaseId keys every PolicyClient call. Preview only records the chosen attachment; the window then
 * fetches pages through GetPagePreviewData.
 */
using SolsaTec.Client.Interop;
using SolsaTec.Client.Pages.Reports.Components;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.Grids;
using SolsaTec.Client.Shared.Windows;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.FeatureManagement;

namespace SolsaTec.Client.Pages.Reports;

[Authorize]
public partial class PolicyDocumentsView : ComponentBase
{
    bool _showAttachmentPreview = false;
    /// <summary>
    /// Drives the loader overlay's Visible binding; it is set only after the list arrives, so if
    /// ListAttachments throws, the spinner keeps showing.
    /// </summary>
    bool _initialDataLoadComplete = false;
    
    [Parameter]
    public CaseSummaryViewModel CaseSummaryViewModel { get; set; } = null!;

    [Parameter] 
    public List<AttachmentInfo> AttachmentList { get; set; } = new();
    [Parameter]
    public EventCallback OnBack { get; set; }
    AttachmentInfo? _selectedAttachmentPreview = null;

    protected override async Task OnInitializedAsync()
    {
        var result =
            await PolicyClient.ListAttachments(CaseSummaryViewModel.CaseId);
            AttachmentList = result.ToList();
            _initialDataLoadComplete = true;
    }
    [Inject]
    IFeatureManager Features { get; set; } = null!;
    [Inject]
    ILogger<PolicyDocumentsView> Logger { get; set; } = null!;
    [Inject]
    IFileHelper FileHelper { get; set; } = null!;
    
    [Inject]
    IPolicyService PolicyClient { get; set; } = null!;

    /// <summary>
    /// Used by both the grid and the preview window; the progress callback goes to PolicyClient,
    /// then the returned data, name and MIME type go to FileHelper.SaveFile.
    /// </summary>
    protected async Task DownloadAttachment(
        AttachmentsGrid.DownloadAttachmentRequestedEventArgs eventArgs)
    {
        var documentFile = await PolicyClient.DownloadAttachment(
            CaseSummaryViewModel.CaseId,
            eventArgs.AttachmentInfo.DocumentId,
            eventArgs.ProgressCallback);

        await FileHelper.SaveFile(
            documentFile.Data,
            documentFile.FileName,
            documentFile.MimeType);
    }
    
    /// <summary>
    /// Setting both fields lets the next render bind the attachment and open the window, which can
    /// write visibility back through its two-way binding.
    /// </summary>
    protected Task PreviewAttachment(AttachmentInfo attachment)
    {
        _showAttachmentPreview = true;
        _selectedAttachmentPreview = attachment;
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Does nothing when the parent supplied no OnBack handler.
    /// </summary>
    protected async Task GoBack()
    {
        if (OnBack.HasDelegate)
        {
            await OnBack.InvokeAsync();
        }
    }

    /// <summary>
    /// Called by the preview window for each page; pageNumber is passed through unchanged.
    /// </summary>
    private Task<DocumentFileInfo> GetPagePreviewData(
        AttachmentInfo attachment,
        int pageNumber)
    {
        return PolicyClient.GetAttachmentPagePreview(
            CaseSummaryViewModel.CaseId,
            attachment.DocumentId,
            pageNumber);
    }
    
    /// <summary>
    /// ToUpper makes the match case-insensitive, so "alert" also matches; a null type throws.
    /// </summary>
    private bool IsSpecial(string requirementType)
    {
        return requirementType.ToUpper() switch
        {
            "ALERT" or "STATUS" or "OFFER" or "CONTRACTING" => true,
            _ => false
        };
    }
    private bool IsAlert(string requirementType)
    {
        if (requirementType.ToUpper() == "ALERT")
        {
            return true;
        }

        return false;
    }
}
