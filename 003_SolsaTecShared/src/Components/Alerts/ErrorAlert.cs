/*
 * Renders Message inside a MudBlazor alert of error severity with a small vertical margin,
 * building the render tree in code rather than markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Alerts
{
    /// <summary>An error alert showing Message; nothing while there is no message.</summary>
    public class ErrorAlert : ComponentBase
    {
        [Parameter] public string Message { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (string.IsNullOrEmpty(Message)) return;
            builder.OpenComponent<MudAlert>(0);
            builder.AddAttribute(1, "Severity", Severity.Error);
            builder.AddAttribute(2, "Class", "my-2");
            // Message is added as text content, so any markup in it is shown literally rather than
            // parsed.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(b => b.AddContent(4, Message)));
            builder.CloseComponent();
        }
    }
}
