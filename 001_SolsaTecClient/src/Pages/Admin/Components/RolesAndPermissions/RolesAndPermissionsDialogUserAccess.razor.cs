/*
 * Code-behind for a dialog that lists which users have a permission under a role and which are
 * excluded, and lets an admin move selected users between the two lists. On initialization it
 * fetches a view model for the configured wholesaler, role and permission. It keeps the full lists
 * together with filtered copies for the search box, and records each move in ChangeSet as a
 * pending per-user change. The selection for each move comes from two child list components.
 */
using SolsaTec.Shared;
using SolsaTec.Shared.Models;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using SolsaTec.Shared.Components.General;
using SolsaTec.Shared.Enums;

namespace SolsaTec.Client.Pages.Admin.Components.RolesAndPermissions
{
    [Authorize]
    public partial class RolesAndPermissionsDialogUserAccess

    {
        [Inject] private IClientConfigurationService ClientConfiguration { get; set; }
        [Inject] private HttpClient Http { get; set; }
        [Parameter] public PermissionsAdminPagePermission Permission { get; set; }
        [Parameter] public PermissionsAdminPageRole Role { get; set; }

        /// <summary>
        /// MoveRight and MoveLeft read their _selectedItems, so both fields must be assigned before
        /// either move runs, or the move throws.
        /// </summary>
        private RolesAndPermissionsDialogUserList _accessUsersTable;
        private RolesAndPermissionsDialogUserList _denyUsersTable;

        public bool ContentIsLoading { get; set; }
        public int ExcludedUserCount { get; set; }

        /// <summary>
        /// Pending changes keyed by UserId string. The moves keep at most one entry per user,
        /// because moving a user who already has an entry removes that entry instead of adding an
        /// opposite one.
        /// </summary>
        public HashSet<UserExclusionDto> ChangeSet { get; set; } = new();
        private List<PermissionsDetailUser> UsersWithAccess { get; set; }
        private List<PermissionsDetailUser> ExcludedUsers { get; set; }
        private string SearchInput { get; set; }
        /// <summary>
        /// These are the lists the tables display; they start as copies of the full lists and are
        /// narrowed by FilterUsersBySearch.
        /// </summary>
        private List<PermissionsDetailUser> _filteredUsersWithAccess;
        private List<PermissionsDetailUser> _filteredExcludedUsers;
        private readonly string _agentAssociateDisclaimer = "Note for Agent Associate users: Agent Associate users inherit any Permissions that are set for the Agent they are associated to. Changes to Agent Associate users within this list will not directly impact their permissions.";
        bool _isLoading = true;

        private PermissionDetailsPageViewModel _permissionDetailsPageViewModel;
        protected override async Task OnInitializedAsync()
        {
            ContentIsLoading = true;

            // A failed request or bad JSON throws here, which leaves ContentIsLoading true.
            _permissionDetailsPageViewModel = await Http.GetFromJsonAsync<PermissionDetailsPageViewModel>
                ($"permissions-api/view/admin/roles-and-permissions/{ClientConfiguration.ClientConfiguration.WholesalerId}/permission-details?roleId={Role.Id}&permissionId={Permission.Id}");

            UsersWithAccess = _permissionDetailsPageViewModel.UsersWithAccess;
            ExcludedUsers = _permissionDetailsPageViewModel.ExcludedUsers;

            // ToList makes separate lists, so changing a filtered list does not change
            // UsersWithAccess or ExcludedUsers, and each move has to update both.
            _filteredUsersWithAccess = _permissionDetailsPageViewModel.UsersWithAccess.ToList();
            _filteredExcludedUsers = _permissionDetailsPageViewModel.ExcludedUsers.ToList();

            ContentIsLoading = false;
            // This starts as the full excluded count; the moves later reset it from the filtered
            // excluded list, so it then follows the current search.
            ExcludedUserCount = _permissionDetailsPageViewModel.ExcludedUsers.Count;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Case-insensitive substring match on username, first name or last name, with null names
        /// treated as empty. An empty search value matches every row and brings back the full
        /// lists, while a null value makes Contains throw.
        /// </summary>
        private void FilterUsersBySearch(string searchValue)
        {
            _filteredUsersWithAccess = UsersWithAccess.Where(
                x =>
                    ((x.Username ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                     (x.FirstName ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                     (x.LastName ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase))
 
            ).ToList();
            _filteredExcludedUsers = ExcludedUsers.Where(
                x =>
                    ((x.Username ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                     (x.FirstName ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                     (x.LastName ?? string.Empty).Contains(searchValue, StringComparison.OrdinalIgnoreCase))
            ).ToList();
        }
   
        /// <summary>
        /// Moves the rows selected in the access table to the excluded lists. Example: user 42 with
        /// no pending entry gets an AddAccess entry, but if 42 already had an entry from an earlier
        /// MoveLeft, that entry is dropped and no net change remains.
        /// </summary>
        public void MoveRight()
        {
            var selectedRows = _accessUsersTable._selectedItems;
            foreach (var row in selectedRows)
            {
                if (ChangeSet.Any(x => x.UserId == row.Id.ToString()))
                {
                    ChangeSet.RemoveWhere(x => x.UserId == row.Id.ToString());
                }
                else ChangeSet.Add(new UserExclusionDto() { ExclusionBehavior = ExclusionBehaviors.AddAccess, UserId = row.Id.ToString() });
            }
            // Removal uses the element type's equality, so the selected rows must match the
            // entries held in these lists.
            UsersWithAccess.RemoveAll(x => selectedRows.Contains(x));
            ExcludedUsers.AddRange(selectedRows);
            // Both the full and filtered lists are re-sorted by first name after the additions so
            // the moved rows land in order.
            ExcludedUsers = ExcludedUsers.OrderBy(x => x.FirstName).ToList();
            _filteredUsersWithAccess.RemoveAll(x => selectedRows.Contains(x));
            _filteredExcludedUsers.AddRange(selectedRows); // transfer all rows in hash to excluded
            _filteredExcludedUsers = _filteredExcludedUsers.OrderBy(x => x.FirstName).ToList(); // reorder
            // The count follows the filtered list, so during a search it shows only the visible
            // excluded users.
            ExcludedUserCount = _filteredExcludedUsers.Count;
            StateHasChanged();
        }

        /// <summary>
        /// Mirror of MoveRight: the selected excluded rows go back to the access lists, a new entry
        /// is RemoveAccess, and an existing entry is cancelled.
        /// </summary>
        public void MoveLeft()
        {
            var selectedRows = _denyUsersTable._selectedItems;
            foreach (var row in selectedRows)
            {
                if (ChangeSet.Any(x => x.UserId == row.Id.ToString()))
                {
                    ChangeSet.RemoveWhere(x => x.UserId == row.Id.ToString());
                }
                else ChangeSet.Add(new UserExclusionDto() { ExclusionBehavior = ExclusionBehaviors.RemoveAccess, UserId = row.Id.ToString() });
            }
            ExcludedUsers.RemoveAll(x => selectedRows.Contains(x));
            UsersWithAccess.AddRange(selectedRows);
            UsersWithAccess = UsersWithAccess.OrderBy(x => x.FirstName).ToList();
            _filteredExcludedUsers.RemoveAll(x => selectedRows.Contains(x));
            _filteredUsersWithAccess.AddRange(selectedRows); // transfer all rows in hash to accessUsers
            _filteredUsersWithAccess = _filteredUsersWithAccess.OrderBy(x => x.FirstName).ToList(); // reorder
            ExcludedUserCount = _filteredExcludedUsers.Count;
            StateHasChanged();
        }
        
    }
}
