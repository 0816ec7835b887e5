/*
 * An authorized page that keeps dialog visibility flags and the row being edited. It forwards new
 * rows from the add modal to the grid's AddUser and edited rows to its UpdateUserGrid.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Models;
using Blazored.Toast.Services;
using BIPermissions.Models;
using SolsaTec.Client.Services;
using NodaTime;
using Telerik.Blazor.Components;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using BIUsers.Authorization.Blazor;
using SolsaTec.Client.Extensions;
using SolsaTec.Client.Components;

namespace SolsaTec.Client.Pages.Users
{
    [Authorize]
    public partial class GARVOLINUserManagementPage : ComponentBase
    {
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private HttpClient Http { get; set; }
        [Inject] private IBIFSUserService UserService { get; set; }

        /// <summary>
        /// Starts true, so the grid counts as loading until something clears this flag.
        /// </summary>
        private bool _isGridLoading = true;

        private bool _editDialogVisible = false;
        private bool _addDialogVisible = false;
        private GARVOLINGridRow? _currentEditUser;
        private ConfirmDialog _confirm;
        private int _currentEditUserIndex = -1;

        /// <summary>
        /// Both forwarding methods call this reference directly, so it must be assigned before
        /// either runs or they throw a NullReferenceException.
        /// </summary>
        UserGrid _userGrid;

        private void AddNewUserToGrid(GARVOLINGridRow newUser)
        {
            _userGrid.AddUser(newUser);
        }

        private void UpdateUserInGrid(GARVOLINGridRow user)
        {
            _userGrid.UpdateUserGrid(user);
        }
    }
}
