/*
 * Builds the Performance Reporting section as an expandable menu with two entries. The first is an
 * external link wrapped in a BIAuthorizeView that is given PermissionType.Albridge as its required
 * permission. The second is BlackDiamondMenuItem, rendered from here without any condition or
 * parameters.
 */
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Left Nav shortcut contents for Performance Reporting
    /// </summary>
    [Authorize]
    public class PerformanceReportingMenu : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandableMenu>(0);
            builder.AddAttribute(1, "Label", "Performance Reporting");
            builder.AddAttribute(2, "Icon", "iw-performance-reporting-icon");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<BIAuthorizeView>(4);
                content.AddAttribute(5, "RequiredPermission", (PermissionType?)PermissionType.Albridge);
                // ChildContent is a RenderFragment<AuthenticationState>. The outer lambda takes
                // the state, which is unused here, and returns the fragment that writes the link.
                // The link therefore appears only where BIAuthorizeView chooses to render its
                // child content.
                content.AddAttribute(6, "ChildContent", (RenderFragment<AuthenticationState>)(context => authorized =>
                {
                    authorized.OpenComponent<ExternalNavLink>(7);
                    authorized.AddAttribute(8, "LinkText", "Albridge");
                    authorized.AddAttribute(9, "LinkUrl", "https://www2.mainaccount.com/garvolin/");
                    authorized.CloseComponent();
                }));
                content.CloseComponent();

                content.OpenComponent<BlackDiamondMenuItem>(11);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
