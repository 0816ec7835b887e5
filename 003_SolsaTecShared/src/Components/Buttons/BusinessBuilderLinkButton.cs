/*
 * Renders a filled, primary-coloured MudButton given an Href, so it navigates instead of raising a
 * click event; it has no click parameter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Buttons
{
    /// <summary>A button that is a link to Href.</summary>
    public class BusinessBuilderLinkButton : ComponentBase
    {
        [Parameter] public string Href { get; set; }
        [Parameter] public string Text { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Variant", Variant.Filled);
            builder.AddAttribute(2, "Color", Color.Primary);
            builder.AddAttribute(3, "Href", Href);
            // Text is added as literal text, not markup.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(b => b.AddContent(5, Text)));
            builder.CloseComponent();
        }
    }
}
