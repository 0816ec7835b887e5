/*
 * Loads and shows the roles and permissions admin screen. OnInitializedAsync first asks
 * IAuthorizationHelper whether the current user holds the roles and permissions view permission,
 * and only then fetches a PermissionsAdminPageViewModel for the configured wholesaler.
 * BuildRenderTree reads the two flags set there: it shows refusal text without permission, a
 * loading placeholder until the view model arrives, and otherwise RolesAndPermissionsContent fed
 * with that model.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BIPermissions.Models;
using BIUsers.Authorization.Core;
using SolsaTec.Client.Authorization;
using SolsaTec.Shared;
using SolsaTec.Shared.Models;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using RolesAndPermissionsContent = SolsaTec.Client.Pages.Admin.Components.RolesAndPermissions.RolesAndPermissionsContent;

namespace SolsaTec.Client.Pages.Admin
{
    [Authorize]
    [Route("/admin/roles-and-permissions")]
    public class RolesAndPermissions : ComponentBase
    {
        [Inject]
        private HttpClient Http { get; set; }

        [Inject]
        private IAuthorizationHelper AuthorizationHelper { get; set; }

        [Inject]
        private IClientConfigurationService ClientConfiguration { get; set; }

        private bool _hasPagePermission;
        /// <summary>
        /// Starts true and is cleared only after a permitted user's view model is stored. For users
        /// without permission it stays true, which has no effect because BuildRenderTree checks
        /// permission first.
        /// </summary>
        private bool _isLoading = true;
        private PermissionsAdminPageViewModel _permissionsAdminPageViewModel;

        protected override async Task OnInitializedAsync()
        {
            _hasPagePermission = await AuthorizationHelper.CurrentUserHasPermissionAsync(PermissionType.RolesAndPermissions_Admin_View);

            if (_hasPagePermission)
            {
                // The wholesaler id from client configuration is the last URL segment, so the view
                // model is scoped to that wholesaler.
                var viewModel = await Http.GetFromJsonAsync<PermissionsAdminPageViewModel>($"permissions-api/view/admin/roles-and-permissions/{ClientConfiguration.ClientConfiguration.WholesalerId}");

                _permissionsAdminPageViewModel = viewModel;
                _isLoading = false;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!_hasPagePermission)
            {
                builder.AddMarkupContent(0, "<p>I'm sorry, you are not authorized to view this page.</p>");
                return;
            }

            if (_isLoading)
            {
                builder.AddMarkupContent(1, "<span>Loading...</span>");
                return;
            }

            builder.OpenComponent<RolesAndPermissionsContent>(2);
            builder.AddAttribute(3, "PermissionsAdminPageViewModel", _permissionsAdminPageViewModel);
            builder.CloseComponent();
        }
    }
}
