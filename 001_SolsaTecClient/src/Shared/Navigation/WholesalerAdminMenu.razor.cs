/*
 * Renders the Admin top menu for users holding at least one of two permissions, with one entry per
 * permission. Site Settings requires WholesalerSitesModify and Roles And Permissions requires
 * PermissionsRead. Both permissions are checked during initialization, and the results are stored
 * in fields that the render code reads.
 */
using BIPermissions.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.FeatureManagement;

namespace SolsaTec.Client.Shared.Navigation;

[Authorize]
public class WholesalerAdminMenu : ComponentBase
{
    [Inject]
    private Client.Authorization.IAuthorizationHelper AuthorizationHelper { get; set; }

    [Inject]
    private IFeatureManager FeatureManager { get; set; }

    private bool _hasWholesalerSitesModifyPermissions;
    private bool _hasPermissionsListPermissions;
    private bool _showTopMenu;

    protected override async Task OnInitializedAsync()
    {
        // The two checks run one after another. Until both finish, _showTopMenu is false and the
        // first render emits nothing.
        _hasWholesalerSitesModifyPermissions = await AuthorizationHelper.CurrentUserHasPermissionAsync(PermissionType.WholesalerSitesModify);
        _hasPermissionsListPermissions = await AuthorizationHelper.CurrentUserHasPermissionAsync(PermissionType.PermissionsRead);

        // For example, a user with only PermissionsRead gets an Admin menu containing just Roles
        // And Permissions, while a user with neither permission gets no menu at all.
        _showTopMenu = _hasPermissionsListPermissions || _hasWholesalerSitesModifyPermissions;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning before OpenComponent means TopMenu itself is never created for users lacking
        // both permissions, not just left empty.
        if (!_showTopMenu)
        {
            return;
        }

        builder.OpenComponent<TopMenu>(0);
        builder.AddAttribute(1, "Icon", "admin-settings-icon");
        builder.AddAttribute(2, "HeaderText", "Admin");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            // Each item is gated by its own permission, so a visible Admin menu never lists an
            // entry the user lacks permission for.
            if (_hasWholesalerSitesModifyPermissions)
            {
                content.OpenElement(4, "li");
                content.AddAttribute(5, "class", "nav-item");
                content.OpenComponent<NavLink>(6);
                content.AddAttribute(7, "class", "nav-link");
                content.AddAttribute(8, "href", "/admin/site-settings");
                content.AddAttribute(9, "ChildContent", (RenderFragment)(link => link.AddContent(10, "Site Settings")));
                content.CloseComponent();
                content.CloseElement();
            }

            if (_hasPermissionsListPermissions)
            {
                content.OpenElement(11, "li");
                content.AddAttribute(12, "class", "nav-item");
                content.OpenComponent<NavLink>(13);
                content.AddAttribute(14, "class", "nav-link");
                content.AddAttribute(15, "href", "/admin/roles-and-permissions");
                content.AddAttribute(16, "ChildContent", (RenderFragment)(link => link.AddContent(17, "Roles And Permissions")));
                content.CloseComponent();
                content.CloseElement();
            }
        }));
        builder.CloseComponent();
    }
}
