/*
 * Renders a filled, primary-coloured MudButton whose label switches to a spinner plus
 * ProcessingText while Processing is set. The parent owns that flag and must set and clear it
 * around its own work.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Buttons
{
    /// <summary>The primary button of a dialog; while Processing it shows a spinner and ProcessingText and takes no clicks.</summary>
    public class BusinessBuilderActionButton : ComponentBase
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public string ProcessingText { get; set; }
        [Parameter] public bool Processing { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Variant", Variant.Filled);
            builder.AddAttribute(2, "Color", Color.Primary);
            // Processing also disables the button, so a second click cannot start the action again
            // while the first one runs.
            builder.AddAttribute(3, "Disabled", Disabled || Processing);
            // Wraps OnClick so the MudButton's mouse-event callback fires this parameterless
            // callback; the mouse arguments are dropped.
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnClick.InvokeAsync()));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(b =>
            {
                if (Processing)
                {
                    b.OpenComponent<MudProgressCircular>(6);
                    b.AddAttribute(7, "Size", Size.Small);
                    b.AddAttribute(8, "Indeterminate", true);
                    b.AddAttribute(9, "Class", "me-2");
                    b.CloseComponent();
                }
                // A null ProcessingText falls back to Text. For example, with Processing true and
                // ProcessingText unset, the button shows the spinner followed by Text.
                b.AddContent(10, Processing ? ProcessingText ?? Text : Text);
            }));
            builder.CloseComponent();
        }
    }
}
