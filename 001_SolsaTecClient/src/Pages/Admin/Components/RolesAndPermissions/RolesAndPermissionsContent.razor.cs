/*
 * Renders an admin grid with one column per access role and one row per permission, and opens a
 * dialog for each role/permission cell. OnInitializedAsync copies the view model's categories,
 * permissions and roles into private lists, then drops entries by fixed display names and ids,
 * depending on feature-flag checks. BuildRenderTree draws one header cell per role, then for each
 * category a toggle row followed by that category's permission rows. Enabled cells open
 * RolesAndPermissionsDialog: its callback adds or removes the role on the permission, and its
 * result writes an excluded-user count back. Rows whose site setting is off open
 * RolesAndPermissionsSiteSettingDisabledDialog instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MudBlazor;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Enums;
using SolsaTec.Shared.Models;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SolsaTec.Client.Pages.Admin.Components.RolesAndPermissions
{
    [Authorize]
    public class RolesAndPermissionsContent : ComponentBase
    {
        /// <summary>
        /// SVG path markup passed as the MudIconButton Icon; the category row picks one of the two
        /// from the category's Collapsed flag.
        /// </summary>
        private const string ExpandLessIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 8l-6 6 1.41 1.41L12 10.83l4.59 4.58L18 14z\"/>";
        private const string ExpandMoreIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16.59 8.59L12 13.17 7.41 8.59 6 10l6 6 6-6z\"/>";

        [Inject] private IHttpFeatureFlagService FeatureFlagService { get; set; }
        [Inject] private IDialogService DialogService { get; set; }

        private string _officeAdminDescription;
        private string _agentDescription;
        private string _subShopDescription;

        /// <summary>
        /// These start as empty lists so that BuildRenderTree can iterate them before
        /// OnInitializedAsync has filled them.
        /// </summary>
        private List<CollapsablePermissionCategory> _collapsablePermissionCategories = new List<CollapsablePermissionCategory>();
        private List<PermissionsAdminPagePermission> _permissions = new List<PermissionsAdminPagePermission>();
        private List<PermissionsAdminPageRole> _roles = new List<PermissionsAdminPageRole>();

        /// <summary>
        /// The parent must set this before initialization, because OnInitializedAsync reads its
        /// PermissionCategories, Permissions and Roles without a null check.
        /// </summary>
        [Parameter]
        public PermissionsAdminPageViewModel PermissionsAdminPageViewModel { get; set; }

        /// <summary>
        /// Sequence numbers are tied to source positions, and loops reuse the same numbers on every
        /// pass; the render diff matches elements between renders by these numbers, so edits must
        /// keep each position's number fixed and distinct.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"roles-and-permissions-title\"><h1>\n        Roles and Permissions\n    </h1>\n    \n    <p class=\"roles-and-permissions-description\">\n        This list includes the Permissions and Roles available on the Business Builder site.\n        For each Role/Permission combination, you are able to view if the Role has the Permission active or inactive and edit each combination.\n    </p></div>\n\n");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "roles-and-permissions-content");
            builder.OpenElement(3, "table");
            builder.AddAttribute(4, "class", "roles-and-permissions-list");

            builder.OpenElement(5, "thead");
            builder.OpenElement(6, "tr");
            builder.AddAttribute(7, "class", "roles-and-permissions-header");
            builder.AddMarkupContent(8, "<th></th>");
            // One header cell per role in _roles order; the body loops over the same list in the
            // same order so that each value cell sits under its role.
            foreach (var role in _roles)
            {
                builder.OpenElement(9, "th");
                builder.AddAttribute(10, "class", "roles-and-permissions-role");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "roles-and-permissions-role-title");
                builder.AddContent(13, role.RoleName);
                builder.AddMarkupContent(14, "\n                            ");
                builder.OpenComponent<BusinessBuilderTooltip>(15);
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(tooltip => tooltip.AddContent(17, role.Description)));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(18, "\n                        ");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "roles-and-permissions-role-count");
                builder.AddMarkupContent(21, "\n                            Total users: ");
                builder.AddContent(22, role.UsersInRole);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(23, "\n        ");
            builder.OpenElement(24, "tbody");
            foreach (var collapsableCategory in _collapsablePermissionCategories)
            {
                builder.OpenElement(25, "tr");
                builder.AddAttribute(26, "class", "roles-and-permissions-category");
                builder.OpenElement(27, "td");
                // Spans the permission-name column plus every role column, so with 3 roles the
                // category row gets colspan 4.
                builder.AddAttribute(28, "colspan", _roles.Count + 1);
                builder.OpenComponent<MudIconButton>(29);
                builder.AddAttribute(30, "Icon", collapsableCategory.Collapsed ? ExpandMoreIcon : ExpandLessIcon);
                builder.AddAttribute(31, "Style", "width: 40px; fill: #14375E");
                // The lambda captures this iteration's wrapper (foreach variables are fresh per
                // pass), so a click toggles only that category.
                builder.AddAttribute(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CollapsePermissionCategory(collapsableCategory)));
                builder.CloseComponent();
                builder.AddMarkupContent(33, "\n                    ");
                builder.AddContent(34, collapsableCategory.PermissionCategory.CategoryName);
                builder.CloseElement();
                builder.CloseElement();

                // Only permissions whose category id matches this row are drawn; a permission
                // whose category was removed from _collapsablePermissionCategories never renders.
                foreach (var permission in _permissions.Where(perm => perm.PermissionsCategoriesId == collapsableCategory.PermissionCategory.Id))
                {
                    // A collapsed category keeps its header row but emits none of its permission
                    // rows.
                    if (collapsableCategory.Collapsed)
                    {
                        continue;
                    }

                    // SiteSettingEnabled chooses between an editable row and a greyed row where
                    // every cell opens the disabled-setting dialog.
                    if (permission.SiteSettingEnabled)
                    {
                        builder.OpenElement(35, "tr");
                        builder.AddAttribute(36, "class", "roles-and-permissions-row");
                        builder.OpenElement(37, "td");
                        builder.AddAttribute(38, "class", "roles-and-permissions-name");
                        builder.OpenElement(39, "span");
                        builder.AddAttribute(40, "class", "roles-and-permissions-name-value");
                        builder.AddContent(41, permission.DisplayName);
                        builder.CloseElement();
                        builder.AddMarkupContent(42, "\n                                ");
                        builder.OpenComponent<BusinessBuilderTooltip>(43);
                        builder.AddAttribute(44, "ChildContent", (RenderFragment)(tooltip => tooltip.AddContent(45, permission.Description)));
                        builder.CloseComponent();
                        builder.CloseElement();

                        foreach (var role in _roles)
                        {
                            builder.OpenElement(46, "td");
                            builder.AddAttribute(47, "class", "roles-and-permissions-value");
                            builder.OpenComponent<PermissionValueIcon>(48);
                            builder.AddAttribute(49, "Permission", permission);
                            // The role id is cast to PermissionRole here and cast back to int in
                            // RenderPermissionView to find the role, so enum values must match
                            // role ids.
                            builder.AddAttribute(50, "PermissionRole", (PermissionRole)role.Id);
                            builder.AddAttribute(51, "RoleName", role.RoleName);
                            builder.CloseComponent();
                            builder.AddMarkupContent(52, "\n                                    ");
                            builder.OpenComponent<MudButton>(53);
                            builder.AddAttribute(54, "Variant", Variant.Text);
                            // Captures this iteration's permission and role, so each View/Edit
                            // button opens the dialog for its own cell.
                            builder.AddAttribute(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderPermissionView(permission, (PermissionRole)role.Id)));
                            builder.AddAttribute(56, "Style", "text-decoration: underline;");
                            builder.AddAttribute(57, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(58, "\n                                        View/Edit\n                                    ")));
                            builder.CloseComponent();
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(59, "tr");
                        builder.AddAttribute(60, "class", "roles-and-permissions-row");
                        // The whole greyed row is clickable, not just its buttons, and every click
                        // opens the same disabled-setting dialog.
                        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderDisabledDialog(permission)));
                        builder.OpenElement(62, "td");
                        builder.AddAttribute(63, "class", "roles-and-permissions-name");
                        builder.OpenElement(64, "span");
                        builder.AddAttribute(65, "class", "roles-and-permissions-name-value");
                        builder.OpenElement(66, "em");
                        builder.AddAttribute(67, "class", "lighter");
                        builder.AddContent(68, permission.DisplayName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(69, "\n                                ");
                        builder.OpenComponent<BusinessBuilderTooltip>(70);
                        builder.AddAttribute(71, "ChildContent", (RenderFragment)(tooltip => tooltip.AddContent(72, permission.Description)));
                        builder.CloseComponent();
                        builder.CloseElement();

                        foreach (var role in _roles)
                        {
                            builder.OpenElement(73, "td");
                            builder.AddAttribute(74, "class", "roles-and-permissions-value");
                            // HTML attribute names are case-insensitive, so this reaches the
                            // browser as an ordinary style attribute that greys the cell text.
                            builder.AddAttribute(75, "Style", "color:#888;");
                            builder.OpenComponent<PermissionValueIcon>(76);
                            builder.AddAttribute(77, "Permission", permission);
                            builder.AddAttribute(78, "PermissionRole", (PermissionRole)role.Id);
                            builder.AddAttribute(79, "RoleName", role.RoleName);
                            builder.CloseComponent();
                            builder.AddMarkupContent(80, "\n                                    ");
                            builder.OpenComponent<MudButton>(81);
                            builder.AddAttribute(82, "Variant", Variant.Text);
                            builder.AddAttribute(83, "Style", "text-decoration: none;");
                            builder.AddAttribute(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderDisabledDialog(permission)));
                            builder.AddAttribute(85, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(86, "<em class=\"lighter\">Disabled</em>")));
                            builder.CloseComponent();
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                    }
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(87, "\n\n\n");
            // Inline style block that applies to the value cells' spans.
            builder.AddMarkupContent(88, "<style>   \n    .roles-and-permissions-value span {\n        text-transform: capitalize;\n        font-size:  16px;\n    }\n</style>");
        }

        protected override async Task OnInitializedAsync()
        {
            // Every category is wrapped with Collapsed left false, so all start expanded; sorting
            // by DisplayOrder fixes the order of the category rows.
            _collapsablePermissionCategories = PermissionsAdminPageViewModel.PermissionCategories.Select(pc => new CollapsablePermissionCategory { PermissionCategory = pc }).OrderBy(pc => pc.PermissionCategory.DisplayOrder).ToList();
            // A copied list, so the removals below change what this component shows without
            // touching the view model's own collection.
            _permissions = PermissionsAdminPageViewModel.Permissions.ToList();

            // Remove Ensight from all display lists
            var ensightPermission = _permissions.Where(x => x.DisplayName == "SalesTools_Ensight").ToList();
            if (ensightPermission.Count > 0 && _permissions.Count > 0)
            {
                foreach (var per in ensightPermission)
                {
                    _permissions.Remove(per);
                }
            }

            // if a feature flag is off, remove its permissions (and the Contracting menu category)
            if (!await FeatureFlagService.IsEnabledAsync("CT-357-Menu-Item-For-Provide-Feedback"))
            {
                // When this flag is off, the view model must contain a permission with Id 239;
                // otherwise First throws and initialization stops before roles are loaded.
                var feedbackPermission = _permissions.First(x => x.Id == 239);
                _permissions.Remove(feedbackPermission);
            }

            if (!await FeatureFlagService.IsEnabledAsync("CT-445-Contracting-Comments-Site-Setting"))
            {
                // Same rule as above, for the permission with Id 242.
                var commentPermission = _permissions.First(x => x.Id == 242);
                _permissions.Remove(commentPermission);
            }

            if (!await FeatureFlagService.IsEnabledAsync("CT-65-Contracting-Menu"))
            {
                // Only these three display names within category 23 are removed; other permissions
                // in that category stay in _permissions but lose their category row below, so they
                // are not drawn either.
                var contractingPermissons = _permissions.Where(x => (x.PermissionsCategoriesId == 23
                                                              && (x.DisplayName == "All Records" || x.DisplayName == "Downline Records" || x.DisplayName == "Own Records"))).ToList();

                // Removing the category wrapper also hides its header row, because BuildRenderTree
                // only draws categories in this list.
                var contractingCategoryPermission = _collapsablePermissionCategories.Where(x => x.PermissionCategory.Id == 23).ToList();

                if (contractingPermissons.Count > 0 && _permissions.Count > 0)
                {
                    foreach (var per in contractingPermissons)
                    {
                        _permissions.Remove(per);
                    }
                }

                if (contractingCategoryPermission.Count > 0 && _collapsablePermissionCategories.Count > 0)
                {
                    foreach (var per in contractingCategoryPermission)
                    {
                        _collapsablePermissionCategories.Remove(per);
                    }
                }
            }


            // Roles are assigned after the awaited flag checks, so a render that happens while
            // those checks are pending shows permission rows with no role columns.
            _roles = PermissionsAdminPageViewModel.Roles.ToList();

            _officeAdminDescription = _roles.First(p => p.Id == 3).Description;
            _subShopDescription     = _roles.First(p => p.Id == 2).Description;
            _agentDescription       = _roles.First(p => p.Id == 1).Description;
        }

        /// <summary>
        /// Opens the edit dialog for one cell and waits for it to close. The dialog can report
        /// enable/disable changes during its lifetime through the callback; on a non-cancelled
        /// close, its Data becomes the cell's ExcludedUsers.
        /// </summary>
        private async Task RenderPermissionView(PermissionsAdminPagePermission permission, PermissionRole permissionRole)
        {
            // The role is looked up by the cell's id. The callback is bound to this permission
            // object and role id, so OnPermissionEnabledUpdated edits the right Roles list.
            DialogParameters parameters = new() { [nameof(RolesAndPermissionsDialog.Permission)] = permission, [nameof(RolesAndPermissionsDialog.Role)] = _roles.First(r => r.Id == (int)permissionRole), [nameof(RolesAndPermissionsDialog.PermissionEnabledUpdated)] = EventCallback.Factory.Create(this, (bool isEnabled) => OnPermissionEnabledUpdated(isEnabled, permission, (int)permissionRole)) };
            const string DialogName = "Dialog";

            // The first await shows the dialog and returns its reference; the second awaits
            // Result, which completes when the dialog closes.
            DialogResult dialog = await (await DialogService.ShowAsync<RolesAndPermissionsDialog>(DialogName, parameters)).Result;
            if (!dialog.Canceled)
            {
                // TryParse leaves excludedUsers at 0 when the text is not an integer, so
                // non-numeric data resets the count to 0.
                int.TryParse(dialog.Data.ToString(), out int excludedUsers);

                // If the dialog disabled the role, the callback has already removed its entry, so
                // this finds null and nothing is written. If the role was enabled, the entry the
                // callback added receives the count.
                var currentPermission = _permissions.First(p => p.Id == permission.Id).Roles.FirstOrDefault(r => r.Id == (int)permissionRole);

                if (currentPermission != null)
                {
                    currentPermission.ExcludedUsers = excludedUsers;
                }                
            }
        }

        /// <summary>
        /// Shows the site-setting dialog without awaiting it, so nothing on this page changes when
        /// that dialog closes.
        /// </summary>
        private string RenderDisabledDialog(PermissionsAdminPagePermission permission)
        {
            // Create the DialogParameters instance
            DialogParameters parameters = new() { [nameof(RolesAndPermissionsSiteSettingDisabledDialog.Permission)] = permission };

            const string DialogName = "Dialog";

            var result = DialogService.Show<RolesAndPermissionsSiteSettingDisabledDialog>(DialogName, parameters);
            return "opened";
        }

        /// <summary>
        /// Invoked by the edit dialog through its PermissionEnabledUpdated parameter; keeps the
        /// permission's Roles list in step with the toggle so the grid redraws with the new state.
        /// </summary>
        private void OnPermissionEnabledUpdated(bool isEnabled, PermissionsAdminPagePermission permission, int permissionRoleId)
        {
            if (isEnabled)
            {
                var role = _roles.First(x => x.Id == permissionRoleId);
                // Builds the role entry from the page's role row (id, description, name), leaving
                // its other properties at their defaults.
                permission.Roles.Add(new PermissionsAdminPagePermissionRole() { Id = role.Id, Description = role.Description, RoleName = role.RoleName });
            }
            else
            {
                // RemoveAll drops every entry with this role id, so a role listed twice is fully
                // removed.
                permission.Roles.RemoveAll(x => x.Id == permissionRoleId);
            }

            // Queues a re-render so the PermissionValueIcon cells redraw from the updated Roles
            // list.
            StateHasChanged();
        }

        /// <summary>
        /// Called from the category row's icon button; flips the flag stored on the wrapper, and
        /// the next render skips or shows that category's rows.
        /// </summary>
        public void CollapsePermissionCategory(CollapsablePermissionCategory collapsablePermissionCategory)
        {
            collapsablePermissionCategory.Collapsed = !collapsablePermissionCategory.Collapsed;
            StateHasChanged();
        }

        /// <summary>
        /// Pairs a permission category with a page-only collapse flag. The flag lives on the
        /// wrapper instance, so it lasts across renders as long as _collapsablePermissionCategories
        /// is not rebuilt.
        /// </summary>
        public class CollapsablePermissionCategory
        {
            public PermissionCategory PermissionCategory { get; set; }
            public bool Collapsed { get; set; }
        }
    }
}
