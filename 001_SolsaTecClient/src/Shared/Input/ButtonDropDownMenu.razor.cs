/*
 * Renders a vertical-ellipsis button that opens and closes a pushed-down popup listing the entries
 * of Menu.Items. Choosing an entry first closes the popup and then passes that entry to
 * OnMenuItemSelected. A click outside the whole control closes the popup only if it is open. The
 * _MenuOpened flag and the Telerik animation container's visibility flip together through
 * ToggleRowActionMenu, which is the only place either changes.
 */
using System.Threading.Tasks;
using BlazorClickOutsideComponent;
using SolsaTec.Client.Shared.Navigation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Input;

[Authorize]
public class ButtonDropDownMenu : ComponentBase
{
    /// <summary>
    /// Menu.Items is enumerated on every render, so Menu must be set before the first render.
    /// </summary>
    [Parameter]
    public MenuItem Menu { get; set; }

    [Parameter]
    public EventCallback<MenuItem> OnMenuItemSelected { get; set; }

    /// <summary>
    /// An entry can only be clicked while the popup is showing, so the toggle here always closes it
    /// before the parent is notified.
    /// </summary>
    protected async Task MenuItemSelected(MenuItem item)
    {
        await ToggleRowActionMenu();
        await OnMenuItemSelected.InvokeAsync(item);
    }

    public TelerikAnimationContainer AnimationContainer { get; set; }
    /// <summary>
    /// This flag records whether the popup is showing so that OnClickOutside can tell closing from
    /// opening; ToggleAsync cannot be asked which way it will go.
    /// </summary>
    private bool _MenuOpened;

    public async Task ToggleRowActionMenu()
    {
        _MenuOpened = !_MenuOpened;

        // AnimationContainer is assigned by the reference capture during rendering, so calling
        // this before the first render would dereference null.
        await AnimationContainer.ToggleAsync();

    }

    protected async Task OnClickOutside()
    {
        if (_MenuOpened)
            await ToggleRowActionMenu();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BlazorClickOutside>(0);
        // The button and the popup are both inside this wrapper, so clicks on either are not
        // treated as outside clicks.
        builder.AddAttribute(1, "OnClickOut", EventCallback.Factory.Create(this, OnClickOutside));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(3, "div");

            content.OpenComponent<TelerikButton>(4);
            content.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleRowActionMenu));
            content.AddAttribute(6, "Class", "w-100 text-center p-0 border-0 bg-transparent");
            content.AddAttribute(7, "ChildContent", (RenderFragment)(buttonContent =>
            {
                buttonContent.AddMarkupContent(8, "<span class=\"icon-elipses-vertical-icon text-primary font-weight-bold\"></span>");
            }));
            content.CloseComponent();

            content.AddMarkupContent(9, "\n\n        ");

            content.OpenElement(10, "div");
            content.AddAttribute(11, "class", "notification-container");
            content.AddAttribute(12, "style", "position: absolute; right: 0; min-height: 70px; min-width: 175px");

            content.OpenComponent<TelerikAnimationContainer>(13);
            content.AddAttribute(14, "AnimationType", AnimationType.PushDown);
            content.AddAttribute(15, "Class", "k-popup");
            content.AddAttribute(16, "ChildContent", (RenderFragment)(popupContent =>
            {
                popupContent.OpenElement(17, "div");
                popupContent.AddAttribute(18, "class", "list-group");
                popupContent.AddAttribute(19, "style", "width: 165px;");
                // The same sequence numbers, 20 to 25, are reused on each pass, which is how
                // Blazor expects looped content.
                foreach (var item in Menu.Items)
                {
                    popupContent.OpenElement(20, "button");
                    popupContent.AddAttribute(21, "type", "button");
                    popupContent.AddAttribute(22, "class", "list-group-item list-group-item-action border-0");
                    // Each lambda captures that pass's own item, so every button reports its own
                    // entry.
                    popupContent.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MenuItemSelected(item)));
                    // When Disabled is false, Blazor leaves the disabled attribute out entirely.
                    popupContent.AddAttribute(24, "disabled", item.Disabled);
                    popupContent.AddContent(25, item.Text);
                    popupContent.CloseElement();
                }
                popupContent.CloseElement();
            }));
            content.AddComponentReferenceCapture(26, value => AnimationContainer = (TelerikAnimationContainer)value);
            content.CloseComponent();

            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(27, "\n\n\n");
        builder.AddMarkupContent(28, "<style type=\"text/css\">\n    /* The specially positioned parent of the notification controls its position */\n    .notification-container {\n        position: absolute;\n        right: -30px;\n        /*min-width: 200px;*/\n    }\n</style>");
    }
}
