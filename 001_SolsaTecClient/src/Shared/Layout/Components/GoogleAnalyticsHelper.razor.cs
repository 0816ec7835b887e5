/*
 * Reports the signed-in user to analytics once, when the component initialises. It reads the
 * current user and the client configuration and works out a role label. It then passes the
 * wholesaler id, wholesaler name, user id, that label and the host environment name to the
 * JavaScript function PushGoogleDataLayer. Internal users get the fixed label "Internal"; everyone
 * else needs a tenant lookup first.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.JSInterop;
using SolsaTec.Client.Shared.User;
using SolsaTec.Shared.Services;
using BIPermissions.Models;
using SolsaTec.Shared;

namespace SolsaTec.Client.Shared.Layout.Components
{
	[Authorize]
	public class GoogleAnalyticsHelper : ComponentBase
	{
		/// <summary>
		/// Renders no markup; the component exists only for the side effect in OnInitializedAsync.
		/// </summary>
		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
		}

		[Inject]
		private IClientConfigurationService ClientConfigurationService { get; set; }

		[Inject]
		private IPermissionsService UsersClient { get; set; }

		[Inject]
		private IIsInternalUserService InternalUserService { get; set; }

		[Inject]
		private IGetPrimaryRoleService PrimaryRoleService { get; set; }

		[Inject]
		private IWebAssemblyHostEnvironment HostEnvironment { get; set; }

		[Inject]
		private IJSRuntime JsRuntime { get; set; }

		[Inject]
		private IUserProvider UserProvider { get; set; }

		/// <summary>
		/// OnInitializedAsync this method is used to get user roles, clientconfigurations and pass those values to Javascript method PushGoogleDataLayer() to start tracking firing start tag.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			var user = await UserProvider.GetCurrentUser();
			var clientConfiguration = ClientConfigurationService.ClientConfiguration;

			if (InternalUserService.IsInternalUser(user.ClaimsIdentity))
			{
				// Internal users skip the tenant lookup entirely, so no permissions call is made
				// for them.
				await JsRuntime.InvokeAsync<string>("PushGoogleDataLayer", clientConfiguration.WholesalerId, clientConfiguration.WholesalerName, user.UserId.ToString(), "Internal", HostEnvironment.Environment);
			}
			else
			{
				// WholesalerId must be in GUID format here, because the Guid constructor throws
				// FormatException otherwise and the data-layer push is then never reached.
				Guid tenantGuid = new Guid(clientConfiguration.WholesalerId);
				var tenantUser = await UsersClient.GetUserForTenantAsync(tenantGuid, user.UserId);
				var roles = tenantUser.EffectiveOrganizationalRoles.Select(c => c.Id).ToList();
				// Only the ids of the effective organizational roles are passed on, and whatever
				// string the primary-role service returns becomes the role label sent to
				// analytics.
				string roleIds = PrimaryRoleService.GetPrimaryRole(clientConfiguration.WholesalerId, roles);
				await JsRuntime.InvokeAsync<string>("PushGoogleDataLayer", clientConfiguration.WholesalerId, clientConfiguration.WholesalerName, user.UserId.ToString(), roleIds, HostEnvironment.Environment);
			}
		}
	}
}
