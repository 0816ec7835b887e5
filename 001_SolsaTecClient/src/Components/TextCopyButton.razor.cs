/*
 * Renders a filled, primary MudBlazor "Copy" button; clicking it passes the current TextToCopy to
 * the JavaScript function clipboardCopy.copyText.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.Threading.Tasks;

namespace SolsaTec.Client.Components
{
    [Authorize]
    public class TextCopyButton : ComponentBase
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Parameter]
        [EditorRequired]
        public string TextToCopy { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            // The lambda reads TextToCopy when clicked, so the latest parameter value is copied,
            // not the value from the first render.
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyTextToClipboard(TextToCopy)));
            builder.AddAttribute(2, "Variant", Variant.Filled);
            builder.AddAttribute(3, "Color", Color.Primary);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(5, "Copy");
            }));
            builder.CloseComponent();
        }

        private async Task CopyTextToClipboard(string text)
        {
            // Needs a page-level JavaScript object clipboardCopy with a copyText function; if it
            // is not defined, the call throws a JSException.
            await JSRuntime.InvokeVoidAsync("clipboardCopy.copyText", text);
        }
    }

}
