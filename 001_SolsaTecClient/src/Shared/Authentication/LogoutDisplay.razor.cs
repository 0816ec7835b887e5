/*
 * Shows a signed-in user a profile dropdown with a sign-out entry, and sends anyone else to the
 * login redirect. OnInitializedAsync awaits the cascading authentication state, reads the logout
 * URL claim, builds the child items and the top-level avatar item, sets its caption from the
 * current window width, and only then publishes the list to the menu, so the first render shows an
 * empty menu. After that, a static resize event re-runs the caption logic, which is why Dispose
 * must remove the handler. Clicking the sign-out item disables it and forces a full page load to
 * the logout URL.
 */
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.Layout;
using SolsaTec.Client.Shared.Navigation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Security.Claims;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Authentication;

[Authorize]
public class LogoutDisplay : ComponentBase, IDisposable
{
    /// <summary>
    /// Supplied by an ancestor that cascades the authentication state; when none does,
    /// initialization stops early and the menu list stays empty.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState>? AuthenticationStateTask { get; set; }

    /// <summary>
    /// When true, the Profile entry is left out, so the dropdown holds only Sign Out.
    /// </summary>
    [Parameter]
    public bool IsGarvolinSite { get; set; } = false;

    [Inject]
    private IBrowserWindowService BrowserWindowService { get; set; } = null!;

    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    /// <summary>
    /// Holds the logout claim value; OnMenuClicked compares item URLs against it to recognise the
    /// sign-out entry, and it stays empty for unauthenticated users.
    /// </summary>
    private string _logoutUrl = string.Empty;
    /// <summary>
    /// Shared by reference with _menuItems, so SetNameBasedOnWindowSize can change its Text in
    /// place on each resize and the menu picks up the new caption on the next render.
    /// </summary>
    private MenuItem _topLevelProfileMenuItem = new();
    private List<MenuItem> _menuItems = new();
    /// <summary>
    /// Kept so later resize callbacks can read the given_name claim without awaiting the
    /// authentication state again.
    /// </summary>
    private ClaimsPrincipal? _user;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the renderer can match frames between renders;
        // keep each one constant and unique when editing.
        builder.OpenComponent<AuthorizeView>(0);
        // The Authorized fragment ignores its AuthenticationState context and reads _menuItems,
        // which stays empty until OnInitializedAsync assigns it.
        builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => menuBuilder =>
        {
            menuBuilder.OpenComponent<TelerikMenu<MenuItem>>(2);
            // The field names below must match property names on MenuItem, since the menu reads
            // the icon and URL through them.
            menuBuilder.AddAttribute(3, "Data", _menuItems);
            menuBuilder.AddAttribute(4, "IconField", "IconClass");
            menuBuilder.AddAttribute(5, "UrlField", "Url");
            // Clicks go through an EventCallback bound to this component, so the component
            // re-renders after OnMenuClicked runs and the disabled state shows.
            menuBuilder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MenuItem>(this, item => OnMenuClicked(item)));
            menuBuilder.CloseComponent();
        }));
        builder.AddAttribute(7, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => redirectBuilder =>
        {
            // Unauthenticated visitors get RedirectToLogin, which navigates away as soon as it
            // initializes.
            redirectBuilder.OpenComponent<RedirectToLogin>(8);
            redirectBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // No cascaded state means there is no user to show, so the menu remains empty.
        if (AuthenticationStateTask == null)
        {
            return;
        }

        _user = (await AuthenticationStateTask).User;

        // The != true test covers both a null Identity and IsAuthenticated being false; either way
        // no menu is built and no resize handler is added.
        if (_user.Identity?.IsAuthenticated != true)
        {
            return;
        }

        // A missing claim leaves the URL empty, so the Sign Out item then carries an empty Url.
        _logoutUrl = _user.FindFirst("bff:logout_url")?.Value ?? string.Empty;

        List<MenuItem> childMenuItems = new();
        // Example: IsGarvolinSite false yields [Profile, Sign Out]; true yields [Sign Out] only.
        if (IsGarvolinSite == false)
        {
            childMenuItems.Add(new MenuItem { Text = "Profile", Url = "/profile" });
        }
        childMenuItems.Add(new MenuItem { Text = "Sign Out", Url = _logoutUrl });

        _topLevelProfileMenuItem = new MenuItem
        {
            IconClass = "icon-avatar-icon mr-2 text-primary font-weight-bold",
            Items = childMenuItems
        };

        // Awaited before the list is assigned, so the first populated render already shows the
        // right caption.
        await SetNameBasedOnWindowSize();
        _menuItems = new() { _topLevelProfileMenuItem };

        // Subscribing after the first sizing means later resizes update the caption; the static
        // event keeps this instance reachable until Dispose unsubscribes.
        WindowResizeDispatcher.WindowResize += SetNameBasedOnWindowSize;
    }

    public void Dispose()
    {
        // Removing a handler that was never added, as when the user was not authenticated, does
        // nothing, so Dispose needs no guard.
        WindowResizeDispatcher.WindowResize -= SetNameBasedOnWindowSize;
    }

    private void OnMenuClicked(MenuItem item)
    {
        // Only the sign-out entry matches; Profile falls through and is left to the menu's own Url
        // handling.
        if (item.Url == _logoutUrl)
        {
            item.Disabled = true; // Hiding the dom element does not work so we are disabling the action instead.

            // forceLoad bypasses the client-side router, so the browser sends a real request to
            // the logout endpoint.
            Navigation.NavigateTo(_logoutUrl, forceLoad: true);
        }
    }

    private async Task SetNameBasedOnWindowSize()
    {
        var newDimensions = await BrowserWindowService.GetBrowserWindowDimensionsAsync();

        // Example: at width 1024 the caption is the given_name claim, or empty if the claim is
        // missing; at 768 or less it is empty, leaving only the avatar icon.
        _topLevelProfileMenuItem.Text = newDimensions.Width > 768 ? _user?.FindFirst("given_name")?.Value ?? string.Empty : string.Empty;

        // Requested explicitly because resize callbacks do not come through a component event
        // handler, so nothing else would trigger a re-render.
        StateHasChanged();
    }
}
