/*
 * Renders a danger-colored detail card: a bold title, a whitespace gap and a card-text block whose
 * child content is always bold. Its markup is the same as GridDetailCard with Alert set to true,
 * so a styling change may need to go into both.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Cards;

[Authorize]
public class GridDetailCardAlert : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public string? Style { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card bg-white text-danger h-100 smallerFont");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card-body p-2");

        builder.OpenElement(4, "b");
        builder.AddAttribute(5, "class", "card-title");
        builder.AddContent(6, Title);
        builder.CloseElement();

        builder.AddMarkupContent(7, "\n        ");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "card-text");
        // Unlike GridDetailCard, there is no branch here; the body is bolded unconditionally.
        builder.OpenElement(10, "b");
        builder.AddContent(11, ChildContent);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
