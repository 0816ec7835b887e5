/*
 * Displays a Power BI report through the page's PowerBIFunctions script calls. After each render
 * it fetches the report for a changed ReportId from the catalog service and passes its GUID, token
 * and layout to script. A timer then refreshes the embed token shortly before it expires. The
 * mobile and portrait flags decide the layout, and script reports back through a static callback.
 */
using SolsaTec.Client.Services;
using SolsaTec.Shared.PowerBI;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace SolsaTec.Client.Shared.Analytics;

[Authorize]
public partial class PowerBiReportViewer : IDisposable
{
    enum ReportLayout
    {
        Master,
        MobilePortrait,
        MobileLandscape
    }

    bool _isMobile;
    bool _isPortrait;
    string? _errorMessage;
    ReportDTO _report;
    ElementReference _reportContainer;
    ReportLayout _currentLayout = default;

    /// <summary>
    /// Static, so it holds the Rendered method of whichever instance initialized most recently, and
    /// RenderedCallback reaches only that instance.
    /// </summary>
    private static Action _renderedAction;
    /// <summary>
    /// Cancelled in Dispose so a pending token-refresh delay stops.
    /// </summary>
    private readonly CancellationTokenSource _tokenRefreshCts = new();


    [Parameter]
    public bool ShowNavigation { get; set; }
    [Parameter]
    public int ReportId { get; set; }
    [Inject]
    private IPowerBiCatalogService PowerBiCatalogService { get; set; }
    [Inject]
    private ILogger<PowerBIReport> Logger { get; set; }
    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        _renderedAction = Rendered;

        await JSRuntime.InvokeVoidAsync("PowerBIFunctions.preload");
    }

    int _shownReportId;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Loading runs only when ReportId differs from the last one shown, so ordinary re-renders
        // skip it; with ReportId left at 0 nothing is ever loaded.
        if (_shownReportId == ReportId)
        {
            return;
        }
        _shownReportId = ReportId;
        _reportIsRendered = false;
        try
        {
            _report = await PowerBiCatalogService.GetReport(ReportId);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Report {reportId} could not be loaded", ReportId);
            _errorMessage = "This report could not be loaded.";
            // Runs outside the normal render cycle, so a re-render must be requested for the error
            // to appear.
            StateHasChanged();
            return;
        }
        _errorMessage = null;
        // The container is reset before the new report is embedded into it.
        await JSRuntime.InvokeVoidAsync("PowerBIFunctions.reset", _reportContainer);
        await JSRuntime.InvokeVoidAsync("PowerBIFunctions.showReport",
            _reportContainer, _report.Report.ReportGUID, _report.Token, GetLayout().ToString("g"), ShowNavigation);
        _currentLayout = GetLayout();
        // Not awaited, so the refresh loop runs in the background without holding up this render.
        _ = SetTokenExpirationListenerAsync();
    }

    void UpdateIsMobile(bool isMobile)
    {
        _isMobile = isMobile;
        InvokeAsync(UpdateLayout);
    }

    void UpdateIsPortrait(bool isPortrait)
    {
        _isPortrait = isPortrait;
        InvokeAsync(UpdateLayout);
    }

    async Task SetTokenExpirationListenerAsync()
    {
        // The delay ends two minutes before expiry: a token expiring in 10 minutes gives 600000 −
        // 120000 = 480000 ms.
        var ms = (_report.TokenExpiration.Subtract(DateTime.UtcNow).TotalMilliseconds) - 2 * 60 * 1000; // 2 minutes early
        var noTime = ((int)ms) < 0;
        if (noTime)
        {
            await UpdateToken();
        }
        else
        {
            TimeSpan tokenExpiresIn = new(0, 0, 0, 0, (int)ms);
            // Cancelling the token ends the delay as cancelled, and the continuation then returns
            // without refreshing.
            await Task.Delay(tokenExpiresIn, _tokenRefreshCts.Token).ContinueWith(async (delayTask) =>
            {
                if (delayTask.IsCanceled)
                {
                    return;
                }
                try
                {
                    await UpdateToken();
                    // The refreshed expiration sets the next delay, so refreshes repeat for as
                    // long as the component lives.
                    await SetTokenExpirationListenerAsync(); // Resets the listener for refreshed token 
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Failed to refresh the report token");
                }
            });
        }
    }

    async Task UpdateToken()
    {
        // Fetches the same report by id again; if null comes back, the old token is sent to script
        // unchanged.
        var report = await PowerBiCatalogService.GetReport(_report.Report.ReportId);
        if (report != null)
        {
            _report.Token = report.Token;
            _report.TokenExpiration = report.TokenExpiration;
        }
        await JSRuntime.InvokeVoidAsync("PowerBIFunctions.updateToken", _reportContainer, _report.Token);
    }

    /// <summary>
    /// Sends a layout change to script only when the computed layout differs from the one last
    /// applied.
    /// </summary>
    async Task UpdateLayout()
    {
        var layout = GetLayout();
        if (_currentLayout == layout)
        {
            return;
        }

        Logger.LogInformation("Updating Report from {currentLayout} to {newLayout}", _currentLayout, layout);

        await JSRuntime.InvokeVoidAsync("PowerBIFunctions.updateLayout", _reportContainer, layout.ToString("g"));

        _currentLayout = layout;
    }

    /// <summary>
    /// Master unless mobile; on mobile, portrait or landscape follows _isPortrait.
    /// </summary>
    private ReportLayout GetLayout()
    {
        var layout = ReportLayout.Master;
        if (_isMobile)
        {
            layout = _isPortrait ? ReportLayout.MobilePortrait : ReportLayout.MobileLandscape;
        }


        return layout;
    }

    private bool _reportIsRendered;
    private void Rendered()
    {
        _reportIsRendered = true;
        StateHasChanged();
    }

    public void Dispose()
    {
        _tokenRefreshCts.Cancel();
    }

    [JSInvokable]
    public static async Task RenderedCallback()
    {
        _renderedAction?.Invoke();
    }

}
