/*
 * Renders the Metrics top menu with one link, to the notification metrics page. Expanding,
 * collapsing and icons come from TopMenu; this component supplies only the icon name, the header
 * and the link.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation;

[Authorize]
public class MetricsMenu : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TopMenu>(0);
        builder.AddAttribute(1, "Icon", "metrics-icon");
        builder.AddAttribute(2, "HeaderText", "Metrics");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<InternalNavLink>(4);
            content.AddAttribute(5, "LinkText", "Notification Metrics");
            content.AddAttribute(6, "LinkUrl", "/metrics/notification-metrics");
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
