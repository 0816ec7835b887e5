/*
 * Wraps whatever child content it is given in a white card with primary-colored text and a tightly
 * padded body; a null ChildContent renders an empty body.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Cards;

[Authorize]
public class GenericCard : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card bg-white text-primary");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card-body p-2");
        builder.AddContent(4, ChildContent);
        builder.CloseElement();

        builder.CloseElement();
    }
}
