/*
 * Renders a fixed User Management link to /users/user-management, with its icon name supplied by
 * the injected INavMenuContentService.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation;

[Authorize]
public class UserManagementMenu : ComponentBase
{
    [Inject]
    private INavMenuContentService NavMenuContentService { get; set; }

    private string _iconName = string.Empty;

    protected override void OnInitialized()
    {
        // The synchronous OnInitialized runs before the first render, so the icon is already set
        // when the link first appears.
        _iconName = NavMenuContentService.GetUserManagementIconName();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<InternalNavLinkMenuItem>(0);
        builder.AddAttribute(1, "LinkText", "User Management");
        builder.AddAttribute(2, "LinkUrl", "/users/user-management");
        builder.AddAttribute(3, "Icon", _iconName);
        builder.CloseComponent();
    }
}
