/*
 * Decides what the wrapper shows by asking the gateway for the user's brokerage status: each
 * parameter set sends the held passcode, and the returned status sets the flags that choose
 * between the passcode window, the enrollment prompt, the error panel and the child content.
 * Enrolling opens a signed enrollment page through a JavaScript helper, then re-queries the status
 * every minute until enrollment is no longer reported. Dispose cancels the shared token to end a
 * pending wait.
 */
using BIUsers.Authorization.Core.Jobs.JobsInfo;
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Extensions;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Shared;

namespace SolsaTec.Client.Shared.AldaLor;

using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

[Authorize]
public partial class SchwabEnrollment : IDisposable
{
    private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
    private bool _isEnrollmentNeeded = false;
    private bool _isOtpNeeded = false;
    private bool _isError = false;
    private string _otpCode = string.Empty;
    private string _errorDescription;
    /// <summary>
    /// Polling uses one-minute gaps and at most 60 checks; the counter is never reset, so every
    /// Enroll click during the component's life shares these 60 checks.
    /// </summary>
    private readonly TimeSpan _enrollmentChecksInterval = TimeSpan.FromMinutes(1);
    private const int MaxEnrollmentChecks = 60;
    private int _enrollmentChecks = 0;

    [Inject]
    private PartnerStatusCache PartnerStatusCache { get; set;}

    [Inject]
    private IGarvolinGateway GarvolinGateway { get; set; }

    [Inject]
    private ISchwabService SchwabService { get; set; }

    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string Company { get; set; }
    protected override async Task OnParametersSetAsync()
    {
        await RetrieveUserStatusAsync();
    }

    private async Task EnrollNowAsync()
    {
        SchwabEnrollmentDTO schwabEnrollmentDto = await this.SchwabService.RetrieveEnrollmentPage();

        if (schwabEnrollmentDto is null)
        {
            return;
        }

        await JsRuntime.InvokeAsync<bool>("SchwabApiFunctions.OpenWindow", schwabEnrollmentDto.EnrollmentUrl, schwabEnrollmentDto.SourceDataEncoded, schwabEnrollmentDto.DigitalSignatureEncoded, 630, 660);

        await CheckForEnrollmentSuccessIntervalsAsync();
    }

    private async Task RetrieveUserStatusAsync()
    {
        // This is also the Submit handler; a typed passcode is sent once and then cleared below,
        // so later polls and parameter updates send an empty one.
        UserStatusDTO userStatus = await this.GarvolinGateway.RetrieveUserStatus(Company, _otpCode);
        UserApiStatus userApiStatus = new UserApiStatus(userStatus.ErrorCode);
        _errorDescription = userStatus.ErrorDescription;
        // All three flags come from this one status, so a status that matches none of them clears
        // all three and the child content shows; clearing _isOtpNeeded also closes the bound
        // passcode window.
        _isError = userApiStatus.Equals(UserApiStatus.OtherError);
        _isOtpNeeded = userApiStatus.Equals(UserApiStatus.OtpNeeded);
        _isEnrollmentNeeded = userApiStatus.Equals(UserApiStatus.EnrollmentNeeded);
        _otpCode = "";
        StateHasChanged();
    }

    private async Task CheckForEnrollmentSuccessIntervalsAsync()
    {
        // The first check runs at once, and any status other than enrollment-needed ends polling,
        // including an error or a passcode request.
        while (!_cancellationTokenSource.IsCancellationRequested && _enrollmentChecks < MaxEnrollmentChecks)
        {
            _enrollmentChecks++; // Increment the check count
            await RetrieveUserStatusAsync();

            if (!_isEnrollmentNeeded)
            {
                break;
            }

            // Dispose cancels this token, which cuts the one-minute wait short.
            await Task.Delay(_enrollmentChecksInterval, _cancellationTokenSource.Token);
        }
    }

    private string _currentSubscription = "";
    private string _currentSubscriptionName = "";

    private void ClickHandler(string subscriptionClicked)
    {
        _currentSubscription = subscriptionClicked;
        _currentSubscriptionName = _currentSubscription.ToSplitCamelCaseString();
    }

    public void Dispose()
    {
        try
        {
            // Cancelling a source that is already disposed throws ObjectDisposedException, which
            // is logged here, so a repeated Dispose still reaches the finally block.
            _cancellationTokenSource.Cancel(); // Request cancellation
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        finally
        {
            _cancellationTokenSource?.Dispose(); // Dispose of the CancellationTokenSource
        }
    }
}
