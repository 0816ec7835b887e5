/*
 * Shows a per-subscription alert summary for one company, refreshed every five minutes.
 * OnParametersSetAsync maps the company name, case-insensitively, to its list of subscription
 * names. It then hides the ticker, clears any error and starts the polling loop. Each pass fetches
 * the summary, makes the ticker visible and waits. Cancellation from Dispose ends the loop
 * quietly, while any other error shows a message and stops polling.
 */
using BrokersFinancialApiGateway.DTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace SolsaTec.Client.Shared.AldaLor;

[Authorize]
public partial class AlertTicker: IDisposable
{
    [Inject]
    private IWebAssemblyHostEnvironment Env { get; set; }

    [Inject]
    private IGarvolinGateway GarvolinGateway { get; set; }
    
    [Parameter]
    public string Company { get; set; }
    
    [Parameter]
    public EventCallback<string> OnClick { get; set; }

    private readonly TimeSpan _checkInterval = TimeSpan.FromMinutes(5);

    private readonly string[] _schwabSubscriptions = new[]
    {
        "AccountChange",
        "DepositsWithdrawals",
        "MoneyMovement",
        "NewAccount",
        "NewIssues",
        "TransferofAssets",
        "ServiceTeamNotice"
    };

    private readonly string[] _docupaceSubscriptions = new[]
    {
        "NaFinancialPlanning",
        "ReturnedMail",
        "ChangeOfDealer",
        "ConciergeSubmission",
        "NaRetirementPlanning",
        "NewAccountFollowup",
        "NewBusiness"
    };
    
    private readonly string[] _pershingSubscriptions = new[]
    {
        "Account Closure",
        "Money In",
        "Money Out",
        "New Account",
        "Securities Transfer",
        "Upcoming NSF Payment"
    };
    
    /// <summary>
    /// Remembers the last company handled, so a repeated parameter set with the same company starts
    /// no second loop.
    /// </summary>
    private string _currentCompany = null;
    private string[] _currentAlertSubscriptions = Array.Empty<string>();

    private AlertSummaryBySubscriptionDTO _alertSummaryBySubscription;
    private bool _isAlertSummaryRequested;
    
    /// <summary>
    /// Created once and shared by every loop this component starts; only Dispose cancels it.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource = new();

    private bool _visible = false;
    private string _errorMessage = null;

    protected override async Task OnParametersSetAsync()
    {
        if (Company == _currentCompany)
        {
            return;
        }

        // Recorded before the switch, so an unmatched company is also skipped on later calls until
        // Company changes.
        _currentCompany = Company;

        // ToUpper makes the match case-insensitive; for example "schwab" selects the Schwab list.
        switch (Company.ToUpper())
        {
            case "SCHWAB":
                _currentAlertSubscriptions = _schwabSubscriptions;
                break;
            case "DOCUPACE":
                _currentAlertSubscriptions = _docupaceSubscriptions;
                break;
            case "PERSHING":
                _currentAlertSubscriptions = _pershingSubscriptions;
                break;
            // An unmatched company returns without starting a loop and leaves the previous
            // subscriptions and visibility as they were.
            default:
                return;
        }
        
        // Hides the ticker and clears any old error before the first fetch for the new company.
        _visible = false;
        _errorMessage = null;
        StateHasChanged();
        
        // Awaiting the loop means this method does not return until polling ends.
        await RetrieveAlertSummaryInterval();
    }

    private async Task RetrieveAlertSummaryInterval()
    {
        while (!_cancellationTokenSource.IsCancellationRequested)
        {
            try
            {
                await RetrieveAlerts();
                // The ticker becomes visible only after a fetch succeeds.
                _visible = true;
                StateHasChanged();

                // When Dispose cancels the token, the when filter on the next catch treats that as
                // a normal end; any other cancellation falls to the general handler.
                await Task.Delay(_checkInterval, _cancellationTokenSource.Token);
            }
            catch (OperationCanceledException) when (_cancellationTokenSource.IsCancellationRequested)
            {
                break;
            }
            catch (Exception)
            {
                // Any other failure shows the message, hides the ticker and stops polling; polling
                // resumes only when Company changes.
                _errorMessage = "An error occurred. Please try again later.";
                _visible = false;
                StateHasChanged();
                break;
            }
        }
    }
    
    private async Task RetrieveAlerts()
    {
        _alertSummaryBySubscription =
            await GarvolinGateway.RetrieveAlertSummaryBySubscription(Company, _currentAlertSubscriptions);
    }

    /// <summary>
    /// Cancels the shared token to end the loop; a failure while cancelling is logged, and the
    /// source is still disposed in finally.
    /// </summary>
    public void Dispose()
    {
        try
        {
            _cancellationTokenSource.Cancel();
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
