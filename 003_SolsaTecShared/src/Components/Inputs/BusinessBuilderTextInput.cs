/*
 * Wraps an outlined MudTextField<T> and forwards TextValue and TextValueChanged unchanged, so a
 * parent can bind to it; MudTextField converts the typed text to T. Immediate reports each
 * keystroke.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Inputs
{
    /// <summary>An outlined text field bound to TextValue; Multiline grows from Minlines to MaxLines.</summary>
    public class BusinessBuilderTextInput<T> : ComponentBase
    {
        [Parameter] public T TextValue { get; set; }
        [Parameter] public EventCallback<T> TextValueChanged { get; set; }
        [Parameter] public bool Required { get; set; }
        [Parameter] public bool Multiline { get; set; }
        [Parameter] public int MaxLines { get; set; } = 1;
        [Parameter] public int Minlines { get; set; } = 1;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTextField<T>>(0);
            builder.AddAttribute(1, "Value", TextValue);
            builder.AddAttribute(2, "ValueChanged", TextValueChanged);
            builder.AddAttribute(3, "Required", Required);
            builder.AddAttribute(4, "Immediate", true);
            builder.AddAttribute(5, "Variant", Variant.Outlined);
            // The line settings reach the field only when Multiline is set; otherwise MaxLines and
            // Minlines are ignored.
            if (Multiline)
            {
                // Minlines sets the starting height in lines, and AutoGrow lets the field grow up
                // to MaxLines.
                builder.AddAttribute(6, "Lines", Minlines);
                builder.AddAttribute(7, "MaxLines", MaxLines);
                builder.AddAttribute(8, "AutoGrow", true);
            }
            builder.CloseComponent();
        }
    }
}
