/*
 * Renders a single top-level navigation item, with no submenu, that links to the in-app documents
 * route and shows the documents icon. It has no state, no injected services and no parameters.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Navigation.FinancialServices
{
    /// <summary>
    /// Left Nav shortcut contents for Documents
    /// </summary>
    [Authorize]
    public class DocumentsMenu : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<InternalNavLinkMenuItem>(0);
            builder.AddAttribute(1, "LinkText", "Documents");
            builder.AddAttribute(2, "LinkUrl", "/documents");
            builder.AddAttribute(3, "Icon", "iw-documents-icon");
            builder.CloseComponent();
        }
    }
}
