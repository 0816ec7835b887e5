// Stands in for the BlazorClickOutsideComponent package: wraps its content and raises OnClickOut when the user
// clicks anywhere in the document outside it (document listener in wwwroot/BlazorClickOutsideComponent.js).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace BlazorClickOutsideComponent
{
    public class BlazorClickOutside : ComponentBase, IAsyncDisposable
    {
        [Inject] private IJSRuntime JS { get; set; }

        [Parameter] public EventCallback OnClickOut { get; set; }

        [Parameter] public RenderFragment ChildContent { get; set; }

        private ElementReference _element;
        private DotNetObjectReference<BlazorClickOutside> _self;
        private IJSObjectReference _listener;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddElementReferenceCapture(1, element => _element = element);
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender)
                return;
            _self = DotNetObjectReference.Create(this);
            var module = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/Packages/BlazorClickOutsideComponent.js");
            _listener = await module.InvokeAsync<IJSObjectReference>("listen", _element, _self);
        }

        [JSInvokable]
        public Task ClickedOutside() => OnClickOut.InvokeAsync();

        public async ValueTask DisposeAsync()
        {
            if (_listener != null)
                await _listener.InvokeVoidAsync("dispose");
            _self?.Dispose();
        }
    }
}
