using static SolsaTec.Shared.ClientConfigurationViewModel;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Net.Http.Json;

namespace SolsaTec.Client.Pages.Admin.Components.SiteSettings;

[Authorize]
public partial class SiteSetting
{
    /// <summary>
    /// This client setting to setup in the component
    /// </summary>
    [Parameter]
    public ClientSetting ClientSetting { get; set; }

    /// <summary>
    /// This is the friendly name of the setting
    /// </summary>
    [Parameter]
    public string Name { get; set; }

    /// <summary>
    /// This is the user side description of what the setting will do
    /// </summary>
    [Parameter]
    public string Description { get; set; }

    /// <summary>
    /// This returns the setting object with the changes to wire up to the view layer or other components
    /// </summary>
    [Parameter]
    public EventCallback<ClientSetting> SettingUpdated { get; set; }

    [Inject]
    private IClientConfigurationService ClientConfigurationService { get; set; }
    [Inject]
    private HttpClient Http { get; set; }
    [Inject]
    private ISnackbar Snackbar { get; set; }

    /// <summary>
    /// Sets up the snack bar style
    /// </summary>
    protected override void OnInitialized()
    {
        Snackbar.Configuration.PositionClass = "mud-snackbar-location-top-center";
    }

    /// <summary>   
    /// Updates the client setting and shows a snack bar message
    /// </summary>
    /// <param name="setting"></param>
    /// <param name="value"></param>
    private async Task NavigationMenuSettingChangedHandler(ClientSetting setting, bool value, bool showSuccess = true)
    {
        var previousValue = setting.Enabled;
        setting.Enabled = value;
        var response = await Http.PutAsJsonAsync("ClientConfiguration/ClientSettings", setting);
        if (response.IsSuccessStatusCode)
        {
            await ClientConfigurationService.LoadConfig();
            if (showSuccess)
            {
                Snackbar.Add($"The setting {Name} has been updated!", Severity.Success);
            }
            await SettingUpdated.InvokeAsync(setting);
        }
        else
        {
            setting.Enabled = previousValue;
            Snackbar.Add($"Error updating the setting {Name}.", Severity.Error);
        }
    }
}
