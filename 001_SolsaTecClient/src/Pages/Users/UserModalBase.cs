/*
 * Shared base for user dialogs that edit a GARVOLINGridRow. Each time parameters arrive it builds
 * one SSOUsername entry per SSO type the partner cache reports as enabled, filled from the row's
 * stored usernames. It also resets a user's MFA after confirmation, then reports the updated row
 * through SubmitUserCallback. Closing is signalled to the parent through ModalVisibleChanged.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Models;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Client.Services;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Telerik.Blazor;

namespace SolsaTec.Client.Pages.Users;

public abstract class UserModalBase : ComponentBase
{
    /// <summary>
    /// Rebuilt on every OnParametersSet, which replaces any edits not yet sent back.
    /// </summary>
    protected List<SSOUsername> SsoUsernames = new();

    [Inject] protected IBIFSUserService UserService { get; set; } = null!;

    [Inject] protected IToastService ToastService { get; set; } = null!;
    
    [Inject] protected PartnerStatusCache PartnerStatusCache { get; set; } = null!;
    
    [Inject] protected IHttpFeatureFlagService HttpFeatureFlagService { get; set; } = null!;

    [CascadingParameter] public DialogFactory Dialogs { get; set; } = null!;

    [Inject] protected IBIFSUserService GarvolinUserService { get; set; } = null!;

    [Parameter] public GARVOLINGridRow UserModelItem { get; set; } = null!;

    [Parameter] public bool ModalVisible { get; set; }

    [Parameter] public EventCallback<bool> ModalVisibleChanged { get; set; }

    [Parameter] public EventCallback<GARVOLINGridRow> UserModelItemChanged { get; set; }

    [Parameter] public Action<GARVOLINGridRow> SubmitUserCallback { get; set; } = null!;

    protected bool IsSubmittingUser { get; set; }

    private bool _isResettingMfa;
    /// <summary>
    /// The setter re-renders each time, so the UI reflects the reset in progress without extra
    /// calls.
    /// </summary>
    protected bool IsResettingMfa
    {
        get => _isResettingMfa;
        private set
        {
            _isResettingMfa = value;
            StateHasChanged();
        }
    }

    protected override void OnParametersSet()
    {
        UserModelItem ??= new GARVOLINGridRow();

        // Map the usernames object to a list of usernames to make it easier to bind to the UI
        SsoUsernames = Enum.GetValues(typeof(BIFSSSOType))
            .OfType<BIFSSSOType>()
            .Distinct()
            .Where(IsSsoEnabled)
            .ToDictionary(ssoType => ssoType, ssoType => UserModelItem.Usernames
                ?.SingleOrDefault(username => username.SSOType == ssoType.ToString()))
            .Select(ssoTypeToUsernamePair => MapSsoUsername(ssoTypeToUsernamePair.Key, ssoTypeToUsernamePair.Value))
            .ToList();
    }

    private bool IsSsoEnabled(BIFSSSOType ssoType)
    {
        return PartnerStatusCache.IsSso(ssoType);
    }

    /// <summary>
    /// DiscountCommissions always gets HasRepCodes true, even with no stored codes. Codes are
    /// joined with commas, so ["A1","B2"] becomes "A1,B2".
    /// </summary>
    private static SSOUsername MapSsoUsername(BIFSSSOType ssoType, ExternalUsernameDTO? username)
    {
        return new SSOUsername
        {
            Type = ssoType,
            Username = username?.Username ?? string.Empty,
            HasRepCodes = username?.RepCodes != null || ssoType == BIFSSSOType.DiscountCommissions,
            RepCodes = username?.RepCodes != null ? string.Join(",", username.RepCodes) : string.Empty,
        };
    }

    private async Task ResetMfa()
    {
        // Returns at once if a reset is already running, so repeated clicks do nothing.
        if (IsResettingMfa || UserModelItem == null)
            return;

        IsResettingMfa = true;
        var success = await GarvolinUserService.ResetUserMfaAsync(UserModelItem.UserId.ToString());
        if (success)
        {
            UserModelItem.TwoFactorEnabled = false;
            // On success the row is rebuilt through a DTO that includes the current SSO entries,
            // and the new row is handed to the callback.
            var userDto = UserHelper.ConvertToDto(UserModelItem, SsoUsernames);
            SubmitUserCallback(new GARVOLINGridRow(userDto));
            IsResettingMfa = false;
            ToastService.ShowSuccess("MFA reset successfully.");
        }
        else
        {
            IsResettingMfa = false;
            ToastService.ShowError("MFA reset failed.");
        }
    }

    protected async Task ConfirmResetMfa()
    {
        // The reset only runs if the user accepts the confirmation dialog.
        if (await Dialogs.ConfirmAsync("Are you sure you want to reset the user's MFA?", "Reset User MFA"))
        {
            await ResetMfa();
        }
    }

    protected virtual async Task CloseModal()
    {
        // Sends false to the parent's two-way binding; the parent decides whether the modal
        // actually closes.
        await ModalVisibleChanged.InvokeAsync(false);
    }
}
