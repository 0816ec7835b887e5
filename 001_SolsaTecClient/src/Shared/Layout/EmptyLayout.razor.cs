/*
 * Layout for authorized users that renders the routed page body with no surrounding markup, menus
 * or styling.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Shared.Layout;

[Authorize]
public partial class EmptyLayout : LayoutComponentBase
{
    #region Protected Methods

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddContent(0, Body);
    }

    #endregion
}
