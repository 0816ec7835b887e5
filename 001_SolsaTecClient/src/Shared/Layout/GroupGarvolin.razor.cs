/*
 * Renders the same titled card as Group for authorized users, but lets the caller set the inline
 * style of the title. The header shows Title in bold, and the body is a white, rounded, bordered
 * box holding ChildContent.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Shared.Layout;

[Authorize]
public partial class GroupGarvolin : ComponentBase
{
    #region Public Properties

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Inline CSS for the title, defaulting to the same 1rem font size Group uses. Setting it
    /// replaces the whole style string, so a caller who wants a colour as well as the size must
    /// include both.
    /// </summary>
    [Parameter]
    public string? TitleStyle { get; set; } = "font-size: 1rem";

    #endregion

    #region Protected Methods

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "card border-0 bg-transparent");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "card-header border-0 p-0 bg-transparent");
        __builder.OpenElement(4, "text");
        __builder.AddAttribute(5, "class", "card-title");
        // TitleStyle is passed as is, and a null value leaves out the style attribute.
        __builder.AddAttribute(6, "style", TitleStyle);
        __builder.OpenElement(7, "b");
        __builder.AddContent(8, Title);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(9, "\n    ");
        __builder.OpenElement(10, "div");
        __builder.AddAttribute(11, "class", "card-body p-0 bg-white");
        __builder.OpenElement(12, "div");
        __builder.AddAttribute(13, "class", "pt-1 shadow-sm border-secondary-2");
        __builder.AddAttribute(14, "style", "border-radius: 5px; border: 1px solid;");
        __builder.OpenElement(15, "div");
        __builder.AddAttribute(16, "class", "p-2 h-100");
        __builder.AddContent(17, ChildContent);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    #endregion
}
