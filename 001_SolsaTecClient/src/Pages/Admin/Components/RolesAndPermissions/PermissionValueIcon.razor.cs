/*
 * Shows whether one permission is granted to one role and builds alert text when users are
 * excluded from it. Each time parameters are set, it finds the role in Permission.Roles whose Id
 * equals PermissionRole cast to int. A found role means allowed, and that role's ExcludedUsers
 * count picks the alert text.
 */
using System;
using System.Linq;
using SolsaTec.Shared.Enums;
using SolsaTec.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Pages.Admin.Components.RolesAndPermissions;

[Authorize]
public partial class PermissionValueIcon : ComponentBase
{
    [Parameter]
    public PermissionRole PermissionRole { get; set; }

    [Parameter]
    public string RoleName { get; set; }

    [Parameter]
    public PermissionsAdminPagePermission Permission { get; set; }

    private bool _permissionAllowed;
    private string _alert;

    protected override void OnParametersSet()
    {
        var role = Permission.Roles.FirstOrDefault(r => r.Id == (int)PermissionRole);
        _permissionAllowed = role != null;
        _alert = GetExceptionAlertText(role);
    }

    protected override async void OnInitialized()
    {
        await base.OnInitializedAsync();
    }

    private string GetPermissionIconTitle(string action)
    {
        return $"{Permission.DisplayName} {action} for {RoleName}";
    }

    private string GetExceptionAlertText(PermissionsAdminPagePermissionRole role)
    {
        // A null role makes both comparisons false, so an absent role and one with zero exclusions
        // both give an empty string; 3 exclusions gives the plural message.
        if (role?.ExcludedUsers > 1)
        {
            return $"This permission is active, but {role.ExcludedUsers} users have been excluded. Click View/Edit to manage users.";
        }

        if (role?.ExcludedUsers == 1)
        {
            return $"This permission is active, but 1 user has been excluded. Click View/Edit to manage users.";
        }

        return string.Empty;
    }
}
