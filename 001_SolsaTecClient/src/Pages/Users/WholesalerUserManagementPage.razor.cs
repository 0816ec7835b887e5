/*
 * Builds a Telerik-based user management page by writing its render tree in code. The page has a
 * grid of users with sorting, filter-row inputs, paging and an expandable detail row linking
 * agents and associates, plus modal windows for adding, editing and inviting users.
 * OnInitializedAsync loads users from the injected wholesaler user service, wraps each in a
 * GridRow with a primary role computed for the configured wholesaler, then builds the role
 * drop-down items after permission-based exclusions. Public handlers are called back from the
 * per-row UserManagementActions component. Each confirms, calls the service, then patches the
 * shared _userData collection in place and shows a toast. Dialog visibility flags, button
 * enabled/text pairs, _editItem and the per-column sort fields are page state: handlers write them
 * and the render methods read them on the next render.
 */
using BIApiGateway.DTO;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Components;
using SolsaTec.Client.Extensions;
using SolsaTec.Client.Models;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.Grids;
using SolsaTec.Shared;
using SolsaTec.Shared.Enums;
using SolsaTec.Shared.Services;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FeatureManagement;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Net;
using MoreLinq;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;


namespace SolsaTec.Client.Pages.Users
{
    /// <summary>
    /// Requires an authorized user at the page level; BuildRenderTree further gates the visible
    /// content on the WholesalerUserManager application role through BIAuthorizeView.
    /// </summary>
    [Authorize]
    public class WholesalerUserManagementPage : ComponentBase
    {
        /// <summary>
        /// Shown after "Invite " in the invite window title; InviteHandler sets it only when the
        /// chosen row has no primary email.
        /// </summary>
        private string _fullNameOfInvitee;
        /// <summary>
        /// Display-name form of the role picked in the edit dialog, comparable with
        /// GridRow.PrimaryRole. UpdateUserHandler derives it from _editDialogBoundValue, and
        /// CancelEditBox clears it.
        /// </summary>
        private string _editDialogDropDownSelection;
        /// <summary>
        /// Two-way bound to the role drop-down; nullable because the drop-down is typed on
        /// WholesalerRole?. EditHandler seeds it from the row's current role.
        /// </summary>
        private WholesalerRole? _editDialogBoundValue;
        private int _editDialogDropDownSelectionInt;
        /// <summary>
        /// Username as it was when the edit dialog opened. UpdateUserHandler compares it, ignoring
        /// case, with the edited value to decide whether anything changed.
        /// </summary>
        private string _editDialogOriginalUsername;
        private UserInviteStatusDTO _userInviteStatus { get; set; }
        private bool _editDialogVisible;
        private bool _addDialogVisible;
        private bool _inviteDialogVisible;
        /// <summary>
        /// Drives the modal "Loading..." window; true only while OnInitializedAsync awaits the user
        /// list.
        /// </summary>
        private bool _loadingGrid;
        /// <summary>
        /// The edit and create buttons each pair an enabled flag with a label. Handlers disable the
        /// button and show "Updating" while a call is in flight, and error paths restore them so
        /// the user can retry.
        /// </summary>
        private bool _editButtonEnabled;
        private string _editButtonText;
        private bool _createButtonEnabled;
        private string _createButtonText;
        /// <summary>
        /// Working copy the edit and invite forms bind to. EditHandler sets it to a clone of the
        /// grid row, and InviteHandler to a fresh row, so typing in a dialog does not change the
        /// grid until a successful response replaces the row.
        /// </summary>
        private GridRow _editItem;
        /// <summary>
        /// Display name assigned as PrimaryRole to every user created through the add dialog.
        /// </summary>
        private string _defaultNewUserRole = EnumExtensions.GetDisplayName(WholesalerRole.AGENT);
        /// <summary>
        /// Cascaded into every Action cell under the name isWholesalerProcessingInvite; true while
        /// a direct invite or reinvite is awaiting the service.
        /// </summary>
        public bool _isProcessingInvite { get; set; }
        [Inject]
        private AuthorizationHelper AuthHelper { get; set; }
        [Inject]
        private IFeatureManager FeatureManager { get; set; }

        [Inject] private IUserInviteStatusService userInviteStatusService { get; set; }
        [Inject] IGetPrimaryRoleService GetPrimaryRoleService { get; set; }
        [Inject] IClientConfigurationService ClientConfigurationService { get; set; }

        /// <summary>
        /// confirmation dialog (not telerik probably shouldn't be replaced)
        /// </summary>
        ConfirmDialog _confirm;
        /// <summary>
        /// Captured by RenderAuthorizedContent on each render; AddAgentAssociateHandler awaits its
        /// Show result.
        /// </summary>
        AddAssociateUserModal _addAssociateUserModal;

        private TelerikTextBox _firstNameTextBox;
        private TelerikTextBox _lastNameTextBox;
        private TelerikTextBox _primaryEmailTextBox;
        private TelerikTextBox _usernameTextBox;
        private TelerikTextBox _userEmailBox;
        /// <summary>
        /// Bound as the grid's Data. Handlers add, remove and replace elements in place instead of
        /// reloading, so the grid updates through the collection's change notifications.
        /// </summary>
        private ObservableCollection<GridRow> _userData;
        [Inject]
        private IToastService ToastService { get; set; }
        [Inject] HttpClient Http { get; set; }
        [Inject] IWholesalerUserService userService { get; set; }
        /// <summary>
        /// Captured grid instance; CancelExpand reads and rewrites its state to collapse rows.
        /// </summary>
        TelerikGrid<GridRow> _gridRef;

        /// <summary>
        /// Model for the add form; OpenAddUserDialog replaces it so each opening starts with empty
        /// fields.
        /// </summary>
        private CreateUserModel _newUserToAdd;
        /// <summary>
        /// Sort direction shown by each column's SortHeader; null means the column is not sorted.
        /// OnStateChangedHandler and OnGridStateInitHandler keep these in step with the grid's sort
        /// descriptors.
        /// </summary>
        private ListSortDirection? _firstNameSortState;
        private ListSortDirection? _lastNameSortState;
        private ListSortDirection? _primaryEmailSortState;
        private ListSortDirection? _userNameSortState;
        private ListSortDirection? _roleSortState;
        private ListSortDirection? _termsAcceptedSortState;

        /// <summary>
        /// Maps a grid column's member name to a setter for the matching sort field, so a
        /// SortDescriptor.Member can be routed to the right field without a switch.
        /// </summary>
        private Dictionary<string, Action<ListSortDirection?>> _propertySortStateLookup;
        /// <summary>
        /// Roles left out of the edit drop-down; InitializeRoleExclusions fills it before
        /// OnInitializedAsync builds _roleSettingItems.
        /// </summary>
        private List<WholesalerRole?> _roleSettingExclusions = new List<WholesalerRole?>();
        /// <summary>
        /// Data source for the edit dialog's role drop-down, holding the enum value with its
        /// display text.
        /// </summary>
        private List<RoleSettingItem> _roleSettingItems = new List<RoleSettingItem>();

        /// <summary>
        /// Emitted as raw markup at the top of the page. The no-children rule hides the hierarchy
        /// cell's contents, the expand control, on rows that OnRowRenderHandler tags with that
        /// class. The other classes are used by the render methods below.
        /// </summary>
        private const string PageStyle = @"<style type=""text/css"">
    .new-mail .k-icon {
        font-size: inherit;
    }

    .ml20 {
        margin-left: 20px;
    }

    .ml10 {
        margin-left: 10px;
    }

    .ml8 {
        margin-left: 8px;
    }

    .mr4 {
        margin-right: 4px;
    }

    .addRecordField {
        margin-left: 15px;
        width: 260px;
    }

    .mt6 {
        margin-top: 6px;
    }

    .editSpan {
        text-align: left;
        margin-left: 20px;
        display: inline-block;
    }

    .validation-errors {
        text-align: left;
        display: inline-block;
    }

    .k-grid tr.no-children td.k-hierarchy-cell * {
        display: none;
    }

    .k-column-title {
        white-space: normal;
    }

    .k-animation-container.telerik-blazor {
        width: 200px !important;
    }
    
    .edit-user-form-content label {
        width: 80px;
    }
    
    .edit-user-input {
        display: flex;
        flex-direction: row;
    }
    
    .edit-user-dropdown {
        border-color: #ced4da;
        margin-left:  15px;
    }
</style>
";

        public WholesalerUserManagementPage()
        {
            // Built in the constructor because the lambdas assign instance fields, which a field
            // initializer cannot reference. Every member name that can appear in a sort descriptor
            // must have an entry here, or the lookup in OnStateChangedHandler throws
            // KeyNotFoundException.
            _propertySortStateLookup = new()
            {
                { nameof(GridRow.FirstName), sort => _firstNameSortState = sort },
                { nameof(GridRow.LastName), sort => _lastNameSortState = sort },
                { nameof(GridRow.PrimaryEmail), sort => _primaryEmailSortState = sort },
                { nameof(GridRow.UserName), sort => _userNameSortState = sort },
                { nameof(GridRow.PrimaryRole), sort => _roleSortState = sort },
                { nameof(GridRow.TermsAccepted), sort => _termsAcceptedSortState = sort }
            };
        }

        /// <summary>
        /// Resets the dialog flags and shows the loading window before the first await, so the
        /// initial render shows "Loading..." instead of an empty grid.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _editDialogVisible = false;
            _inviteDialogVisible = false;
            _loadingGrid = true;

            var uList = await userService.GetUsersAsync();
            // Each user DTO becomes a grid row paired with its primary role, which GetPrimaryRole
            // derives from the user's role list for the wholesaler in the client configuration.
            _userData = new ObservableCollection<GridRow>(uList.Select(x => new GridRow(x, GetPrimaryRoleService.GetPrimaryRole(ClientConfigurationService.ClientConfiguration.WholesalerId, x.Roles))));

            // The loading window is hidden once rows exist; role exclusions are resolved
            // afterwards and do not block the grid.
            _loadingGrid = false;

            // Must finish before the enumeration below, which filters on the exclusions it adds.
            await InitializeRoleExclusions();

            // Enum.GetValues yields the values in ascending numeric order. For example, a user
            // without ApprovalAgentCreate gets both BB_SUPERADMIN and WHOLESALEADMIN excluded, and
            // the drop-down lists every other WholesalerRole with its display name.
            Enum.GetValues(typeof(WholesalerRole))
                    .OfType<WholesalerRole>()
                    .Where(x => !_roleSettingExclusions.Contains(x))
                    .ToList()
                    .ForEach(x => _roleSettingItems.Add(new RoleSettingItem { RoleValue = x, RoleText = EnumExtensions.GetDisplayName(x) }));
        }

        /// <summary>
        /// Checks in priority order: an in-flight invite wins. Otherwise a row that already has any
        /// role is offered "Reinvite". For example, a row with roles and ProcessingInvitation true
        /// shows "Processing".
        /// </summary>
        public string GetInviteButtonText(GridRow item)
        {
            if (item.ProcessingInvitation)
                return "Processing";
            if (UserHasRoles(item))
                return "Reinvite";
            return "Invite";
        }

        public string GetRemoveButtonText(GridRow item)
        {
            if (item.ProcessingRemove)
                return "Removing";
            return "Remove";
        }

        /// <summary>
        /// Label switches to "Processing" while the associate flag on the row is set.
        /// </summary>
        public string GetAddAssociateUserButtonText(GridRow item)
        {
            if (item.ProcessingAddAssocateUser)
                return "Processing";
            return "Add Associate";
        }

        /// <summary>
        /// Runs only on a valid submit of the add form. The request row carries names, email and
        /// the default role, but the grid row is rebuilt from the returned DTO so server-assigned
        /// ids and roles are shown.
        /// </summary>
        private async Task CreateHandler()
        {
            GridRow userToCreate = new GridRow()
            {
                FirstName = _newUserToAdd.FirstName,
                LastName = _newUserToAdd.LastName,
                PrimaryEmail = _newUserToAdd.PrimaryEmail,
                PrimaryRole = _defaultNewUserRole
            };

            // Disabled before the await so a second click cannot submit the same user twice.
            _createButtonEnabled = false;
            _createButtonText = "Updating";

            UserManagementUserDTO createdUser = await userService.CreateNewUserAsync(userToCreate);

            if (createdUser is not null)
            {
                // Primary role is recomputed from the roles the server returned, not copied from
                // _defaultNewUserRole.
                GridRow createdUserGridRow = new GridRow(createdUser,
                    GetPrimaryRoleService.GetPrimaryRole(ClientConfigurationService.ClientConfiguration.WholesalerId, createdUser.Roles.ToList()));

                // Closes the dialog and appends the new row; the open form's model stays until
                // OpenAddUserDialog replaces it.
                CancelAddBox();
                StateHasChanged();
                _userData.Add(createdUserGridRow);
                ToastService.ShowSuccess("User successfully added.");
            }
            else
            {
                ToastService.ShowError("Error adding new user.");
                _createButtonEnabled = true;
                // Restores the label OpenAddUserDialog sets, since "Updating" was shown during the
                // call.
                _createButtonText = "Invite";
            }
        }

        /// <summary>
        /// Runs on submit of the edit form. It normalizes the inputs, exits early when nothing
        /// changed, blocks role changes on users who still have associates, then calls the
        /// associate or regular update endpoint and leaves the outcome to HandleEditUserResponse.
        /// </summary>
        private async Task UpdateUserHandler()
        {
            _editButtonEnabled = false;
            _editButtonText = "Updating";

            // Trimmed before comparing, so " jsmith " against an original "JSmith" counts as
            // unchanged; the null-conditional keeps a null username null.
            _editItem.UserName = _editItem.UserName?.Trim();
            // Enum member name first, then display name, so the value is in the same form as
            // PrimaryRole. For example, a bound AGENT becomes whatever display name the translator
            // gives "AGENT".
            _editDialogDropDownSelection = WholesalerRoleStringTranslate.ConvertEnumNameToDisplayName(Enum.GetName(typeof(WholesalerRole), _editDialogBoundValue));

            // If role and username are unchanged, nothing to do
            if (_editDialogDropDownSelection == _editItem.PrimaryRole
                && string.Equals(_editItem.UserName, _editDialogOriginalUsername, StringComparison.OrdinalIgnoreCase))
            {
                // Nothing changed, so the dialog closes without calling the service.
                CancelEditBox();
                return;
            }

            // Only a role change is blocked by existing associates; a username-only edit still
            // goes through.
            if (_editDialogDropDownSelection != _editItem.PrimaryRole)
            {
                if (_editItem.AssociateUsers is not null && _editItem.AssociateUsers.Count > 0)
                {
                    EditDialogError("All associates for this user must be removed before changing role.");
                    return;
                }
            }

            // Associate rows use the associate endpoint. Both calls receive the edited clone and
            // the display-name role.
            HttpResponseMessage editUserResponse = UserIsAssociate(_editItem)
                ? await userService.UpdateAssociateUserAsync(_editItem, _editDialogDropDownSelection)
                : await userService.UpdateUserAsync(_editItem, _editDialogDropDownSelection);

            HandleEditUserResponse(editUserResponse);
        }

        /// <summary>
        /// A null response is treated like a non-success status. Success updates the grid, 409
        /// Conflict reports a taken username, and any other status shows the generic error with the
        /// dialog left open.
        /// </summary>
        private void HandleEditUserResponse(HttpResponseMessage response)
        {
            if (response is null)
            {
                EditDialogError("Error updating user.");
                return;
            }

            if (response.IsSuccessStatusCode)
            {
                // The chosen role is written onto the clone before it replaces the grid row, so
                // the Role column updates without a reload; the trimmed username travels with it.
                _editItem.PrimaryRole = _editDialogDropDownSelection;
                CancelEditBox();
                StateHasChanged();
                // Replaces the row matched by UserId or ContactId with the edited clone.
                UpdateRowItem(_editItem);
                ToastService.ShowSuccess("User successfully updated.");
                return;
            }

            if (response.StatusCode == HttpStatusCode.Conflict)
            {
                EditDialogError("Username already in use for another user.");
                return;
            }

            EditDialogError("Error updating user.");
        }

        /// <summary>
        /// Leaves the edit dialog open and re-enables its button with the "Update" label, so the
        /// user can correct the input and resubmit.
        /// </summary>
        private void EditDialogError(string message)
        {
            ToastService.ShowError(message);
            _editButtonEnabled = true;
            _editButtonText = "Update";
        }

        /// <summary>
        /// Fresh model plus enabled "Invite" button each time the toolbar button is clicked.
        /// </summary>
        private void OpenAddUserDialog()
        {
            _newUserToAdd = new CreateUserModel();
            _addDialogVisible = true;
            _createButtonEnabled = true;
            _createButtonText = "Invite";
        }

        private void CancelInviteDialogHandler()
        {
            _inviteDialogVisible = false;
        }

        private void CancelAddBox()
        {
            _addDialogVisible = false;
        }

        /// <summary>
        /// Clears the role selection and original username so the next EditHandler starts fresh;
        /// _editItem is left as is until then.
        /// </summary>
        private void CancelEditBox()
        {
            _editDialogVisible = false;
            _editDialogDropDownSelection = null;
            _editDialogOriginalUsername = null;
        }
        /// <summary>
        /// The update button is usable only when no call is in flight and the form currently
        /// validates.
        /// </summary>
        private bool EditButtonEnabled(bool isFormValid)
        {
            return _editButtonEnabled && isFormValid;
        }

        /// <summary>
        /// Works on a clone so cancelling the dialog discards every change; the original row is
        /// replaced only after a successful update.
        /// </summary>
        public void EditHandler(GridRow item)
        {
            _editItem = item.Clone();
            _editDialogVisible = true;
            _editButtonEnabled = true;
            _editButtonText = "Update";

            // Display name, then enum member name, then the parsed enum value as an int.
            // PrimaryRole must translate to a WholesalerRole member name, or Enum.Parse throws
            // ArgumentException.
            _editDialogDropDownSelectionInt = (int)Enum.Parse(typeof(WholesalerRole), WholesalerRoleStringTranslate.ConvertDisplayNameToEnumName(_editItem.PrimaryRole));

            // Same parse as above, stored as the drop-down's initial value.
            _editDialogBoundValue = (WholesalerRole)Enum.Parse(typeof(WholesalerRole), WholesalerRoleStringTranslate.ConvertDisplayNameToEnumName(_editItem.PrimaryRole));

            _editDialogOriginalUsername = _editItem.UserName;

            StateHasChanged();
        }

        /// <summary>
        /// Guards run in order: a blank username, then existing associates, then the user's
        /// confirmation. Only then is the row flagged as removing and the service called with
        /// UserId parsed as a Guid, which throws FormatException if UserId is not in Guid form.
        /// </summary>
        public async Task RemoveHandler(GridRow item)
        {
            if (string.IsNullOrEmpty(item.UserName))
            {
                ToastService.ShowError("Username cannot be blank.");
                return;
            }

            if (item.AssociateUsers is not null && item.AssociateUsers.Count > 0)
            {
                ToastService.ShowError("All associates for this user must be removed before removing user.");
                return;
            }

            var userout = await _confirm.Show("Remove user?");
            if (!userout)
            {
                return;
            }

            item.ProcessingRemove = true;
            StateHasChanged();

            // Computed once because it picks the endpoint and, after success, whether the parent's
            // associate list must be updated.
            bool userIsAssociate = UserIsAssociate(item);
            bool deleteResponse = userIsAssociate
                ? await userService.RemoveAssociateUserAsync(new Guid(item.UserId))
                : await userService.RemoveUserAsync(new Guid(item.UserId));

            if (deleteResponse)
            {
                // Removing an associate also drops it from its agent's AssociateUsers, so the
                // agent's detail list and RowHasDetail reflect the change.
                if (userIsAssociate)
                    RemoveAssociateFromSupportedUserAssociateList(item);

                // Removed by reference; item is the instance the grid supplied from _userData.
                _userData.Remove(item);
                ToastService.ShowSuccess($"User {item.FirstName} {item.LastName} successfully removed.");
            }
            else
            {
                ToastService.ShowError("Error removing " + item.FirstName + " " + item.LastName + ".");
            }

            // Reset on both paths; on success it only affects the detached instance.
            item.ProcessingRemove = false;
        }

        /// <summary>
        /// Finds the parent row by case-insensitive UserId. SingleOrDefault throws if two rows
        /// share that id, and Remove on a missing key just returns false.
        /// </summary>
        private void RemoveAssociateFromSupportedUserAssociateList(GridRow associateUserRow)
        {
            // find supported user row
            GridRow _supportedUserRow = _userData.SingleOrDefault(u =>
                u.UserId is not null && u.UserId.Equals(associateUserRow.SupportedUser_UserId, StringComparison.OrdinalIgnoreCase));

            if (_supportedUserRow is not null)
            {
                // remove the user from supported user's associates list
                _supportedUserRow.AssociateUsers.Remove(associateUserRow.UserId);
            }
        }

        /// <summary>
        /// Confirms, flags both the row and the page-wide invite state, then calls the associate or
        /// regular invite endpoint.
        /// </summary>
        public async Task ReinviteHandler(GridRow item)
        {
            var userout = await _confirm.Show("Reinvite user?");
            if (!userout)
            {
                return;
            }


            item.ProcessingInvitation = true;
            _isProcessingInvite = true;
            StateHasChanged();

            UserManagementUserDTO invitedUser = UserIsAssociate(item)
                ? await userService.InviteAssociateUserAsync(item)
                : await userService.InviteUserAsync(item, true);

            if (invitedUser is not null)
            {
                // On success the row is replaced by a new instance built from the returned DTO.
                UpdateRowItem(invitedUser);
                ToastService.ShowSuccess("User successfully reinvited.");
            }
            else
            {
                ToastService.ShowError("Error reinviting user.");
            }

            // Resets the flag on the instance passed in, which after a success is no longer the
            // one in _userData.
            item.ProcessingInvitation = false;
            _isProcessingInvite = false;
            StateHasChanged();
        }

        /// <summary>
        /// Submit handler of the invite window, used for rows that had no email. _editItem is the
        /// fresh row InviteHandler built, holding only the names and ContactId.
        /// </summary>
        private async Task SendInviteHandler()
        {
            _inviteDialogVisible = false;

            // IndexOf relies on GridRow equality; -1 means _editItem is not an element of the
            // collection, and the processing flag is then skipped both here and after the call.
            var rowIndex = _userData.IndexOf(_editItem);
            if (rowIndex != -1)
            {
                _userData[rowIndex].ProcessingInvitation = true;
            }
            StateHasChanged();

            // Reads the captured text box's current Value and trims it before sending.
            _editItem.PrimaryEmail = _userEmailBox.Value.Trim();
            UserManagementUserDTO userManagementUserDTO = await userService.InviteUserAsync(_editItem, false);

            if (userManagementUserDTO is not null)
            {
                // The fresh row has only ContactId to match on, so UpdateRowItem finds the
                // original row through it and replaces it with the invited user.
                UpdateRowItem(userManagementUserDTO);
                ToastService.ShowSuccess("User successfully invited.");
            }
            else
            {
                ToastService.ShowError("Error inviting user.");
            }
            if (rowIndex != -1)
            {
                _userData[rowIndex].ProcessingInvitation = false;
            }

        }

        /// <summary>
        /// Rebuilds a grid row from a service DTO, recomputing the primary role as
        /// OnInitializedAsync does, then replaces the matching row.
        /// </summary>
        private void UpdateRowItem(UserManagementUserDTO userManagementUserDTO)
        {
            var newItem = new GridRow(
                userManagementUserDTO,
                GetPrimaryRoleService.GetPrimaryRole(ClientConfigurationService.ClientConfiguration.WholesalerId, userManagementUserDTO.Roles.ToList()));

            UpdateRowItem(newItem);
        }

        /// <summary>
        /// Matches the first row whose UserId equals the new one, or whose ContactId is non-empty
        /// and equal. Guid.Empty is excluded so rows without a contact do not all match. For
        /// example, a row with UserId null and ContactId X is replaced by an invited user carrying
        /// ContactId X. With no match, nothing is added.
        /// </summary>
        private void UpdateRowItem(GridRow newItem)
        {
            GridRow existingItem = _userData.FirstOrDefault(u =>
                u.UserId == newItem.UserId || (u.ContactId != Guid.Empty && u.ContactId == newItem.ContactId));

            if (existingItem is not null)
            {
                int rowIndex = _userData.IndexOf(existingItem);
                // Index assignment raises a Replace notification, which the bound grid picks up.
                _userData[rowIndex] = newItem;
            }
        }

        /// <summary>
        /// Confirms first. A row without a primary email opens the invite window to collect one;
        /// otherwise the invite is sent at once with the row's existing email.
        /// </summary>
        public async Task InviteHandler(GridRow item)
        {
            var userout = await _confirm.Show("Invite user?");
            if (!userout)
            {
                return;
            }


            if (string.IsNullOrEmpty(item.PrimaryEmail))
            {
                // Only the names and ContactId are carried over, so the invite form starts with an
                // empty email.
                _editItem = new GridRow();
                _editItem.FirstName = item.FirstName;
                _editItem.LastName = item.LastName;
                _editItem.ContactId = item.ContactId;
                _fullNameOfInvitee = item.FirstName + " " + item.LastName;
                _inviteDialogVisible = true;
                StateHasChanged();
            }
            else
            {
                item.ProcessingInvitation = true;
                _isProcessingInvite = true;
                StateHasChanged();

                // Direct path: the row's existing email is used unchanged.
                UserManagementUserDTO userManagementUserDTO = await userService.InviteUserAsync(item, true);

                if (userManagementUserDTO is not null)
                {
                    UpdateRowItem(userManagementUserDTO);
                    ToastService.ShowSuccess("User successfully invited.");
                }
                else
                {
                    ToastService.ShowError("Error inviting user.");
                }

                item.ProcessingInvitation = false;
                _isProcessingInvite = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// The parent label is fixed to "Agent". The modal returns the created user DTO, or null
        /// when nothing was created, and that result is handed to HandleAssociateUserAdded.
        /// </summary>
        public async Task AddAgentAssociateHandler(GridRow row)
        {
            string parentFullName = $"{row.FirstName} {row.LastName}";
            string parentRole = "Agent";

            UserManagementUserDTO userManagementUserDTO = await _addAssociateUserModal.Show("Agent Associate", row.UserId, parentFullName, parentRole);

            HandleAssociateUserAdded(userManagementUserDTO, parentFullName, parentRole);
        }

        /// <summary>
        /// On a created user, the DTO is given the parent's full name before the row is built, so
        /// the detail template can show "Agent: &lt;name&gt;". The row is then added to the grid
        /// and linked into its parent's associate list.
        /// </summary>
        private void HandleAssociateUserAdded(UserManagementUserDTO newUser, string parentFullName, string parentRole)
        {
            if (newUser is not null)
            {
                newUser.SupportedUser_FullName = parentFullName;

                GridRow associateUserRow = new GridRow(
                    newUser,
                    GetPrimaryRoleService.GetPrimaryRole(ClientConfigurationService.ClientConfiguration.WholesalerId, newUser.Roles.ToList()));

                // The associate row is added before the parent lookup.
                _userData.Add(associateUserRow);
                AddAssociateUserToSupportedUserAssociatesList(associateUserRow, parentFullName, parentRole);

                StateHasChanged();
                ToastService.ShowSuccess("User successfully added.");
            }
            else
            {
                ToastService.ShowError("Error adding new user.");
            }
        }

        /// <summary>
        /// Links the associate into the parent row's AssociateUsers under the associate's UserId
        /// with the full name as value. The indexer overwrites an existing key instead of throwing.
        /// </summary>
        private void AddAssociateUserToSupportedUserAssociatesList(GridRow associateUserRow, string parentFullName, string parentRole)
        {
            GridRow _supportedUserRow = _userData.SingleOrDefault(u =>
                u.UserId is not null && u.UserId.Equals(associateUserRow.SupportedUser_UserId, StringComparison.OrdinalIgnoreCase));

            if (_supportedUserRow is not null)
            {
                _supportedUserRow.AssociateUsers[associateUserRow.UserId] = associateUserRow.FirstName + " " + associateUserRow.LastName;
            }
            else
            {
                ToastService.ShowError($"{parentRole} {parentFullName} no longer exists.");
            }
        }

        /// <summary>
        /// A null or empty role list counts as no roles; GetInviteButtonText uses this to pick
        /// "Invite" over "Reinvite".
        /// </summary>
        public bool UserHasRoles(GridRow item)
        {
            return item.Roles?.Any() == true;
        }

        /// <summary>
        /// Exact, case-insensitive match on the role name "Agent".
        /// </summary>
        public bool UserIsAgent(GridRow item)
        {
            return item.Roles?.Any(x => x.Equals("Agent", StringComparison.OrdinalIgnoreCase)) == true;
        }

        /// <summary>
        /// True when any role contains "Associate" in any case, other than the two blanket names.
        /// For example, ["Agent Associate"] gives true, ["ALL-Associates"] gives false and
        /// ["Agent","_all-associates"] gives false.
        /// </summary>
        private bool UserIsAssociate(GridRow item)
        {
            return item.Roles?.Any(x => !x.Equals("ALL-Associates", StringComparison.OrdinalIgnoreCase)
                && !x.Equals("_ALL-Associates", StringComparison.OrdinalIgnoreCase)
                && x.Contains("Associate", StringComparison.OrdinalIgnoreCase)) == true;
        }

        /// <summary>
        /// Awaits the permission check, so OnInitializedAsync must finish this before building the
        /// drop-down items.
        /// </summary>
        private async Task InitializeRoleExclusions()
        {
            // Without ApprovalAgentCreate, BB_SUPERADMIN cannot be chosen in the edit dialog.
            var hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ApprovalAgentCreate);

            if (!hasPermission)
            {
                _roleSettingExclusions.Add(WholesalerRole.BB_SUPERADMIN);
            }

            _roleSettingExclusions.Add(WholesalerRole.WHOLESALEADMIN); // never available to be set
        }

        /// <summary>
        /// Sets the grid's initial sort to Last Name ascending, and mirrors it into
        /// _lastNameSortState so that header shows its arrow from the start.
        /// </summary>
        Func<GridStateEventArgs<GridRow>, Task> OnGridStateInitHandler => (args) =>
        {
            var state = new GridState<GridRow>
            {
                SortDescriptors = new List<SortDescriptor>()
                {
                    new SortDescriptor(nameof(GridRow.LastName), ListSortDirection.Ascending)
                }
            };
            args.GridState = state;

            _lastNameSortState = ListSortDirection.Ascending;

            return Task.CompletedTask;
        };

        /// <summary>
        /// Tags rows without detail with the no-children class, which PageStyle uses to hide their
        /// expand control.
        /// </summary>
        private async void OnRowRenderHandler(GridRowRenderEventArgs args)
        {
            GridRow row = args.Item as GridRow;
            args.Class = RowHasDetail(row) ? "" : "no-children";
        }

        /// <summary>
        /// A click on a row without detail suppresses its render and collapses any expanded rows;
        /// rows with detail are left alone.
        /// </summary>
        private async Task OnRowClickHandler(GridRowClickEventArgs args)
        {
            GridRow row = args.Item as GridRow;
            bool shouldRender = RowHasDetail(row);
            args.ShouldRender = shouldRender;
            await CancelExpand(!shouldRender);
        }

        /// <summary>
        /// Same rule as a row click: rows without detail cannot stay expanded.
        /// </summary>
        private async Task OnRowExpandHandler(GridRowExpandEventArgs args)
        {
            GridRow user = args.Item as GridRow;
            bool shouldRender = RowHasDetail(user);
            args.ShouldRender = shouldRender;
            await CancelExpand(!shouldRender);
        }

        /// <summary>
        /// Clears every expanded item, not only the clicked one, then writes the state back to the
        /// grid.
        /// </summary>
        private async Task CancelExpand(bool cancelExpand)
        {
            if (cancelExpand)
            {
                var state = _gridRef.GetState();
                state.ExpandedItems.Clear();
                await _gridRef.SetState(state);
            }
        }

        /// <summary>
        /// Associate rows, which have a parent id, and agents with at least one associate have
        /// detail. An agent whose last associate was removed has Count 0 and no detail.
        /// </summary>
        private bool RowHasDetail(GridRow row)
        {
            return row.SupportedUser_UserId is not null
                || (row.AssociateUsers is not null && row.AssociateUsers.Count > 0);
        }

        /// <summary>
        /// Reacts only to sort changes. It nulls all six sort fields, then sets those named in the
        /// new descriptors. For example, descriptors [PrimaryRole Descending] leave
        /// _lastNameSortState null and _roleSortState Descending.
        /// </summary>
        private async void OnStateChangedHandler(GridStateEventArgs<GridRow> args)
        {
            if (args.PropertyName == nameof(GridState<GridRow>.SortDescriptors))
            {
                foreach (var propertySortActions in _propertySortStateLookup.Values)
                {
                    propertySortActions(null);
                }

                foreach (var sortDescriptors in args.GridState.SortDescriptors)
                {
                    _propertySortStateLookup[sortDescriptors.Member](sortDescriptors.SortDirection);
                }
            }
        }

        /// <summary>
        /// Style markup first, then BIAuthorizeView limited to the WholesalerUserManager
        /// application role. The authorized fragment ignores the AuthenticationState and renders
        /// the page body.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, PageStyle);
            builder.OpenComponent<BIAuthorizeView>(1);
            builder.AddAttribute(2, "ApplicationRoles", "WholesalerUserManager");
            builder.AddAttribute(3, "Authorized", (RenderFragment<AuthenticationState>)(pageContext => RenderAuthorizedContent));
            builder.AddAttribute(4, "NotAuthorized", (RenderFragment<AuthenticationState>)(pageContext => content =>
                content.AddMarkupContent(0, "<p>I'm sorry, I can't display anything until you log in</p>")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the shared dialogs first, capturing ConfirmDialog and AddAssociateUserModal
        /// references the handlers await, then the three windows and the grid. Each helper takes a
        /// fixed outer sequence number.
        /// </summary>
        private void RenderAuthorizedContent(RenderTreeBuilder builder)
        {
            RenderLoadingWindow(builder, 0);

            builder.OpenComponent<ConfirmDialog>(1);
            builder.AddComponentReferenceCapture(2, dialog => _confirm = (ConfirmDialog)dialog);
            builder.CloseComponent();

            builder.OpenComponent<AddAssociateUserModal>(3);
            builder.AddComponentReferenceCapture(4, modal => _addAssociateUserModal = (AddAssociateUserModal)modal);
            builder.CloseComponent();

            RenderAddUserWindow(builder, 5);
            RenderEditUserWindow(builder, 6);
            RenderInviteWindow(builder, 7);
            RenderUserGrid(builder, 8);
        }

        /// <summary>
        /// Each helper wraps its output in a region, which gives it its own sequence-number space
        /// so it can restart numbering at 0.
        /// </summary>
        private void RenderLoadingWindow(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddAttribute(1, "Modal", true);
            builder.AddAttribute(2, "Width", "200px");
            builder.AddAttribute(3, "Visible", _loadingGrid);
            builder.AddAttribute(4, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => _loadingGrid = visible));
            builder.AddAttribute(5, "WindowContent", (RenderFragment)(content => content.AddMarkupContent(0, "Loading...")));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Telerik's built-in Close action; closing flows back through each window's VisibleChanged
        /// callback into its visibility flag.
        /// </summary>
        private static void RenderCloseAction(RenderTreeBuilder actions)
        {
            actions.OpenComponent<WindowAction>(0);
            actions.AddAttribute(1, "Name", "Close");
            actions.CloseComponent();
        }

        /// <summary>
        /// Cancel button shared by all three dialogs; the callback decides which flag is cleared.
        /// </summary>
        private void RenderCancelButton(RenderTreeBuilder builder, int sequence, Action onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikButton>(0);
            builder.AddAttribute(1, "Icon", "cancel");
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(3, "Class", "ml10");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// ValidationSummary lists every message of the enclosing EditForm's context.
        /// </summary>
        private static void RenderValidationSummary(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "style", "text-align: left;");
            builder.OpenComponent<ValidationSummary>(2);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// OnValidSubmit means CreateHandler runs only after DataAnnotations validation of
        /// _newUserToAdd passes.
        /// </summary>
        private void RenderAddUserWindow(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddAttribute(1, "Modal", true);
            builder.AddAttribute(2, "Width", "434px");
            builder.AddAttribute(3, "Visible", _addDialogVisible);
            builder.AddAttribute(4, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => _addDialogVisible = visible));
            builder.AddAttribute(5, "WindowTitle", (RenderFragment)(title => title.AddMarkupContent(0, "Add New User")));
            builder.AddAttribute(6, "WindowContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(0);
                content.AddAttribute(1, "Model", _newUserToAdd);
                content.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, CreateHandler));
                content.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(addFormContext => RenderAddUserFields));
                content.CloseComponent();
            }));
            builder.AddAttribute(7, "WindowActions", (RenderFragment)RenderCloseAction);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the validator, the name and email inputs, a fixed role label, the submit and
        /// cancel buttons, and the summary. The role line is static text, not an input.
        /// </summary>
        private void RenderAddUserFields(RenderTreeBuilder fields)
        {
            fields.OpenComponent<DataAnnotationsValidator>(0);
            fields.CloseComponent();

            fields.OpenElement(1, "div");
            fields.AddAttribute(2, "style", "text-align: right;");

            fields.OpenElement(3, "p");
            fields.AddMarkupContent(4, "<label for=\"firstNameTextBox\">First Name</label>\n");
            RenderNewUserTextBox(fields, 5, "firstNameTextBox", _newUserToAdd.FirstName,
                value => _newUserToAdd.FirstName = value, () => _newUserToAdd.FirstName, box => _firstNameTextBox = box);
            fields.CloseElement();

            fields.OpenElement(6, "p");
            fields.AddMarkupContent(7, "<label for=\"addLastNameSpan\">Last Name</label>\n");
            RenderNewUserTextBox(fields, 8, "lastNameTextBox", _newUserToAdd.LastName,
                value => _newUserToAdd.LastName = value, () => _newUserToAdd.LastName, box => _lastNameTextBox = box);
            fields.CloseElement();

            fields.OpenElement(9, "p");
            fields.AddMarkupContent(10, "<label for=\"primaryEmailTextBox\">Primary Email</label>\n");
            RenderNewUserTextBox(fields, 11, "primaryEmailTextBox", _newUserToAdd.PrimaryEmail,
                value => _newUserToAdd.PrimaryEmail = value, () => _newUserToAdd.PrimaryEmail, box => _primaryEmailTextBox = box);
            fields.CloseElement();

            fields.AddMarkupContent(12, "<p><label for=\"addRoleDropDown\">Role</label>\n"
                + "<span style=\"float: right; width: 260px; margin-left: 20px; text-align: left;\">\n"
                + "    Office Admin\n"
                + "</span></p>\n<br><br>\n");

            fields.OpenElement(13, "p");
            fields.OpenComponent<TelerikButton>(14);
            fields.AddAttribute(15, "Icon", "save");
            fields.AddAttribute(16, "ButtonType", ButtonType.Submit);
            fields.AddAttribute(17, "Class", "k-primary");
            // Bound to _createButtonEnabled so the button stays disabled while CreateHandler is
            // awaiting the service.
            fields.AddAttribute(18, "Enabled", _createButtonEnabled);
            fields.AddAttribute(19, "ChildContent", (RenderFragment)(text => text.AddContent(0, _createButtonText)));
            fields.CloseComponent();
            RenderCancelButton(fields, 20, CancelAddBox);
            fields.CloseElement();

            RenderValidationSummary(fields, 21);

            fields.CloseElement();
        }

        /// <summary>
        /// ValueExpression lets the EditForm's validation attach messages to the model property.
        /// ValidateOn Change validates when the value is committed rather than on every keystroke.
        /// </summary>
        private void RenderNewUserTextBox(RenderTreeBuilder builder, int sequence, string id, string value,
            Action<string> setValue, Expression<Func<string>> valueExpression, Action<TelerikTextBox> setReference)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikTextBox>(0);
            builder.AddAttribute(1, "Id", id);
            builder.AddAttribute(2, "Class", "addRecordField");
            builder.AddAttribute(3, "AutoComplete", "off");
            builder.AddAttribute(4, "ValidateOn", ValidationEvent.Change);
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            // Stores the rendered text box instance through the supplied setter.
            builder.AddComponentReferenceCapture(8, box => setReference((TelerikTextBox)box));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Edit window whose form binds to _editItem and calls UpdateUserHandler on a valid submit.
        /// </summary>
        private void RenderEditUserWindow(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddAttribute(1, "Modal", true);
            builder.AddAttribute(2, "Width", "400px");
            builder.AddAttribute(3, "Visible", _editDialogVisible);
            builder.AddAttribute(4, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => _editDialogVisible = visible));
            builder.AddAttribute(5, "WindowTitle", (RenderFragment)(title => title.AddMarkupContent(0, "Edit User")));
            builder.AddAttribute(6, "WindowContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(0);
                content.AddAttribute(1, "Model", _editItem);
                content.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, UpdateUserHandler));
                // The EditContext is passed to the field renderer so the update button can
                // validate on each render.
                content.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(editFormContext => fields => RenderEditUserFields(fields, editFormContext)));
                content.CloseComponent();
            }));
            builder.AddAttribute(7, "WindowActions", (RenderFragment)RenderCloseAction);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Names are read-only spans. The role is static text for associates and a drop-down for
        /// others, and the username input appears only for permitted organization roles.
        /// </summary>
        private void RenderEditUserFields(RenderTreeBuilder fields, EditContext editFormContext)
        {
            fields.OpenComponent<DataAnnotationsValidator>(0);
            fields.CloseComponent();

            fields.OpenElement(1, "div");
            fields.AddAttribute(2, "class", "edit-user-form-content");

            fields.OpenElement(3, "p");
            fields.AddMarkupContent(4, "<label for=\"firstNameSpan\">First Name</label>\n");
            fields.OpenElement(5, "span");
            fields.AddAttribute(6, "id", "firstNameSpan");
            fields.AddAttribute(7, "class", "editSpan");
            fields.AddContent(8, _editItem.FirstName);
            fields.CloseElement();
            fields.CloseElement();

            fields.OpenElement(9, "p");
            fields.AddMarkupContent(10, "<label for=\"lastNameSpan\">Last Name</label>\n");
            fields.OpenElement(11, "span");
            fields.AddAttribute(12, "id", "lastNameSpan");
            fields.AddAttribute(13, "class", "editSpan");
            fields.AddContent(14, _editItem.LastName);
            fields.CloseElement();
            fields.CloseElement();

            fields.OpenElement(15, "p");
            fields.AddAttribute(16, "class", "edit-user-input");
            fields.AddMarkupContent(17, "<label for=\"roleDropDown\">Role</label>");
            // Associate roles are shown, not edited; UpdateUserHandler still sends the role
            // derived from _editDialogBoundValue, which EditHandler seeded from the row.
            if (UserIsAssociate(_editItem))
            {
                fields.OpenElement(18, "span");
                fields.AddAttribute(19, "style", "float: right; width: 260px; margin-left: 15px; text-align: left;");
                // Shows the first entry of the row's role list as text.
                fields.AddContent(20, _editItem.Roles?.First());
                fields.CloseElement();
            }
            else
            {
                fields.OpenComponent<TelerikDropDownList<RoleSettingItem, WholesalerRole?>>(21);
                fields.AddAttribute(22, "Data", _roleSettingItems);
                fields.AddAttribute(23, "TextField", nameof(RoleSettingItem.RoleText));
                fields.AddAttribute(24, "ValueField", nameof(RoleSettingItem.RoleValue));
                fields.AddAttribute(25, "Id", "roleDropDown");
                fields.AddAttribute(26, "Width", "260px");
                fields.AddAttribute(27, "Class", "edit-user-dropdown");
                fields.AddAttribute(28, "Value", _editDialogBoundValue);
                fields.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<WholesalerRole?>(this, role => _editDialogBoundValue = role));
                fields.AddAttribute(30, "ValueExpression", (Expression<Func<WholesalerRole?>>)(() => _editDialogBoundValue));
                fields.CloseComponent();
            }
            fields.CloseElement();

            // Only ALL-Associates or BB_SUPERADMIN organization roles see the username input.
            // Otherwise the username stays as loaded, and UpdateUserHandler's comparison treats it
            // as unchanged.
            fields.OpenComponent<BIAuthorizeView>(31);
            fields.AddAttribute(32, "OrganizationRoles", "ALL-Associates,BB_SUPERADMIN");
            fields.AddAttribute(33, "ChildContent", (RenderFragment<AuthenticationState>)(usernameEditContext => RenderUsernameField));
            fields.CloseComponent();

            fields.AddMarkupContent(34, "<br><br>\n");

            fields.OpenElement(35, "p");
            fields.OpenComponent<TelerikButton>(36);
            fields.AddAttribute(37, "Icon", "save");
            fields.AddAttribute(38, "Class", "k-primary");
            // Validate runs each time this fragment renders, so the button tracks form validity
            // together with _editButtonEnabled.
            fields.AddAttribute(39, "Enabled", EditButtonEnabled(editFormContext.Validate()));
            fields.AddAttribute(40, "ChildContent", (RenderFragment)(text => text.AddContent(0, _editButtonText)));
            fields.CloseComponent();
            RenderCancelButton(fields, 41, CancelEditBox);
            fields.CloseElement();

            RenderValidationSummary(fields, 42);

            fields.CloseElement();
        }

        /// <summary>
        /// Username input bound to the clone, with its instance captured into _usernameTextBox.
        /// </summary>
        private void RenderUsernameField(RenderTreeBuilder field)
        {
            field.OpenElement(0, "p");
            field.AddAttribute(1, "class", "edit-user-input");
            field.AddMarkupContent(2, "<label for=\"usernameTextBox\">Username</label>\n");
            field.OpenComponent<TelerikTextBox>(3);
            field.AddAttribute(4, "Id", "usernameTextBox");
            field.AddAttribute(5, "Class", "addRecordField");
            field.AddAttribute(6, "AutoComplete", "off");
            field.AddAttribute(7, "Value", _editItem.UserName);
            field.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editItem.UserName = value));
            field.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => _editItem.UserName));
            field.AddComponentReferenceCapture(10, box => _usernameTextBox = (TelerikTextBox)box);
            field.CloseComponent();
            field.CloseElement();
        }

        /// <summary>
        /// The title adds the invitee's name as text content, so it is encoded rather than parsed
        /// as markup.
        /// </summary>
        private void RenderInviteWindow(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddAttribute(1, "Modal", true);
            builder.AddAttribute(2, "Width", "400px");
            builder.AddAttribute(3, "Visible", _inviteDialogVisible);
            builder.AddAttribute(4, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => _inviteDialogVisible = visible));
            builder.AddAttribute(5, "WindowTitle", (RenderFragment)(title =>
            {
                title.AddMarkupContent(0, "Invite ");
                title.AddContent(1, _fullNameOfInvitee);
            }));
            builder.AddAttribute(6, "WindowContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(0);
                content.AddAttribute(1, "Model", _editItem);
                content.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SendInviteHandler));
                content.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(inviteFormContext => RenderInviteFields));
                content.CloseComponent();
            }));
            builder.AddAttribute(7, "WindowActions", (RenderFragment)RenderCloseAction);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Email input bound to _editItem.PrimaryEmail; its captured instance is what
        /// SendInviteHandler reads and trims.
        /// </summary>
        private void RenderInviteFields(RenderTreeBuilder fields)
        {
            fields.OpenComponent<DataAnnotationsValidator>(0);
            fields.CloseComponent();

            fields.OpenElement(1, "p");
            fields.AddMarkupContent(2, "<label for=\"userEmailBox\">User Email</label>\n");
            fields.OpenComponent<TelerikTextBox>(3);
            fields.AddAttribute(4, "Id", "userEmailBox");
            fields.AddAttribute(5, "Width", "100%");
            fields.AddAttribute(6, "AutoComplete", "off");
            fields.AddAttribute(7, "Value", _editItem.PrimaryEmail);
            fields.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editItem.PrimaryEmail = value));
            fields.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => _editItem.PrimaryEmail));
            fields.AddComponentReferenceCapture(10, box => _userEmailBox = (TelerikTextBox)box);
            fields.CloseComponent();
            fields.CloseElement();

            fields.OpenElement(11, "p");
            fields.OpenComponent<TelerikButton>(12);
            fields.AddAttribute(13, "Class", "k-primary");
            fields.AddAttribute(14, "ButtonType", ButtonType.Submit);
            fields.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Invite")));
            fields.CloseComponent();
            RenderCancelButton(fields, 16, CancelInviteDialogHandler);
            fields.CloseElement();

            fields.OpenElement(17, "p");
            // Shows only the messages for PrimaryEmail beneath the buttons.
            fields.OpenComponent<ValidationMessage<string>>(18);
            fields.AddAttribute(19, "For", (Expression<Func<string>>)(() => _editItem.PrimaryEmail));
            fields.CloseComponent();
            fields.CloseElement();
        }

        /// <summary>
        /// Renders a paged (10 rows), sortable, filter-row grid over _userData. The grid's state,
        /// row and expand events are wired to the handlers above, and it has a detail template for
        /// the agent/associate links.
        /// </summary>
        private void RenderUserGrid(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikGrid<GridRow>>(0);
            builder.AddAttribute(1, "Data", _userData);
            builder.AddAttribute(2, "Height", "850px");
            builder.AddAttribute(3, "EditMode", GridEditMode.Inline);
            builder.AddAttribute(4, "Pageable", true);
            builder.AddAttribute(5, "PageSize", 10);
            builder.AddAttribute(6, "Sortable", true);
            builder.AddAttribute(7, "FilterMode", GridFilterMode.FilterRow);
            builder.AddAttribute(8, "Resizable", true);
            builder.AddAttribute(9, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<GridRow>>(this, OnGridStateInitHandler));
            // Wrapped in a lambda because OnStateChangedHandler returns void, not Task.
            builder.AddAttribute(10, "OnStateChanged", EventCallback.Factory.Create<GridStateEventArgs<GridRow>>(this, args => OnStateChangedHandler(args)));
            // OnRowRender takes a plain Action, not an EventCallback.
            builder.AddAttribute(11, "OnRowRender", new Action<GridRowRenderEventArgs>(OnRowRenderHandler));
            builder.AddAttribute(12, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowClickHandler));
            builder.AddAttribute(13, "OnRowExpand", EventCallback.Factory.Create<GridRowExpandEventArgs>(this, OnRowExpandHandler));
            builder.AddAttribute(14, "Class", "smallerFont");
            builder.AddAttribute(15, "GridToolBar", (RenderFragment)(toolBar =>
            {
                toolBar.OpenComponent<GridCommandButton>(0);
                toolBar.AddAttribute(1, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, OpenAddUserDialog));
                toolBar.AddAttribute(2, "Class", "ml8");
                toolBar.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Add User")));
                toolBar.CloseComponent();
            }));
            builder.AddAttribute(16, "GridColumns", (RenderFragment)RenderGridColumns);
            // Each row's detail is rendered from that row's own GridRow.
            builder.AddAttribute(17, "DetailTemplate", (RenderFragment<GridRow>)(userContext => detail => RenderUserDetail(detail, userContext)));
            builder.AddComponentReferenceCapture(18, grid => _gridRef = (TelerikGrid<GridRow>)grid);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Four text columns, of which Username is not editable, then Role with a custom filter,
        /// the invite status tracker, and the per-row actions.
        /// </summary>
        private void RenderGridColumns(RenderTreeBuilder columns)
        {
            RenderTextColumn(columns, 0, nameof(GridRow.FirstName), "First Name", "158px", _firstNameSortState, true);
            RenderTextColumn(columns, 1, nameof(GridRow.LastName), "Last Name", "158px", _lastNameSortState, true);
            RenderTextColumn(columns, 2, nameof(GridRow.PrimaryEmail), "Primary Email", "252px", _primaryEmailSortState, true);
            RenderTextColumn(columns, 3, nameof(GridRow.UserName), "Username", "252px", _userNameSortState, false);

            columns.OpenComponent<GridColumn>(4);
            columns.AddAttribute(5, "Field", nameof(GridRow.PrimaryRole));
            columns.AddAttribute(6, "Title", "Role");
            columns.AddAttribute(7, "Width", "120px");
            columns.AddAttribute(8, "Template", (RenderFragment<object>)(gridContext => cell =>
            {
                GridRow row = gridContext as GridRow;
                // A null role renders an empty span instead of blank text content.
                if (row.PrimaryRole == null)
                {
                    cell.AddMarkupContent(0, "<span></span>");
                    return;
                }
                cell.OpenElement(1, "span");
                cell.AddContent(2, row.PrimaryRole);
                cell.CloseElement();
            }));
            columns.AddAttribute(9, "FilterCellTemplate", (RenderFragment<FilterCellTemplateContext>)(filterContext => filter =>
            {
                filter.OpenComponent<RoleGridFilter>(0);
                filter.AddAttribute(1, "RoleFilterContext", filterContext);
                filter.CloseComponent();
            }));
            // Header shows the current role sort direction from _roleSortState.
            columns.AddAttribute(10, "HeaderTemplate", SortHeaderFragment("Role", _roleSortState));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(11);
            columns.AddAttribute(12, "Width", "220px");
            columns.AddAttribute(13, "HeaderTemplate", (RenderFragment)(header => header.AddMarkupContent(0, "Invitation Status Tracker")));
            columns.AddAttribute(14, "Template", (RenderFragment<object>)(gridContext => cell =>
            {
                cell.OpenComponent<UserInviteStatus>(0);
                cell.AddAttribute(1, "userManagementGridRow", gridContext as GridRow);
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(15);
            columns.AddAttribute(16, "Width", "44px");
            columns.AddAttribute(17, "HeaderTemplate", (RenderFragment)(header => header.AddMarkupContent(0, "Action")));
            columns.AddAttribute(18, "Template", (RenderFragment<object>)(gridContext => cell =>
            {
                // IsFixed false makes the cascading value notify the action components whenever
                // _isProcessingInvite changes; the Name lets them receive it by that name.
                cell.OpenComponent<CascadingValue<bool>>(0);
                cell.AddAttribute(1, "Name", "isWholesalerProcessingInvite");
                cell.AddAttribute(2, "Value", _isProcessingInvite);
                cell.AddAttribute(3, "IsFixed", false);
                cell.AddAttribute(4, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<UserManagementActions>(0);
                    // Passes this page so the action component can call its public handlers.
                    actions.AddAttribute(1, "parentWholesalerUsermanagementPage", this);
                    actions.AddAttribute(2, "gridRow", gridContext as GridRow);
                    actions.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// Editable is written only when false, leaving the grid default otherwise. Each text
        /// column uses the tabbable filter box and a SortHeader.
        /// </summary>
        private static void RenderTextColumn(RenderTreeBuilder builder, int sequence, string field, string title, string width, ListSortDirection? sortState, bool editable)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Field", field);
            if (!editable)
            {
                builder.AddAttribute(2, "Editable", false);
            }
            builder.AddAttribute(3, "Title", title);
            builder.AddAttribute(4, "Width", width);
            builder.AddAttribute(5, "FilterCellTemplate", (RenderFragment<FilterCellTemplateContext>)(filterContext => filter =>
            {
                filter.OpenComponent<TabbableTextBoxGridFilter>(0);
                filter.AddAttribute(1, "FilterContext", filterContext);
                filter.CloseComponent();
            }));
            builder.AddAttribute(6, "HeaderTemplate", SortHeaderFragment(title, sortState));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Captures the sort direction as of this render; the header changes only when the page
        /// re-renders after the sort field is updated.
        /// </summary>
        private static RenderFragment SortHeaderFragment(string text, ListSortDirection? sortState)
        {
            return header =>
            {
                header.OpenComponent<SortHeader>(0);
                header.AddAttribute(1, "Text", text);
                header.AddAttribute(2, "CurrentDirection", sortState);
                header.CloseComponent();
            };
        }

        /// <summary>
        /// An associate row shows its agent's name, and a row with a non-null AssociateUsers shows
        /// the heading and a list. Both sections can render for the same row.
        /// </summary>
        private static void RenderUserDetail(RenderTreeBuilder detail, GridRow row)
        {
            if (row.SupportedUser_UserId != null)
            {
                detail.OpenElement(0, "span");
                detail.AddContent(1, "Agent: ");
                detail.AddContent(2, row.SupportedUser_FullName);
                detail.CloseElement();
            }

            if (row.AssociateUsers != null)
            {
                detail.AddMarkupContent(3, "<span>Associates:</span>");
                detail.OpenElement(4, "ul");
                // The same sequence numbers repeat on every iteration, and the items are rendered
                // without keys.
                foreach (var associate in row.AssociateUsers)
                {
                    detail.OpenElement(5, "li");
                    detail.AddContent(6, associate.Value);
                    detail.CloseElement();
                }
                detail.CloseElement();
            }
        }
    }
}
