// Stand-in for Telerik UI for Blazor (not served here): TelerikWindow (a fixed <div> over an optional modal overlay,
// closed by its "Close" WindowAction), loaders, the animation container, context menu, tooltip and media query.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor;

namespace Telerik.Blazor.Components
{
    /// <summary>
    /// Centered is never read, so every window gets the same Popup.CenteredStyle whatever its
    /// value. Telerik's window places itself by Centered, or else by Top and Left.
    /// </summary>
    public class TelerikWindow : ComponentBase
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public RenderFragment WindowTitle { get; set; }
        [Parameter] public RenderFragment WindowContent { get; set; }
        [Parameter] public RenderFragment WindowActions { get; set; }
        [Parameter] public bool Modal { get; set; }
        [Parameter] public bool Centered { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public string Class { get; set; }

        internal async Task Close()
        {
            Visible = false;
            StateHasChanged();
            await VisibleChanged.InvokeAsync(false);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            if (Modal) b.AddMarkupContent(0, Popup.OverlayMarkup);
            b.OpenElement(1, "div");
            b.AddAttribute(2, "class", "k-window " + Class);
            b.AddAttribute(3, "role", "dialog");
            b.AddAttribute(4, "style", Popup.CenteredStyle + (Width == null ? "" : $"width:{Width};") + (Height == null ? "" : $"height:{Height};"));
            b.OpenElement(5, "div");
            b.AddAttribute(6, "class", "k-window-titlebar");
            b.AddAttribute(7, "style", "display:flex;justify-content:space-between;align-items:center");
            b.OpenElement(8, "span");
            b.AddAttribute(9, "class", "k-window-title");
            b.AddContent(10, WindowTitle);
            b.CloseElement();
            b.OpenElement(11, "div");
            b.AddAttribute(12, "class", "k-window-actions");
            b.OpenComponent<CascadingValue<TelerikWindow>>(13);
            b.AddAttribute(14, "Value", this);
            b.AddAttribute(15, "IsFixed", true);
            b.AddAttribute(16, "ChildContent", WindowActions);
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(17, "div");
            b.AddAttribute(18, "class", "k-window-content");
            b.AddAttribute(19, "style", "overflow:auto;flex:1");
            b.AddContent(20, WindowContent);
            b.CloseElement();
            b.CloseElement();
        }
    }

    /// <summary>A title-bar button; OnClick replaces the built-in action, else "Close" closes the window.</summary>
    public class WindowAction : ComponentBase
    {
        [CascadingParameter] TelerikWindow Window { get; set; }
        [Parameter] public string Name { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

        /// <summary>
        /// Only "Close" has a built-in action here. Any other name, such as Minimize or Maximize,
        /// gives a button that does nothing unless OnClick is set, whereas Telerik's window
        /// minimizes or maximizes itself for those names.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder b)
            => Popup.Button(b, 0, Name == "Close" ? "\u00d7" : Name, "k-button k-flat k-window-action",
                EventCallback.Factory.Create<MouseEventArgs>(this, e =>
                    OnClick.HasDelegate ? OnClick.InvokeAsync(e) : Name == "Close" ? Window.Close() : Task.CompletedTask));
    }

    public class TelerikLoader : ComponentBase
    {
        [Parameter] public LoaderType Type { get; set; }
        [Parameter] public string Size { get; set; } = "md";
        [Parameter] public string ThemeColor { get; set; } = "primary";
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public string Class { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            // Any Type other than Pulsing, including ConvergingSpinner, renders as the infinite
            // spinner here. Telerik draws each loader type in its own way.
            var type = Type == LoaderType.Pulsing ? "pulsing" : "infinite-spinner";
            b.AddMarkupContent(0, $"<span class=\"k-loader k-loader-{Size} k-loader-{ThemeColor} k-loader-{type} {Class}\" role=\"status\" aria-label=\"Loading\">"
                + "<span class=\"k-loader-segment\">.</span><span class=\"k-loader-segment\">.</span><span class=\"k-loader-segment\">.</span></span>");
        }
    }

    /// <summary>While Visible, covers its positioned parent with an overlay holding Template or a loader.</summary>
    public class TelerikLoaderContainer : ComponentBase
    {
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public string OverlayThemeColor { get; set; } = "dark";
        [Parameter] public RenderFragment Template { get; set; }
        [Parameter] public string Class { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-loader-container " + Class);
            b.AddAttribute(2, "style", "position:absolute;inset:0;z-index:9999;display:flex;align-items:center;justify-content:center");
            b.AddMarkupContent(3, $"<div class=\"k-loader-container-overlay k-overlay-{OverlayThemeColor}\" style=\"position:absolute;inset:0;opacity:.5;background:{(OverlayThemeColor == "light" ? "#fff" : "#000")}\"></div>");
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", "k-loader-container-inner");
            b.AddAttribute(6, "style", "position:relative");
            if (Template != null) b.AddContent(7, Template);
            else
            {
                b.OpenComponent<TelerikLoader>(8);
                b.CloseComponent();
            }
            b.CloseElement();
            b.CloseElement();
        }
    }

    /// <summary>Shows its content while toggled open.</summary>
    public class TelerikAnimationContainer : ComponentBase
    {
        /// <summary>
        /// AnimationType is ignored, so the content appears and vanishes at once. Telerik's
        /// container plays the chosen animation when it shows or hides.
        /// </summary>
        [Parameter] public AnimationType AnimationType { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        bool _shown;

        public Task ToggleAsync()
        {
            _shown = !_shown;
            StateHasChanged();
            return Task.CompletedTask;
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!_shown) return;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-animation-container " + Class);
            b.AddContent(2, ChildContent);
            b.CloseElement();
        }
    }

    /// <summary>Shows Template(Data) at the given viewport point until hidden or clicked outside.</summary>
    public class TelerikContextMenu<TItem> : ComponentBase
    {
        /// <summary>
        /// Selector is never read, so right-clicking the matching elements opens nothing; the menu
        /// opens only through ShowAsync. Telerik opens its context menu on those elements by
        /// itself.
        /// </summary>
        [Parameter] public string Selector { get; set; }
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public RenderFragment<IEnumerable<TItem>> Template { get; set; }
        (double X, double Y)? _at;

        public Task ShowAsync(double x, double y) => Place((x, y));
        public Task HideAsync() => Place(null);

        Task Place((double, double)? at)
        {
            _at = at;
            StateHasChanged();
            return Task.CompletedTask;
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (_at is not { } at) return;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "style", "position:fixed;inset:0;z-index:10002");
            b.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideAsync));
            b.CloseElement();
            b.OpenElement(3, "div");
            b.AddAttribute(4, "class", "k-context-menu k-menu-group");
            b.AddAttribute(5, "style", string.Create(CultureInfo.InvariantCulture, $"position:fixed;left:{at.X}px;top:{at.Y}px;z-index:10003;background:#fff"));
            if (Template != null) b.AddContent(6, Template(Data));
            b.CloseElement();
        }
    }

    /// <summary>The targets' title attributes already show as the browser's own tooltips.</summary>
    public class TelerikTooltip : ComponentBase
    {
        /// <summary>
        /// Every parameter is ignored and the component renders nothing. Telerik's tooltip draws
        /// its own popup next to the targets.
        /// </summary>
        [Parameter] public string TargetSelector { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public TooltipPosition Position { get; set; }
    }

    /// <summary>Reports through OnChange whether the CSS media query matches, at first render and on every change.</summary>
    public class TelerikMediaQuery : ComponentBase, IDisposable
    {
        static readonly ConcurrentDictionary<string, TelerikMediaQuery> Live = new();
        readonly string _key = Guid.NewGuid().ToString("N");

        [Inject] IJSRuntime JS { get; set; }
        [Parameter] public string Media { get; set; }
        [Parameter] public EventCallback<bool> OnChange { get; set; }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender) return;
            Live[_key] = this;
            var query = JsonSerializer.Serialize(Media);
            var matches = await JS.InvokeAsync<bool>("eval",
                $"(() => {{ const q = window.matchMedia({query}); q.addEventListener('change', e => DotNet.invokeMethodAsync('{typeof(TelerikMediaQuery).Assembly.GetName().Name}', 'TelerikMediaQueryChanged', '{_key}', e.matches)); return q.matches; }})()");
            await OnChange.InvokeAsync(matches);
        }

        [JSInvokable("TelerikMediaQueryChanged")]
        public static Task Changed(string key, bool matches)
            => Live.TryGetValue(key, out var query) ? query.InvokeAsync(() => query.OnChange.InvokeAsync(matches)) : Task.CompletedTask;

        public void Dispose() => Live.TryRemove(_key, out _);
    }
}
