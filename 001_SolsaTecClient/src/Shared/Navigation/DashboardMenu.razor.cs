/*
 * Renders the single top-level Dashboard entry, an internal menu item with the dashboard icon that
 * links to the site root.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation;

[Authorize]
public class DashboardMenu : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<InternalNavLinkMenuItem>(0);
        builder.AddAttribute(1, "LinkText", "Dashboard");
        builder.AddAttribute(2, "LinkUrl", "/");
        builder.AddAttribute(3, "Icon", "dashboard-icon");
        builder.CloseComponent();
    }
}
