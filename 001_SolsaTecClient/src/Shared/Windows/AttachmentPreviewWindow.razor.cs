/*
 * Shows an attachment's page previews in a window and loads them in batches of five. Each page's
 * data from the supplied provider becomes an object URL. The URLs are revoked when the attachment
 * changes or the window hides. A download action raises OnDownload and reports its progress
 * through a progress bar.
 */
using SolsaTec.Client.Interop;
using SolsaTec.Client.Shared.Grids;
using SolsaTec.Shared;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Windows;

[Authorize]
public partial class AttachmentPreviewWindow
{
    /// <summary>
    /// With 12 pages, the first call loads pages 1–5, later calls load 6–10 and then 11–12.
    /// </summary>
    private const int _pagesPerLoad = 5;

    /// <summary>
    /// Object URLs in page order; each must be revoked through FileHelper once it is dropped.
    /// </summary>
    private readonly List<string> _pagePreviewUrls = new();
    /// <summary>
    /// Compared by reference with Attachment; it is reset to null on hide so the same attachment
    /// reloads when reopened.
    /// </summary>
    private AttachmentInfo? _prevAttachment;
    private readonly ProgressWrapper.ProgressInfo _progressInfo = new();
    private bool _loading;
    [Inject]
    public ILogger<AttachmentPreviewWindow> Logger { get; [UsedImplicitly] set; } = null!;
    [Inject]
    public IFileHelper FileHelper { get; [UsedImplicitly] set; } = null!;

    [Parameter]
    public bool IsVisible { get; [UsedImplicitly] set; }

    [Parameter]
    public EventCallback<bool> IsVisibleChanged { get; [UsedImplicitly] set; }

    [Parameter]
    public AttachmentInfo? Attachment { get; [UsedImplicitly] set; }

    [Parameter]
    public PagePreviewDataProviderDelegate PagePreviewDataProvider { get; [UsedImplicitly] set; } = null!;

    [Parameter]
    public EventCallback<AttachmentsGrid.DownloadAttachmentRequestedEventArgs> OnDownload { get; [UsedImplicitly] set; }

    /// <summary>
    /// Dereferences _prevAttachment, so it is only meaningful while an attachment is loaded.
    /// </summary>
    public bool AllPreviewsLoaded => _pagePreviewUrls.Count == _prevAttachment!.TotalPages;
    [Parameter]
    public string Width { get; set; } = "700px";
    [Parameter]
    public string Height { get; set; } = "90%";

    DateTime _dlStart;

    protected override async Task OnParametersSetAsync()
    {
        if (Attachment != _prevAttachment)
        {
            Logger.LogInformation("'OnParametersSetAsync' invoked and 'Attachment' is modified");
            _prevAttachment = Attachment;
            await HandleAttachmentChange();
        }
        else
        {
            Logger.LogInformation("'OnParametersSetAsync' invoked but 'Attachment' unchanged");
        }
    }

    private async Task HandleAttachmentChange()
    {
        await ClearPreviews();
        await LoadMorePreviews();
    }

    private async Task LoadMorePreviews()
    {
        if (_prevAttachment == null)
            return;

        _loading = true;
        var previewsLoaded = _pagePreviewUrls.Count;
        var selectedAttachment = Attachment!;
        // With 7 loaded of 12 pages, stop is min(12, 12) = 12, so pages 8–12 are requested.
        var stop = new[] { previewsLoaded + _pagesPerLoad, selectedAttachment.TotalPages }.Min();
        for (var i = previewsLoaded; i < stop; i++)
        {
            var pageFileInfo = await PagePreviewDataProvider.Invoke(selectedAttachment, i + 1);
            var pageUrl = await FileHelper.CreateObjectUrl(pageFileInfo.Data, pageFileInfo.MimeType);

            // If Attachment changed during the awaits, the new URL is revoked and the stale batch
            // stops.
            if (selectedAttachment != Attachment)
            {
                await FileHelper.RevokeObjectUrls(new[] { pageUrl });
                break;
            }

            _pagePreviewUrls.Add(pageUrl);
            // Re-renders after each page so previews appear one by one.
            StateHasChanged();

        }
        _loading = false;
    }

    private async Task ClearPreviews()
    {
        // Copied before clearing, so the list is already empty while revocation is awaited.
        var urlsArray = _pagePreviewUrls.ToArray();
        _pagePreviewUrls.Clear();
        if (urlsArray.Any())
            await FileHelper.RevokeObjectUrls(urlsArray);
    }

    private async Task VisibleChangedHandler(bool currentVisible)
    {
        IsVisible = currentVisible;
        // Hiding frees every preview URL and forgets the attachment before the parent is told.
        if (!IsVisible)
        {
            await ClearPreviews();
            _prevAttachment = null;
        }
        await IsVisibleChanged.InvokeAsync(IsVisible);
    }

    private async Task DownloadDocument()
    {
        if (!OnDownload.HasDelegate)
            return;

        _progressInfo.ProgressPrecent = 0;
        _progressInfo.ProgressBarPending = true;
        // The bar starts visible and pending until the first even percentage arrives.
        _progressInfo.ProgressBarVisible = true;

        _dlStart = DateTime.UtcNow;
        await OnDownload.InvokeAsync(new AttachmentsGrid.DownloadAttachmentRequestedEventArgs(Attachment!,
            percent => InvokeAsync(() => HandleProgressCallback(percent))));
        Logger.LogWarning("Download complete in {ellapsed:N0} ms", (DateTime.UtcNow - _dlStart).TotalMilliseconds);
        _progressInfo.ProgressBarVisible = false;
        // Set back to pending so the next download starts in that state.
        _progressInfo.ProgressBarPending = true;
    }

    private async Task HandleProgressCallback(int percent)
    {
        // Only even percentages redraw, which halves the updates; the one-millisecond delay yields
        // so the bar can repaint.
        if (percent % 2 == 0)
        {
            _progressInfo.ProgressBarPending = false;
            _progressInfo.ProgressPrecent = percent;
            _progressInfo.WrapperRef.TriggerStateHasChanged();
            await Task.Delay(1);
        }
    }

    /// <summary>
    /// Page numbers are 1-based, as LoadMorePreviews passes i + 1.
    /// </summary>
    public delegate Task<DocumentFileInfo> PagePreviewDataProviderDelegate(AttachmentInfo attachment, int pageNumber);
}
