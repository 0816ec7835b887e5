/*
 * Renders a text-variant, primary-coloured MudButton with a back arrow and the fixed label "Back",
 * sized by the local size option.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Shared.Components.Buttons
{
    /// <summary>A "Back" text button with an arrow.</summary>
    public class BusinessBuilderBackButton : ComponentBase
    {
        [Parameter] public BusinessBuilderSizeOptions Size { get; set; } = BusinessBuilderSizeOptions.Medium;
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Variant", Variant.Text);
            builder.AddAttribute(2, "Color", Color.Primary);
            builder.AddAttribute(3, "StartIcon", Icons.Material.Filled.ArrowBack);
            // Maps the local size option onto MudBlazor sizes; any value other than Small or
            // Large, including an undefined one, becomes Medium.
            builder.AddAttribute(4, "Size", Size switch { BusinessBuilderSizeOptions.Small => MudBlazor.Size.Small, BusinessBuilderSizeOptions.Large => MudBlazor.Size.Large, _ => MudBlazor.Size.Medium });
            // OnClick passes straight through, so the handler receives the mouse event.
            builder.AddAttribute(5, "OnClick", OnClick);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(b => b.AddContent(7, "Back")));
            builder.CloseComponent();
        }
    }
}
