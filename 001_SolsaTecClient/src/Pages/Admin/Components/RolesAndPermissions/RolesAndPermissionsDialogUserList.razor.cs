/*
 * Shows a named list of permission users in a MudBlazor table, with a disclaimer tooltip and a set
 * of selected rows.
 */
using System.Collections.Generic;
using SolsaTec.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace SolsaTec.Client.Pages.Admin.Components.RolesAndPermissions;

[Authorize]
public partial class RolesAndPermissionsDialogUserList
{
    [Parameter]
    public string ListName { get; set; }
    [Parameter]
    public List<PermissionsDetailUser> UserList { get; set; }
    [Parameter]
    public string DisclaimerTooltip { get; set; } = string.Empty;
    public HashSet<PermissionsDetailUser> _selectedItems = new();
    public MudTable<PermissionsDetailUser> usersTable;

    /// <summary>
    /// The page number arrives one-based, and NavigateTo takes a zero-based index, so page 1 goes
    /// to index 0.
    /// </summary>
    private void PageChanged(int i)
    {
        usersTable.NavigateTo(i - 1);
    }
}
