/*
 * Renders the Marketing top menu with one link, to the marketing materials page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation;

[Authorize]
public class MarketingMenu : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TopMenu>(0);
        builder.AddAttribute(1, "Icon", "marketing-icon");
        builder.AddAttribute(2, "HeaderText", "Marketing");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<InternalNavLink>(4);
            content.AddAttribute(5, "LinkText", "Marketing Material");
            // The address has no leading slash, so it resolves against the app's base address
            // rather than the host root.
            content.AddAttribute(6, "LinkUrl", "materials/marketing");
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
