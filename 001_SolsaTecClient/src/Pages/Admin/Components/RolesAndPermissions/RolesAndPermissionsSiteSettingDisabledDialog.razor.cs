/*
 * Code-behind for a MudBlazor dialog that receives a permission as a parameter. On initialization
 * it removes the width cap, centres the dialog, lets a backdrop click close it and sets a close
 * icon. CloseDialog closes it on request.
 */
using SolsaTec.Shared.Models;
using MudBlazor;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Pages.Admin.Components.RolesAndPermissions
{
    [Authorize]
    public partial class RolesAndPermissionsSiteSettingDisabledDialog
    {
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        [Parameter] public PermissionsAdminPagePermission Permission { get; set; }

        protected override void OnInitialized()
        {
            MudDialog.Options.MaxWidth = MaxWidth.False;
            MudDialog.Options.BackdropClick = true;
            MudDialog.Options.Position = DialogPosition.Center;
            MudDialog.CloseIcon = Icons.Material.Filled.Close;
            // The options are changed in place and then applied again through SetOptions so the
            // dialog takes up the new settings.
            MudDialog.SetOptions(MudDialog.Options);
            base.OnInitialized();
        }

        private void CloseDialog()
        {
            MudDialog.Close();
        }
    }
}
