/*
 * Renders the Open an Account entry by delegating entirely to NavMenuSsoLink, passing
 * BIFSSSOType.Docupace, DocupaceConfig.LoginUrl as the fallback and an icon. Because Icon is set,
 * the entry uses the top-level menu-item style whether or not the user has the SSO account.
 */
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Left Nav shortcut contents for Open an Account
    /// </summary>
    [Authorize]
    public class OpenAnAccountMenu : ComponentBase
    {
        [Inject] private DocupaceConfig DocupaceConfig { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<NavMenuSsoLink>(0);
            builder.AddAttribute(1, "LinkText", "Open an Account");
            builder.AddAttribute(2, "SsoType", BIFSSSOType.Docupace);
            builder.AddAttribute(3, "FallbackUrl", DocupaceConfig.LoginUrl);
            builder.AddAttribute(4, "Icon", "iw-open-an-account-icon");
            // This value is forwarded unchanged to the SSO form submission on click. TaskId is not
            // set here, so that call receives null for it.
            builder.AddAttribute(5, "Request", "OpenNewAccount");
            builder.CloseComponent();
        }
    }
}
