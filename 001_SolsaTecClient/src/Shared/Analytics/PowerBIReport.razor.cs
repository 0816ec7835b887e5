/*
 * Embeds a Power BI report into one div through the JavaScript functions under PowerBIFunctions.
 * The div's reference only exists after the first render, so OnAfterRenderAsync reruns
 * OnParametersSetAsync that first time; that method resets the div and shows the report in the
 * layout chosen from two media queries. It then starts a background loop that refreshes the embed
 * token two minutes before it expires. That loop is cancelled whenever a new report is shown or
 * the component is disposed. Media-query changes call into JavaScript only when the resulting
 * layout actually changes.
 */
using SolsaTec.Client.Services;
using SolsaTec.Shared.PowerBI;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Analytics
{
    [Authorize]
    public class PowerBIReport : ComponentBase, IDisposable
    {
        [Inject]
        private IPowerBiCatalogService PowerBiCatalogService { get; set; } = default!;

        [Inject]
        private ILogger<PowerBIReport> Logger { get; set; } = default!;

        [Inject]
        private IJSRuntime JSRuntime { get; set; } = default!;

        [Parameter]
        public bool ShowNavigation { get; set; } = false;

        /// <summary>
        /// UpdateToken writes the new Token and TokenExpiration into this same object, so the
        /// instance the parent passed in is updated.
        /// </summary>
        [Parameter]
        public ReportDTO Report
        {
            get => _Report;
            set => _Report = value;
        }
        private ReportDTO _Report { get; set; }

        /// <summary>
        /// Holds its default value until the first render captures the div; OnParametersSetAsync
        /// treats a null Id as "not rendered yet".
        /// </summary>
        private ElementReference _ReportContainer { get; set; }

        /// <summary>
        /// One source per shown report; cancelling it ends that report's pending refresh delay.
        /// </summary>
        private CancellationTokenSource? _TokenRefreshCts;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\n    #reportContainer iframe {\n        border: 0px;\n        border-width: 0px;\n    }\n</style>\n\n");

            // Reports whether the viewport is at most 850px wide, which GetLayout treats as
            // mobile.
            builder.OpenComponent<TelerikMediaQuery>(1);
            builder.AddAttribute(2, "Media", "(max-width: 850px)");
            builder.AddAttribute(3, "OnChange", EventCallback.Factory.Create<bool>(this, UpdateIsMobile));
            builder.CloseComponent();

            builder.OpenComponent<TelerikMediaQuery>(5);
            builder.AddAttribute(6, "Media", "(orientation: portrait)");
            builder.AddAttribute(7, "OnChange", EventCallback.Factory.Create<bool>(this, UpdateIsPortrait));
            builder.CloseComponent();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "id", "reportContainer");
            builder.AddAttribute(11, "style", "height: 100%; width: 100%");
            builder.AddElementReferenceCapture(12, value => _ReportContainer = value);
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await JSRuntime.InvokeVoidAsync("PowerBIFunctions.preload");
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            if (_ReportContainer.Id is null) return; // Not rendered yet, the report is shown after the first render

            // Clears whatever report the div already holds before the new one is embedded.
            await JSRuntime.InvokeVoidAsync("PowerBIFunctions.reset", _ReportContainer);

            var layout = GetLayout();

            // The "g" format passes the enum name, such as "MobilePortrait", to the JavaScript
            // side.
            await JSRuntime.InvokeVoidAsync("PowerBIFunctions.showReport",
                _ReportContainer,
                Report.Report.ReportGUID,
                Report.Token,
                layout.ToString("g"),
                ShowNavigation
            );

            // The previous refresh loop is cancelled before a new source replaces it, so two loops
            // never refresh tokens for the same div. The new loop runs without being awaited; it
            // catches its own exceptions.
            _TokenRefreshCts?.Cancel();
            _TokenRefreshCts = new CancellationTokenSource();
            _ = SetTokenExpirationListenerAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // The reference is captured by now, so the guard in OnParametersSetAsync passes and
            // the report is shown.
            if (firstRender) await OnParametersSetAsync();
        }

        public void Dispose() => _TokenRefreshCts?.Cancel();

        private enum ReportLayout { Master, MobilePortrait, MobileLandscape };
        private bool _isMobile = false; //Starts with the assumption desktop unless it tells us otherwise
        private bool _isPortrait = false; //Doesn't really matter unless we're mobile
        private ReportLayout _CurrentLayout = ReportLayout.Master;

        /// <summary>
        /// InvokeAsync runs the layout update on the renderer's synchronization context; the
        /// returned task is not awaited.
        /// </summary>
        private void UpdateIsMobile(bool isMobile)
        {
            _isMobile = isMobile;
            InvokeAsync(UpdateLayout);
        }

        private void UpdateIsPortrait(bool isPortrait)
        {
            _isPortrait = isPortrait;
            InvokeAsync(UpdateLayout);
        }

        private async Task SetTokenExpirationListenerAsync()
        {
            // The token is taken once per call, so cancelling the source later still stops this
            // particular loop.
            var cancellationToken = _TokenRefreshCts?.Token ?? CancellationToken.None;
            try
            {
                // Set timer to refresh access token 2 minutes before it expired
                int tokenNeedsRefreshBeforeInMs = (int)((this.Report.TokenExpiration.Subtract(DateTime.UtcNow)).TotalMilliseconds - 2 * 60 * 1000);
                // Example: expiration 60 minutes away gives 3,600,000 − 120,000 = 3,480,000 ms of
                // delay; 90 seconds away gives 90,000 − 120,000 = −30,000, so the token is
                // refreshed immediately.
                if (tokenNeedsRefreshBeforeInMs < 0) // Token is already expired or about to expire, refresh it right away.
                    await UpdateToken();
                else
                {
                    await Task.Delay(new TimeSpan(0, 0, 0, 0, tokenNeedsRefreshBeforeInMs), cancellationToken);
                    // Countdown is over, let's refresh our access token.
                    await UpdateToken();
                    // If the component was disposed or a new report was shown during UpdateToken,
                    // this stops the loop; the empty catch below absorbs the exception.
                    cancellationToken.ThrowIfCancellationRequested();
                    // The recursive call reads the TokenExpiration that UpdateToken just stored
                    // and schedules the next refresh from it.
                    await SetTokenExpirationListenerAsync(); // Update token needs to call itself on expiration
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                // Any other failure is logged and the loop ends; no further refresh is scheduled.
                Logger.LogError(ex, "Refreshing the report token failed");
            }
        }

        private async Task UpdateToken()
        {
            // If the service returns null, the old token and expiration are kept, and the old
            // token is still sent to JavaScript.
            var report = await PowerBiCatalogService.GetReport(Report.Report.ReportId);
            if (report is not null) { _Report.Token = report.Token; _Report.TokenExpiration = report.TokenExpiration; }

            await JSRuntime.InvokeVoidAsync("PowerBIFunctions.updateToken", _ReportContainer, _Report.Token);
        }

        private async Task UpdateLayout()
        {
            var newLayout = GetLayout();
            // Media-query events that leave the layout category unchanged make no JavaScript call.
            if (_CurrentLayout == newLayout) return;

            Logger.LogInformation("Updating Report from {currentLayout} to {newLayout}", _CurrentLayout, newLayout);
            await JSRuntime.InvokeVoidAsync("PowerBIFunctions.updateLayout", _ReportContainer, newLayout.ToString("g"));
            // The stored layout changes only after the JavaScript call completes; if that call
            // throws, the next event retries the switch.
            _CurrentLayout = newLayout;
        }

        private ReportLayout GetLayout()
        {
            var layout = ReportLayout.Master;
            // Orientation matters only on mobile: desktop always gives Master, mobile portrait
            // gives MobilePortrait and mobile landscape gives MobileLandscape.
            if (_isMobile) layout = (_isPortrait) ? ReportLayout.MobilePortrait : ReportLayout.MobileLandscape;

            return layout;
        }
    }
}
