/*
 * Renders a MudBlazor dialog for switching one permission on or off for one role, and saves that
 * choice plus any per-user exclusions through the permissions API. On start it reads whether the
 * role already holds the permission and fetches the last-change summary. The toggle only flips
 * local state, which decides whether the embedded user-access component is rendered. Save sends
 * two POSTs in sequence: the role-level flag, then the exclusion change set read from that
 * component. On success it notifies the parent through PermissionEnabledUpdated and closes the
 * dialog with the excluded-user count. On failure it stays open with an error alert.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using BIPermissions.Server.Models;
using SolsaTec.Shared.Components;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Models;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
// ReSharper disable HeuristicUnreachableCode

namespace SolsaTec.Client.Pages.Admin.Components.RolesAndPermissions
{
    /// <summary>
    /// Render logic is written straight against RenderTreeBuilder. Each sequence number must stay
    /// fixed for its place in the code and unique within one builder, because Blazor diffs renders
    /// by these numbers.
    /// </summary>
    [Authorize]
    public class RolesAndPermissionsDialog : ComponentBase
    {
        /// <summary>
        /// Written as a value-less attribute on every element here. It matches the attribute
        /// spelled literally inside the markup strings, so changing it means changing those strings
        /// too.
        /// </summary>
        private const string CssScope = "b-avo1brcch2";

        private const string TitleCloseIcon =
            "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>";

        [Inject] private IHttpFeatureFlagService FeatureFlagsService { get; set; }

        [Inject] private ISnackbar Snackbar { get; set; }

        [Inject] private IClientConfigurationService ClientConfiguration { get; set; }

        [Inject] private HttpClient Http { get; set; }

        /// <summary>
        /// True while SavePermissions awaits its requests. It disables the Save button and swaps
        /// its label for a spinner.
        /// </summary>
        private bool _processing;
        /// <summary>
        /// Null until a save fails. Once set, the error alert renders at the top of the content,
        /// and nothing here clears it before the dialog closes.
        /// </summary>
        private string _submissionError;
        /// <summary>
        /// Filled by the component reference capture only after the user-access component has
        /// rendered. It stays null if the permission was never enabled while the dialog was open,
        /// so every read goes through null checks.
        /// </summary>
        private RolesAndPermissionsDialogUserAccess _rolesAndPermissionsDialogUserAccess;

        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// Stays null unless the most-recent-change request returns 200, which leaves the footer
        /// span empty.
        /// </summary>
        private string _mostRecentChangeText;

        [Parameter] public PermissionsAdminPagePermission Permission { get; set; }

        [Parameter] public PermissionsAdminPageRole Role { get; set; }
        
        [Parameter] public EventCallback<bool> PermissionEnabledUpdated { get; set; }

        /// <summary>
        /// Seeded in OnInitializedAsync from the role's current membership and then changed only by
        /// the switch. Save sends this value as IsEnabled in both requests.
        /// </summary>
        private bool PermissionEnabled { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The three parts are passed to MudDialog as named RenderFragment parameters, so each
            // part is built by its own method whenever the dialog renders.
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)BuildTitleContent);
            builder.AddAttribute(20, "DialogContent", (RenderFragment)BuildDialogContent);
            builder.AddAttribute(72, "DialogActions", (RenderFragment)BuildDialogActions);
            builder.CloseComponent();
            builder.AddMarkupContent(114, "\n\n\n");
            // Uses the same scope attribute, but the selectors target MudBlazor's dialog title
            // classes, so they remove the title's padding and add a bottom border.
            builder.AddMarkupContent(115,
                "<style b-avo1brcch2>\n" +
                "    .mud-dialog .mud-dialog-title {\n" +
                "        border-bottom: 1px solid #EEE;\n" +
                "        padding: 0;\n" +
                "    }\n" +
                "</style>");
        }

        private void BuildTitleContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "rp-dialog-title");
            builder.AddAttribute(4, CssScope);

            builder.OpenElement(5, "h4");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, " Edit ");
            // The role name comes from the Role parameter, so it must be set before the first
            // render or this line throws.
            builder.AddContent(8, Role.RoleName);
            builder.AddMarkupContent(9, " Role ");
            builder.OpenComponent<BusinessBuilderTooltip>(10);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.AddMarkupContent(12,
                    " You can determine if users in this role have access to this feature by adjusting the on/off toggle found on this page. " +
                    "Once toggled \"on\", you may use the list below to select individual users who are in this role, but should ");
                tooltip.AddMarkupContent(13, "<b b-avo1brcch2>not</b> have access to this feature. ");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(14, " ");
            builder.OpenComponent<BusinessBuilderIconButton>(15);
            builder.AddAttribute(16, "Icon", TitleCloseIcon);
            builder.AddAttribute(17, "Label", "Close");
            // Shares CloseDialog with the Cancel button, so both close with a cancelled result and
            // nothing is saved.
            builder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            builder.AddAttribute(19, "Size", (object)BusinessBuilderSizeOptions.Large);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "rp-dialog-content");
            builder.AddAttribute(23, CssScope);

            // An error from a failed save appears above the toggle and stays there while the user
            // retries.
            if (_submissionError != null)
            {
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "rp-dialog-error");
                builder.AddAttribute(26, CssScope);
                builder.OpenComponent<MudAlert>(27);
                builder.AddAttribute(28, "Severity", (object)Severity.Error);
                builder.AddAttribute(29, "ChildContent", (RenderFragment)(alert => alert.AddContent(30, _submissionError)));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "rp-dialog-instructions");
            builder.AddAttribute(33, CssScope);
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "rp-dialog-switch-container");
            builder.AddAttribute(36, CssScope);
            builder.OpenComponent<MudSwitch<bool>>(37);
            // One-way binding: the switch shows PermissionEnabled, and the CheckedChanged handler
            // updates that value itself.
            builder.AddAttribute(38, "Value", PermissionEnabled);
            builder.AddAttribute(39, "Color", (object)Color.Primary);
            builder.AddAttribute(40, "LabelPosition", (object)LabelPosition.End);
            // The handler ignores the value the switch reports and flips the current state. This
            // works because every change event is a single toggle of what the switch last showed.
            builder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnCheckedChanged));
            builder.AddAttribute(42, "Style", "margin-top: 4px;");
            builder.CloseComponent();
            builder.AddMarkupContent(43, " ");
            builder.AddContent(44, Permission.DisplayName);
            builder.AddContent(45, " is ");
            builder.AddContent(46, PermissionEnabled ? "enabled" : "disabled");
            builder.AddContent(47, " for ");
            builder.AddContent(48, Role.RoleName);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(49, " ");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "rp-dialog-user-access-content");
            builder.AddAttribute(52, CssScope);

            // Exclusions can only be edited while the role-level permission is on. When it is off,
            // the user-access component is not rendered, and a warning explains why.
            if (PermissionEnabled)
            {
                builder.OpenComponent<RolesAndPermissionsDialogUserAccess>(53);
                builder.AddAttribute(54, "Permission", (object)Permission);
                builder.AddAttribute(55, "Role", (object)Role);
                // Stores the child instance so Save can later read its ChangeSet and
                // ExcludedUserCount, and so the Save label can read its loading state.
                builder.AddComponentReferenceCapture(56, component =>
                    _rolesAndPermissionsDialogUserAccess = (RolesAndPermissionsDialogUserAccess)component);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(57, "h5");
                builder.AddAttribute(58, CssScope);
                builder.AddMarkupContent(59, " Manage Individual User Access ");
                builder.OpenComponent<BusinessBuilderTooltip>(60);
                builder.AddAttribute(61, "ChildContent", (RenderFragment)(tooltip =>
                    tooltip.AddMarkupContent(62,
                        " Use the search below to find users by first name, last name, or email address. " +
                        "The list to the left includes all users who have this feature based on their role. " +
                        "The list to the right shows which users have been excluded. " +
                        "Any user who shows in the exclusion list will not have access to this feature. ")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(63, " ");
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "rp-dialog-role-off-alert");
                builder.AddAttribute(66, CssScope);
                builder.OpenComponent<MudAlert>(67);
                builder.AddAttribute(68, "Severity", (object)Severity.Warning);
                builder.AddAttribute(69, "Variant", (object)Variant.Outlined);
                builder.AddAttribute(70, "ChildContent", (RenderFragment)(alert =>
                    alert.AddMarkupContent(71, " To manage permissions at the user level for this role, it must be enabled at the role level. ")));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildDialogActions(RenderTreeBuilder builder)
        {
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "rp-dialog-actions-container");
            builder.AddAttribute(75, CssScope);
            builder.AddMarkupContent(76,
                "<div class=\"rp-dialog-save-disclaimer\" b-avo1brcch2>" +
                " Please review all changes before saving. Any updates from this screen will be immediately applied to Business Builder users. " +
                "</div> ");

            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "rp-dialog-actions");
            builder.AddAttribute(79, CssScope);

            builder.OpenElement(80, "span");
            builder.AddAttribute(81, CssScope);
            // Shows the "Last change on … CT by …" text from OnInitializedAsync, or nothing if
            // that fetch did not succeed.
            builder.AddContent(82, _mostRecentChangeText);
            builder.CloseElement();

            builder.AddMarkupContent(83, " ");
            builder.OpenElement(84, "div");
            builder.AddAttribute(85, CssScope);

            builder.OpenComponent<MudButton>(86);
            builder.AddAttribute(87, "Variant", (object)Variant.Filled);
            builder.AddAttribute(88, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            builder.AddAttribute(89, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MudText>(90);
                button.AddAttribute(91, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(92, " Cancel ")));
                button.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(93, " ");
            builder.OpenComponent<MudButton>(94);
            // Only the processing flag disables the button. This stops a second click from sending
            // the two POSTs again while a save is running.
            builder.AddAttribute(95, "Disabled", _processing);
            builder.AddAttribute(96, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SavePermissions));
            builder.AddAttribute(97, "Variant", (object)Variant.Filled);
            builder.AddAttribute(98, "Color", (object)Color.Primary);
            builder.AddAttribute(99, "Style", "margin-left: 10px;");
            builder.AddAttribute(100, "ChildContent", (RenderFragment)BuildSaveButtonContent);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildSaveButtonContent(RenderTreeBuilder builder)
        {
            // Blazor re-renders after the handler's first await, so the spinner shows for the
            // whole save. The early return keeps the normal label out during that time.
            if (_processing)
            {
                builder.OpenComponent<MudProgressCircular>(101);
                builder.AddAttribute(102, "Class", "ms-n1");
                builder.AddAttribute(103, "Size", (object)Size.Small);
                builder.AddAttribute(104, "Indeterminate", true);
                builder.CloseComponent();
                builder.AddMarkupContent(105, " ");
                builder.OpenComponent<MudText>(106);
                builder.AddAttribute(107, "Class", "ms-2");
                builder.AddAttribute(108, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(109, " Processing ")));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudText>(110);
            // Only the label text takes the loading state. When the user-access component has not
            // been captured, the text counts as not loading.
            builder.AddAttribute(111, "Disabled", _rolesAndPermissionsDialogUserAccess?.ContentIsLoading ?? false);
            builder.AddAttribute(112, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(113, " Save & Close ")));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // These options are applied before the first await. MaxWidth.False removes the width
            // cap, and disabling backdrop clicks means only the buttons can close the dialog.
            MudDialog.Options.MaxWidth = MaxWidth.False;
            MudDialog.Options.BackdropClick = false;
            MudDialog.Options.Position = DialogPosition.TopCenter;
            MudDialog.CloseIcon =
                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>";

            MudDialog.SetOptions(MudDialog.Options);

            // The permission counts as enabled when any role in Permission.Roles has this dialog's
            // role Id. For example, Roles with Ids 3 and 7 and Role.Id 7 give true.
            PermissionEnabled = Permission.Roles.Any(r => r.Id == Role.Id);

            // The wholesaler Id from client configuration scopes every request in this dialog.
            // Role and permission Ids are passed as query values.
            var result = await Http.GetAsync($"permissions-api/view/admin/roles-and-permissions/{ClientConfiguration.ClientConfiguration.WholesalerId}/most-recent-change?roleId={Role.Id}&permissionId={Permission.Id}");

            if (result.StatusCode == HttpStatusCode.OK)
            {
                var content = await result.Content.ReadFromJsonAsync<PermissionsGetMostRecentChangeViewModel>();

                // An IANA zone id, which the time zone APIs accept in the browser runtime.
                // FindSystemTimeZoneById throws if the id is not found.
                TimeZoneInfo estTimeZone = TimeZoneInfo.FindSystemTimeZoneById("America/Chicago");
                DateTime utcChangeDate = content.MostRecentChangeDate;

                // The conversion applies daylight saving for the stored instant. A 18:30 UTC
                // change shows as 12:30 PM in winter (UTC-6) and 1:30 PM in summer (UTC-5).
                // ConvertTimeFromUtc throws if the value's Kind is Local.
                _mostRecentChangeText = $"Last change on {TimeZoneInfo.ConvertTimeFromUtc(utcChangeDate, estTimeZone):MM/dd/yyyy h:mm tt} CT by {content.MadeByUser}";
            }
        }

        private void CloseDialog()
        {
            MudDialog.Close(DialogResult.Cancel());
        }

        /// <summary>
        /// Takes no argument because it only inverts the flag. The next render then shows or hides
        /// the user-access component to match.
        /// </summary>
        private void OnCheckedChanged()
        {
            PermissionEnabled = !PermissionEnabled;
        }

        private async Task SavePermissions()
        {
            // Set before the first await so the render that follows shows the spinner and a
            // disabled button.
            _processing = true;

            var updatePermissionsDto = new UpdatePermissionInputDto
            {
                PermissionId = Permission.Id,
                RoleId = Role.Id,
                IsEnabled = PermissionEnabled
            };

            // The role-level change is sent first. Its result is checked only after the second
            // request, so both requests are always sent.
            var result = await Http.PostAsJsonAsync($"permissions-api/view/admin/roles-and-permissions/{ClientConfiguration.ClientConfiguration.WholesalerId}", updatePermissionsDto);

            // The second payload repeats the permission, role and flag and adds the exclusion
            // changes. It sends an empty list when the user-access component was never captured.
            var updatePermissionsOverridesDto = new UpdatePermissionInputDto
            {
                PermissionId = Permission.Id,
                RoleId = Role.Id,
                IsEnabled = PermissionEnabled,
                UsersToModify = _rolesAndPermissionsDialogUserAccess?.ChangeSet.ToList() ?? new List<UserExclusionDto>(),
            };

            var updatePermissionOverrideResult = await Http.PostAsJsonAsync($"permissions-api/view/admin/roles-and-permissions/{ClientConfiguration.ClientConfiguration.WholesalerId}/modify-user-permissions", updatePermissionsOverridesDto);

            // Either failed request counts as a failed save. The dialog stays open so the user
            // sees the alert, even if one request had already been applied.
            if (!result.IsSuccessStatusCode || !updatePermissionOverrideResult.IsSuccessStatusCode)
            {
                _submissionError = "An error occurred saving changes to this permission.";
            }
            else
            {
                // Configuration belongs to the injected snackbar service, so this position also
                // applies to snackbars shown after this one.
                Snackbar.Configuration.PositionClass = "mud-snackbar-location-top-center";
                Snackbar.Add($"The {Permission.DisplayName} permission has been updated for the {Role.RoleName} role!", Severity.Success);

                // The parent is told about the new enabled state before the dialog closes, so it
                // can update its own view.
                await PermissionEnabledUpdated.InvokeAsync(PermissionEnabled);
                // The dialog result carries the excluded-user count, or 0 when the user-access
                // component was never captured.
                MudDialog.Close(DialogResult.Ok(_rolesAndPermissionsDialogUserAccess?.ExcludedUserCount ?? 0));
            }

            // Reached after both success and failure, so the button comes back if the dialog is
            // still open. An exception thrown by a request skips this line.
            _processing = false;
        }
    }
}
