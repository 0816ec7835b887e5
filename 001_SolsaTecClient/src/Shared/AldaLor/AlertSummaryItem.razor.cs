/*
 * Shows alert counts for one partner company and keeps them fresh by polling the gateway while the
 * partner is live. OnInitializedAsync reads a feature flag and sets Schwab button styling.
 * OnParametersSetAsync then sets the header and either shows "Coming soon" or starts the polling
 * loop. Each pass calls GetAlertSummary, whose return value decides whether polling continues. For
 * SCHWAB, the summary's error code sets the enrollment, OTP or error flags, and ClickHandlerAsync
 * reads those flags to decide what a click does. The polling loop, OTP resubmission and Dispose
 * all share one CancellationTokenSource.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace SolsaTec.Client.Shared.AldaLor;

[Authorize]
public partial class AlertSummaryItem : IDisposable
{
    private const string Class = "Class";
    private const string IntegrityActionBackground = "integrity-action-background";
    private const string ClickHereForDetails = "Click here for details";
    private const string AnErrorOccurred = "An Error Occurred";
    private const string EnterOtpCode = "Enter OTP Code";
    private const string ClickToEnroll = "Click to Enroll";
    private const string AlertsNavMenuClickable = "alertsnavmenu-clickable";
    private const string SchwabApiFunctionsOpenWindow = "SchwabApiFunctions.OpenWindow";
    private const string ComingSoon = "Coming soon";
    private const string Gentech = "GENTECH";
    private const string Dash = "-";
    private const string ThemeColor = "ThemeColor";

    private AlertSummary _alertSummary = new();
    
    /// <summary>
    /// Used for every company except SCHWAB, and for SCHWAB too when the feature flag is off.
    /// </summary>
    private readonly TimeSpan _interval = TimeSpan.FromMinutes(1);
    private readonly TimeSpan _schwabInterval = TimeSpan.FromMinutes(5);
    /// <summary>
    /// Chosen in OnParametersSetAsync: SCHWAB with the flag on waits 5 minutes between polls, and
    /// all other cases wait 1 minute.
    /// </summary>
    private TimeSpan _updateInterval = TimeSpan.FromMinutes(5);
    
    /// <summary>
    /// "-" is shown until a summary arrives, and again after a polling exception.
    /// </summary>
    private string _count1 = "-";
    private string _count2 = "-";
    private string _header;
    private string _title;

    private bool _enrollmentNeeded;
    private bool _isError;

    private string _extraClass;
    private bool _isLoaded;
    private bool _otpNeeded;
    private bool _showOtpDialog;

    private string _headerStyle = "color:white;font-size:.75rem;";
    private string _countStyle = "color:white;font-size:1.75rem;";
    private string _footerStyle = "color:white;font-size:.75rem;";

    /// <summary>
    /// ResetTooltip switches this off and back on to force the tooltip to re-render.
    /// </summary>
    private bool _repaintTooltipFlag = true;

    private string _otpCode;

    /// <summary>
    /// Default button attributes; ApplyBrandAndStylingChanges replaces them for SCHWAB.
    /// </summary>
    private IEnumerable<KeyValuePair<string, object>> _buttonColorAttributes = new Dictionary<string, object>
        { { ThemeColor, "primary" } };

    /// <summary>
    /// Owned by the current polling loop and replaced on each restart; it is null until the first
    /// start.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;

    private bool _enableIntegrityColorAndStyleChanges;
    private bool _isSchwabAlertSummaryUpdateEnabled;

    [Inject]
    private IHttpFeatureFlagService FeatureFlagService { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }
    
    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Inject]
    private IGarvolinGateway GarvolinGateway { get; set; }
    
    [Inject]
    private PartnerStatusCache PartnerStatusCache { get; set; }
    
    [Inject]
    private ISchwabService SchwabService { get; set; }

    [Inject]
    private IClientConfigurationService ClientConfigurationService { get; set; }

    [Parameter] public string Company { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _isSchwabAlertSummaryUpdateEnabled = await FeatureFlagService.IsEnabledAsync("GARVOLIN-429-Schwab-Alerts-Front-End-Update-Interval");

        ApplyBrandAndStylingChanges();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Awaited before the cache is read for the header and for the live check.
        await GarvolinGateway.PartnerStatus();
        _header = PartnerStatusCache[Company].Name;

        // A partner that is not live gets no clickable class and no polling; ClickHandlerAsync
        // also ignores clicks for it.
        if (!PartnerStatusCache.isLive(Company))
        {
            _extraClass = string.Empty;
            _title = ComingSoon;
            return;
        }

        _updateInterval = Company == "SCHWAB" && _isSchwabAlertSummaryUpdateEnabled 
            ? _schwabInterval 
            : _interval;

        // Awaiting the loop means this method does not complete until polling stops.
        await StartUpdateAlertSummaryTimer();
    }

    private async Task StartUpdateAlertSummaryTimer()
    {
        // Cancels the previous source first, so a loop waiting in Task.Delay on that source ends
        // before a new one starts.
        TryCancelAndDisposeCancellationTokenSource();

        _cancellationTokenSource = new CancellationTokenSource();
            
        while (!_cancellationTokenSource.Token.IsCancellationRequested)
        {
            try
            {
                // True keeps polling after the interval; false ends the loop until it is
                // restarted.
                if (await GetAlertSummary())
                {
                    await Task.Delay(_updateInterval, _cancellationTokenSource.Token);
                }
                else
                {
                    break;
                }

            }
            catch (TaskCanceledException)
            {
                //Expected normal termination. Do nothing
                break;
            }
            catch (Exception e)
            {
                // Any other failure resets both counts to "-", re-renders and stops polling.
                Console.WriteLine(e);
                _count1 = "-";
                _count2 = "-";
                StateHasChanged();
                break;
            }
        }
    }
    
    private async Task ClickHandlerAsync()
    {
        // Clicks do nothing until a summary has loaded. When they act, enrollment takes priority,
        // then OTP, then the GENTECH workflow, then the details page.
        if (_isLoaded && PartnerStatusCache.isLive(Company))
        {
            if (_enrollmentNeeded)
            {
                await EnrollNowAsync();
            }
            else if (_otpNeeded)
            {
                _showOtpDialog = true;
            }
            else if (Company == Gentech)
            {
                NavigationManager.NavigateTo("/bifsworkflow");
            }
            else
            {
                // Escapes the company name so it forms a single path segment.
                NavigationManager.NavigateTo("/alertdetails/" + Uri.EscapeDataString(Company));
            }
        }
    }

    private async Task EnrollNowAsync()
    {
        var schwabEnrollmentDto = await SchwabService.RetrieveEnrollmentPage();
        
        // The result of the JS call is discarded; the enrollment URL and the encoded source and
        // signature data are passed through unchanged.
        var _ = await JsRuntime.InvokeAsync<bool>(SchwabApiFunctionsOpenWindow,
            schwabEnrollmentDto.EnrollmentUrl,
            schwabEnrollmentDto.SourceDataEncoded, schwabEnrollmentDto.DigitalSignatureEncoded,
            630, 660);
    }

    /// <summary>
    ///     Retrieve alert summary.
    /// </summary>
    private async Task<bool> GetAlertSummary()
    {
        // A null summary changes no state and returns true, so the next poll retries after the
        // interval.
        _alertSummary = await GarvolinGateway.RetrieveAlertSummary(Company);

        if (_alertSummary is null)
        {
            return true;
        }

        _isLoaded = true;
        _extraClass = AlertsNavMenuClickable;

        // Check if the component is not Schwab
        if (Company != "SCHWAB")
        {
            // Companies other than SCHWAB always show the counts and keep polling.
            _count1 = _alertSummary.NumAlertsToday.ToString();
            _count2 = _alertSummary.NumAlerts.ToString();
            _title = ClickHereForDetails;
            ResetTooltip();
            return true;
        }

        // Cleared on every Schwab poll, so a status that has since resolved no longer affects
        // clicks.
        _enrollmentNeeded = false;
        _otpNeeded = false;
        _isError = false;

        var userStatus = new UserApiStatus(_alertSummary.ErrorCode);
        
        if (userStatus.Equals(UserApiStatus.Normal))
        {
            _count1 = _alertSummary.NumAlertsToday.ToString();
            _count2 = _alertSummary.NumAlerts.ToString();
            _title = ClickHereForDetails;
            ResetTooltip();
            return true;
        }

        // In these branches the counts are left unchanged, so they keep their last values.
        if (userStatus.Equals(UserApiStatus.EnrollmentNeeded))
        {
            _enrollmentNeeded = true;
            _title = ClickToEnroll;
        }
        else if (userStatus.Equals(UserApiStatus.OtpNeeded))
        {
            _otpNeeded = true;
            _title = EnterOtpCode;
        }
        else
        {
            _isError = true;
            _title = AnErrorOccurred;
        }

        ResetTooltip();

        // With the flag on this returns false and polling stops until SubmitOtpForm restarts it;
        // with the flag off it returns true and polling continues every minute.
        return !_isSchwabAlertSummaryUpdateEnabled;
    }
    
        
    /// <summary>
    /// Renders once with the flag false and once with it true, so markup bound to the flag is
    /// rebuilt with the current _title.
    /// </summary>
    private void ResetTooltip()
    {
        _repaintTooltipFlag = false;
        StateHasChanged();
        _repaintTooltipFlag = true;
        StateHasChanged();
    }

    /// <summary>
    /// Hides the dialog, sends the code, clears it and restarts polling so the next summary
    /// reflects the new user status.
    /// </summary>
    private async Task SubmitOtpForm()
    {
        _showOtpDialog = false;
        await GarvolinGateway.RetrieveUserStatus(Company, _otpCode);
        _otpCode = string.Empty;

        await StartUpdateAlertSummaryTimer();
    }

    /// <summary>
    /// Cancels the active loop so it stops once the component is disposed.
    /// </summary>
    public void Dispose()
    {
        TryCancelAndDisposeCancellationTokenSource();
    }
    
    private void ApplyBrandAndStylingChanges()
    {
        if (Company == "SCHWAB")
        {
            _buttonColorAttributes = new Dictionary<string, object>
            {
                { Class, IntegrityActionBackground }
            };
        }
    }
    
    /// <summary>
    /// Cancel errors are logged rather than thrown, and Dispose still runs in finally; both calls
    /// do nothing while the source is null.
    /// </summary>
    private void TryCancelAndDisposeCancellationTokenSource()
    {
        try
        {
            _cancellationTokenSource?.Cancel();
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        finally
        {
            _cancellationTokenSource?.Dispose();
        }
    }
}
