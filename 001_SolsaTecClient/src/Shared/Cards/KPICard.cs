/*
 * Renders a centered KPI tile: a large value from ChildContent stacked above a small bold title,
 * inside a full-height card whose colors come from CardBackground. A nested flex column centers
 * the pair vertically. The data-testid attributes mark the card and its value so tests can locate
 * them.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Cards;

[Authorize]
public class KPICard : ComponentBase
{
    /// <summary>
    /// Default falls through to the white background in _BaseCssClass.
    /// </summary>
    [Parameter]
    public CardType CardBackground { get; set; } = CardType.Default;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public string? Style { get; set; }

    // 1.75rem = 28px in BS4 and below, 2rem = 32px in BS5
    [Parameter]
    public string CardTextFontSize { get; set; } = "1.75rem";

    /// <summary>
    /// Example: Secondary gives bg-primary text-white, Accent gives bg-accent text-white, and
    /// Default or any other value gives bg-white text-primary.
    /// </summary>
    private string _BaseCssClass
    {
        get
        {
            return CardBackground switch
            {
                CardType.Secondary => "bg-primary text-white",
                CardType.Accent => "bg-accent text-white",
                _ => "bg-white text-primary",
            };
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"card {_BaseCssClass} h-100 text-center");
        builder.AddAttribute(2, "data-testid", "kpi-card");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-body p-2");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "h-100 d-flex flex-column justify-content-center");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card-text");
        // The value is inserted as given into the inline style, so pass a complete CSS length such
        // as 2rem.
        builder.AddAttribute(9, "style", $"font-size: {CardTextFontSize};");
        // Without child content, the value div renders empty and no kpi-card-value element exists.
        if (ChildContent != null)
        {
            builder.OpenElement(10, "b");
            builder.AddAttribute(11, "data-testid", "kpi-card-value");
            builder.AddContent(12, ChildContent);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(13, "\n            ");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "card-title");
        // The title keeps a fixed 0.75rem size, independent of CardTextFontSize.
        builder.AddAttribute(16, "style", "font-size: 0.75rem;");
        builder.OpenElement(17, "b");
        builder.AddContent(18, Title);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Nested in KPICard, so callers refer to it as KPICard.CardType.
    /// </summary>
    public enum CardType
    {
        Default,
        Secondary,
        Accent
    }
}
