/*
 * Renders the Admin top menu. When expanded, its list holds one internal link for each entry of
 * Links, in array order.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation;

/// <summary>
/// The administration pages of the internal site.
/// </summary>
[Authorize]
public class InternalAdminMenu : ComponentBase
{
    /// <summary>
    /// Text and route of each admin page; adding a pair here adds a link, since the render loop
    /// reads only this array.
    /// </summary>
    private static readonly (string Text, string Url)[] Links =
    {
        ("Wholesaler Sites", "/admin/wholesaler-sites-administration"),
        ("Wholesaler Site Logos", "/admin/wholesaler-site-logos-administration"),
        ("Commission Carriers", "/admin/commission-carriers-administration"),
        ("Compliance Materials", "/admin/compliance-materials-administration"),
        ("Marketing Materials", "/admin/marketing-materials-administration"),
        ("Publish Notifications", "/admin/publish-notifications"),
        ("Roles And Permissions", "/admin/roles-and-permissions"),
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TopMenu>(0);
        builder.AddAttribute(1, "Icon", "admin-settings-icon");
        builder.AddAttribute(2, "HeaderText", "Admin");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            // Every iteration reuses sequence numbers 4 to 6, which is what Blazor expects for
            // content rendered in a loop.
            foreach (var (text, url) in Links)
            {
                content.OpenComponent<InternalNavLink>(4);
                content.AddAttribute(5, "LinkText", text);
                content.AddAttribute(6, "LinkUrl", url);
                content.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
}
