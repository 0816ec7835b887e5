/*
 * Renders a filled MudButton whose colour, class, style, click handler and content all pass
 * straight through. Color defaults to Color.Default.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Shared.Components.Buttons
{
    /// <summary>A filled button in the given colour.</summary>
    public class BusinessBuilderButton : ComponentBase
    {
        [Parameter] public Color Color { get; set; } = Color.Default;
        [Parameter] public string Class { get; set; }
        [Parameter] public string Style { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Variant", Variant.Filled);
            builder.AddAttribute(2, "Color", Color);
            builder.AddAttribute(3, "Class", Class);
            builder.AddAttribute(4, "Style", Style);
            builder.AddAttribute(5, "OnClick", OnClick);
            // ChildContent is passed as-is, so a button given no content has no label.
            builder.AddAttribute(6, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }
}
