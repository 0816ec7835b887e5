/*
 * Lets an admin choose one of three training-material modes and saves the choice to the server. On
 * initialization the mode is worked out from the already loaded client configuration. Each chip
 * change sends a PUT carrying two flags, reloads the shared configuration on success, and shows a
 * success or error snackbar.
 */
using SolsaTec.Data;
using SolsaTec.Shared;
using static SolsaTec.Shared.ClientConfigurationViewModel;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Net.Http.Json;

namespace SolsaTec.Client.Pages.Admin.Components.SiteSettings;

[Authorize]
public partial class TrainingConfig
{
    /// <summary>
    /// The three modes map onto two flags: Off means disabled, AcceleratePage means enabled without
    /// SSO, and AccelerateSso means enabled with SSO.
    /// </summary>
    enum TrainingConfigOptions
    {
        Off,
        AcceleratePage,
        AccelerateSso
    }

    private TrainingConfigOptions InitialValue { get; set; }
    private TrainingConfigOptions SelectedValue { get; set; }

    [Inject]
    private IClientConfigurationService ClientConfiguration { get; set; }
    [Inject]
    private HttpClient Http { get; set; }
    [Inject]
    private ISnackbar Snackbar { get; set; }


    protected override void OnInitialized()
    {
        InitialValue = GetTrainingConfigOptions();
        SelectedValue= InitialValue;
    }

    /// <summary>
    /// Update the selected chip
    /// </summary>
    /// <param name="chip">Selected chip</param>
    private async Task OnChipChanged(object chip)
    {
        // The chip value must box a TrainingConfigOptions or the cast throws, and picking the mode
        // already selected sends no request.
        TrainingConfigOptions newSelectedValue = (TrainingConfigOptions)chip;
        if (SelectedValue != newSelectedValue)
        {
            // Choosing AcceleratePage, for example, sends IsEnabled true and EnableTrainingSSO
            // false, with the Id taken from the configuration currently loaded.
            var response = await Http.PutAsJsonAsync("ClientConfiguration/TrainingMaterials", new TrainingMaterialsClientConfigurationViewModel
            {
                Id = ClientConfiguration.ClientConfiguration.Id,
                IsEnabled = newSelectedValue != TrainingConfigOptions.Off,
                EnableTrainingSSO = newSelectedValue == TrainingConfigOptions.AccelerateSso
            });
            if (response.IsSuccessStatusCode)
            {
                // Reloading lets every consumer of the configuration service see the saved flags.
                await ClientConfiguration.LoadConfig();
                Snackbar.Add($"The setting Training Materials has been updated!", Severity.Success);
            }
            else
            {
                Snackbar.Add($"Error updating the setting Training Materials.", Severity.Error);
            }
            SelectedValue = newSelectedValue;
        }
    }

    /// <summary>
    /// Compares if the passed in option is the selected value
    /// </summary>
    /// <param name="option">Option to compare</param>
    /// <returns>True if the selected option is passed, else False</returns>
    private bool IsSelectedValue(TrainingConfigOptions option)
    {
        // Compares against the mode read at initialization, not against later chip changes.
        return option == InitialValue;
    }

    /// <summary>
    /// Gets the training confgiguration value
    /// </summary>
    /// <returns>TrainingConfigOptions</returns>
    private TrainingConfigOptions GetTrainingConfigOptions()
    {
        // A missing or disabled TrainingMaterials setting returns Off before the SSO setting is
        // looked at.
        ClientSetting trainingMaterials = ClientConfiguration.ClientConfiguration.Settings.FirstOrDefault(s => s.Type == ClientSettingType.TrainingMaterials);
        if (trainingMaterials == null || !trainingMaterials.Enabled)
            return TrainingConfigOptions.Off;

        ClientConfigurationSetting accelerateSingleSignOn = ClientConfiguration.ClientConfiguration.ClientConfigurationSettings.FirstOrDefault(s => s.Type == ClientConfigurationSettingTypes.EnableTrainingSSO);
        // Only the exact string "true" selects SSO, so "True" or a missing entry gives
        // AcceleratePage.
        if (accelerateSingleSignOn == null || accelerateSingleSignOn.Value != "true")
            return TrainingConfigOptions.AcceleratePage;

        return TrainingConfigOptions.AccelerateSso;
    }
}
