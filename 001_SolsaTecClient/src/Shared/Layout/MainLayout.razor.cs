/*
 * Keeps the side menu's collapsed state and the privacy window flag that the layout markup binds
 * to. The menu collapses automatically at widths of 768 pixels or less, both on start-up and on
 * every window resize, until the user toggles it by hand. A click in the main area collapses an
 * open menu on small screens. The resize subscription is taken at initialisation and released in
 * Dispose.
 */
using System.Text.Json;
using SolsaTec.Client.Services;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.Authentication;
using SolsaTec.Client.Shared.Navigation;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.FeatureManagement;
using MudBlazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.Layout;

[Authorize]
public partial class MainLayout : LayoutComponentBase, IDisposable
{
    [Inject] private IFeatureManager FeatureManager { get; set; }
    [Inject] private IBrowserWindowService BrowserWindowService { get; set; }
    [Inject] private ILogger<MainLayout> Log { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IClientConfigurationService ClientConfiguration { get; set; }
    
    private bool _collapseNavMenu;
    private bool _policyPrivacyVisible;
    /// <summary>
    /// Once true, resize events no longer change the menu state.
    /// </summary>
    private bool _userToggledNavMenu;
    private MudTheme BusinessBuilderMudTheme = new MudTheme()
    {
        PaletteLight = new PaletteLight()
        {
            Primary = "#14375E",
            ErrorContrastText = "#000000",
            TableStriped = "#EEE"
        },
    };
    
    private string NavMenuCssClass => _collapseNavMenu ? "collapse" : string.Empty;
    
    private string GarvolinContainerClass => ClientConfiguration.ClientConfiguration.IsGARVOLIN() ? "bifscontainer" : string.Empty;
    
    private bool IsGarvolinSite => ClientConfiguration.ClientConfiguration.IsGARVOLIN();

    /// <summary>
    /// Only collapses, never expands: an open menu at width 700 collapses, and at 1024 nothing
    /// changes.
    /// </summary>
    private async void MainClick()
    {
        var dim = await BrowserWindowService.GetBrowserWindowDimensionsAsync();
        if ((!_collapseNavMenu) && (dim.Width <= 768))
        {
            _collapseNavMenu = !_collapseNavMenu;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Marks a manual choice so later resizes don't override it.
    /// </summary>
    private void ToggleNavMenu()
    {
        _userToggledNavMenu = true;
        _collapseNavMenu = !_collapseNavMenu;
        StateHasChanged();
    }

    private void ShowPrivacyPolicy()
    {
        _policyPrivacyVisible = true;
    }

    protected override async Task OnInitializedAsync()
    {
        await SetCollapseNavMenuBasedOnBrowserSize();
        // Subscribes after the first sizing; Dispose removes this handler so the dispatcher stops
        // calling a discarded layout.
        WindowResizeDispatcher.WindowResize += SetCollapseNavMenuBasedOnBrowserSize;
    }

    public void Dispose()
    {
        WindowResizeDispatcher.WindowResize -= SetCollapseNavMenuBasedOnBrowserSize;
    }

    private async Task SetCollapseNavMenuBasedOnBrowserSize()
    {
        if (_userToggledNavMenu)
            return;
        
        var dim = await BrowserWindowService.GetBrowserWindowDimensionsAsync();
        // A width of exactly 768 still collapses, while 769 expands.
        _collapseNavMenu = dim.Width <= 768;
        StateHasChanged();
    }
}
