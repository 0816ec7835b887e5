// Stand-in for Telerik UI for Blazor (not served here): enums, AddTelerikBlazor(), TelerikRootComponent and the
// DialogFactory it cascades (confirm/alert dialogs rendered as plain HTML).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace Telerik.Blazor
{
    public enum ButtonType { Submit, Button }
    public enum ValidationEvent { Change }
    public enum ChartSeriesType { Bar, Line, Pie, Donut }
    public enum RenderingMode { Canvas }
    public enum ChartSeriesLabelsPosition { InsideEnd }
    public enum GridFilterMode { None, FilterRow, FilterMenu }
    public enum GridScrollMode { Scrollable, Virtual }
    public enum GridEditMode { Inline }
    public enum AnimationType { PushDown }
    public enum RadioGroupLayout { Horizontal }
    public enum TabPosition { Top, Left }
    public enum UploadOperationType { Upload }

    /// <summary>Cascaded by TelerikRootComponent; shows one confirm or alert dialog at a time.</summary>
    public class DialogFactory
    {
        readonly Func<string, string, bool, Task<bool>> _show;
        internal DialogFactory(Func<string, string, bool, Task<bool>> show) => _show = show;
        public Task<bool> ConfirmAsync(string text, string title = "Confirm") => _show(text, title, true);
        public Task AlertAsync(string text, string title = "Alert") => _show(text, title, false);
    }
}

namespace Telerik.Blazor.Components
{
    public enum LoaderType { Pulsing, InfiniteSpinner }
    public enum TooltipPosition { Top, Bottom, Right }
    public enum TreeViewSelectionMode { Single }

    public class TelerikRootComponent : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        readonly DialogFactory _dialogs;
        (string Text, string Title, bool Confirm, TaskCompletionSource<bool> Done)? _dialog;

        public TelerikRootComponent() => _dialogs = new DialogFactory(Show);

        Task<bool> Show(string text, string title, bool confirm)
        {
            var done = new TaskCompletionSource<bool>();
            _dialog = (text, title, confirm, done);
            InvokeAsync(StateHasChanged);
            return done.Task;
        }

        void Close(bool result)
        {
            var done = _dialog?.Done;
            _dialog = null;
            done?.TrySetResult(result);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<CascadingValue<DialogFactory>>(0);
            b.AddAttribute(1, "Value", _dialogs);
            b.AddAttribute(2, "IsFixed", true);
            b.AddAttribute(3, "ChildContent", ChildContent);
            b.CloseComponent();
            if (_dialog is not { } d) return;
            b.AddMarkupContent(4, Popup.OverlayMarkup);
            b.OpenElement(5, "div");
            b.AddAttribute(6, "class", "k-window k-dialog");
            b.AddAttribute(7, "style", Popup.CenteredStyle + "min-width:300px;");
            b.AddMarkupContent(8, $"<div class=\"k-window-titlebar\"><span class=\"k-window-title\">{System.Net.WebUtility.HtmlEncode(d.Title)}</span></div>");
            b.OpenElement(9, "div");
            b.AddAttribute(10, "class", "k-window-content");
            b.AddContent(11, d.Text);
            b.CloseElement();
            b.OpenElement(12, "div");
            b.AddAttribute(13, "class", "k-dialog-buttongroup k-actions");
            Popup.Button(b, 14, "OK", "k-button k-primary", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(true)));
            if (d.Confirm) Popup.Button(b, 15, "Cancel", "k-button", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(false)));
            b.CloseElement();
            b.CloseElement();
        }
    }

    /// <summary>Markup shared by the window, dialogs and menus.</summary>
    internal static class Popup
    {
        public const string OverlayMarkup = "<div class=\"k-overlay\" style=\"position:fixed;inset:0;background:rgba(0,0,0,.4);z-index:10000\"></div>";
        public const string CenteredStyle = "position:fixed;z-index:10001;top:50%;left:50%;transform:translate(-50%,-50%);background:#fff;display:flex;flex-direction:column;max-width:100vw;max-height:100vh;";

        public static void Button(RenderTreeBuilder b, int sequence, string text, string cssClass, EventCallback<MouseEventArgs> onClick)
        {
            b.OpenRegion(sequence);
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", cssClass);
            b.AddAttribute(3, "onclick", onClick);
            b.AddContent(4, text);
            b.CloseElement();
            b.CloseRegion();
        }
    }

    /// <summary>Renders its content after the siblings before it in the same parent have taken their new
    /// parameters (children registering with a parent, e.g. grid columns, are then up to date).</summary>
    internal sealed class Deferred : ComponentBase
    {
        [Parameter] public RenderFragment Content { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder builder) => Content?.Invoke(builder);

        public static void Render(RenderTreeBuilder b, int sequence, RenderFragment content)
        {
            b.OpenComponent<Deferred>(sequence);
            b.AddAttribute(sequence + 1, "Content", content);
            b.CloseComponent();
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// Returns the collection unchanged and registers nothing. Telerik's AddTelerikBlazor adds the
    /// services its components rely on.
    /// </summary>
    public static class TelerikServiceCollectionExtensions
    {
        /// <summary>The stand-in components need no services of their own.</summary>
        public static IServiceCollection AddTelerikBlazor(this IServiceCollection services) => services;
    }
}
