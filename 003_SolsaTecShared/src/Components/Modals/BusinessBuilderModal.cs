/*
 * Renders a dialog only while IsVisible. A dark backdrop fixed over the whole viewport centres a
 * white panel. The panel holds a title row with a close button, a scrollable body, and a
 * right-aligned footer. The component never hides itself: the close button only raises
 * OnClosedClicked, and the parent must set IsVisible to false. The backdrop has no click handler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Shared.Components.Modals
{
    /// <summary>A modal panel over the page while IsVisible: Title with a close button, Dialog as body, Footer below.</summary>
    public class BusinessBuilderModal : ComponentBase
    {
        [Parameter] public bool IsVisible { get; set; }
        [Parameter] public EventCallback OnClosedClicked { get; set; }
        [Parameter] public RenderFragment Title { get; set; }
        [Parameter] public RenderFragment Dialog { get; set; }
        [Parameter] public RenderFragment Footer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Rendering nothing removes the whole subtree. Components inside Dialog are disposed
            // when the modal hides and start fresh, without their old state, when it shows again.
            if (!IsVisible) return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bb-modal-backdrop");
            builder.AddAttribute(2, "style", "position:fixed; inset:0; background:rgba(0,0,0,.5); z-index:1400; display:flex; align-items:center; justify-content:center");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "bb-modal mud-paper mud-elevation-24");
            builder.AddAttribute(5, "role", "dialog");
            // Caps the panel at 90% of the viewport width and height; the column layout stacks
            // title, body and footer.
            builder.AddAttribute(6, "style", "background:#fff; max-width:90vw; max-height:90vh; display:flex; flex-direction:column; padding:16px; border-radius:4px");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "bb-modal-title d-flex align-center");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "flex-grow-1 mud-typography-h6");
            builder.AddContent(11, Title);
            builder.CloseElement();
            builder.OpenComponent<MudIconButton>(12);
            builder.AddAttribute(13, "Icon", Icons.Material.Filled.Close);
            builder.AddAttribute(14, "aria-label", "Close");
            // Wraps the parameterless OnClosedClicked into the mouse-event callback that
            // MudIconButton expects, dropping the event arguments.
            builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnClosedClicked.InvokeAsync()));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "bb-modal-body");
            // Content larger than the body box scrolls inside it.
            builder.AddAttribute(18, "style", "overflow:auto");
            builder.AddContent(19, Dialog);
            builder.CloseElement();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "bb-modal-footer d-flex justify-end pt-2");
            builder.AddContent(22, Footer);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
