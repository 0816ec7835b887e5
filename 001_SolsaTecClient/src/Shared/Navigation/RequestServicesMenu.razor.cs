/*
 * Shows a service-request menu only when IsGarvolinSite is true; otherwise it renders nothing and
 * skips all setup. On setup it builds one top-level Telerik menu item with two children and
 * subscribes to a static window-resize event that resizes that item's label. Dispose removes the
 * subscription under the same condition. Menu clicks either open the workflow popup or navigate to
 * the item's Url.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.AldaLor;
using SolsaTec.Client.Shared.Layout;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Navigation;

[Authorize]
public class RequestServicesMenu : ComponentBase, IDisposable
{
    [Parameter] public bool IsGarvolinSite { get; set; }
    private bool PopupIsVisible { get; set; }

    [Inject] private IBrowserWindowService BrowserWindowService { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;

    /// <summary>
    /// Bound to the TelerikMenu Data parameter. It holds only _topLevelMenuItem, so changing that
    /// item's Text changes what the menu shows.
    /// </summary>
    private List<MenuItem> _menuItems = new();

    private MenuItem _topLevelMenuItem = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsGarvolinSite)
        {
            builder.OpenComponent<TelerikMenu<MenuItem>>(0);
            builder.AddAttribute(1, "Data", _menuItems);
            builder.AddAttribute(2, "IconClassField", "IconClass");
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MenuItem>(this, item => OnMenuClicked(item)));
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\n    ");
            builder.OpenComponent<GentechWorkflowPopup>(5);
            // IsVisible and IsVisibleChanged form a two-way binding, so closing the popup writes
            // false back into PopupIsVisible.
            builder.AddAttribute(6, "IsVisible", PopupIsVisible);
            builder.AddAttribute(7, "IsVisibleChanged", EventCallback.Factory.Create<bool>(this, value => PopupIsVisible = value));
            builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        if (!IsGarvolinSite)
        {
            return;
        }
        
        // The static event holds a reference to this component until Dispose unsubscribes. That is
        // why Dispose repeats the IsGarvolinSite check used here.
        WindowResizeDispatcher.WindowResize += SetServiceRequestsTextBasedOnWindowSize;

        _topLevelMenuItem = new MenuItem
        {
            IconClass = "icon-service-request-icon mr-2 text-primary font-weight-bold",
            Items = new List<MenuItem> {new MenuItem { Text = "Request Services" }, new MenuItem { Text = "Manage Service Requests", Url = "/bifsworkflow" }}
        };

        _menuItems = new List<MenuItem>
        {
            _topLevelMenuItem
        };
        
        await SetServiceRequestsTextBasedOnWindowSize();
    }

    public void Dispose()
    {
        if (IsGarvolinSite)
        {
            WindowResizeDispatcher.WindowResize -= SetServiceRequestsTextBasedOnWindowSize;
        }
    }

    private async Task SetServiceRequestsTextBasedOnWindowSize()
    {
        var windowSize = await BrowserWindowService.GetBrowserWindowDimensionsAsync();
        // Example: a width of 768 or less gives an empty label, leaving only the icon; 1024 gives
        // "Service Requests".
        _topLevelMenuItem.Text = windowSize.Width <= 768 ? string.Empty : "Service Requests";
        // Needed because the resize event does not come from a Blazor UI event, so no re-render
        // happens on its own.
        StateHasChanged();
    }

    private void OnMenuClicked(MenuItem item)
    {
        // Matches the item by its display text. The "Request Services" child has no Url, so this
        // branch opens the popup instead.
        if (item.Text == "Request Services")
        {
            PopupIsVisible = true;

            return;
        }

        // The top-level item has no Url, so clicking it does nothing here.
        if (string.IsNullOrEmpty(item.Url))
        {
            return;
        }

        Navigation.NavigateTo(item.Url);
    }
}
