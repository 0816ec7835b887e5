/*
 * Lets an admin pick one of three levels for the Life Status Update Report and case notes, and
 * sends the choice to the server. On initialization the current level is derived from the loaded
 * client configuration, and the stored notification email is read. A chip change updates the
 * selection and saves at once, except for the case-note level: that one only records the choice,
 * so the email can be set through LinkTextChipChanged before Save is called. After a successful
 * save, the shared configuration service is reloaded so later reads see the new flags.
 */
using SolsaTec.Data;
using SolsaTec.Shared;
using static SolsaTec.Shared.ClientConfigurationViewModel;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.FeatureManagement;
using MudBlazor;
using System.Net.Http.Json;

namespace SolsaTec.Client.Pages.Admin.Components.SiteSettings
{
    [Authorize]
    public partial class CaseNoteConfig
    {

        /// <summary>
        /// Levels run from nothing enabled, to the report alone, to the report plus case notes with
        /// a notification email.
        /// </summary>
        private enum ConfigOptions
        {
            Off,
            Standard,
            CaseNoteEnabled
        }

        [Parameter]
        public ClientSetting ClientSetting { get; set; }

        [Inject]
        private ISnackbar Snackbar { get; set; }
        [Inject]
        private HttpClient Http { get; set; }
        [Inject]
        private IFeatureManager FeatureManager { get; set; }
        [Inject]
        private IClientConfigurationService ClientConfiguration { get; set; }

        /// <summary>
        /// Set once at initialization and not changed afterwards, so IsSelectedValue keeps
        /// reporting the level that was loaded at startup.
        /// </summary>
        private ConfigOptions InitialValue { get; set; }
        /// <summary>
        /// The current choice, which OnChipChanged changes before any save.
        /// </summary>
        private ConfigOptions SelectedValue { get; set; }

        /// <summary>
        /// Holds the CaseNotificationEmail configuration value, or null if that setting is absent;
        /// it is sent only with the case-note level.
        /// </summary>
        private string _notificationEmail;
        private bool _loading = false;

        protected override void OnInitialized()
        {
            _loading = true;
            // This is set on the injected snackbar's configuration, so it also applies to later
            // messages shown through the same instance.
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.TopCenter;
            InitialValue = GetConfigOption();
            SelectedValue = InitialValue;
            _notificationEmail = ClientConfiguration.ClientConfiguration.ClientConfigurationSettings.FirstOrDefault(x => x.Type == ClientConfigurationSettingTypes.CaseNotificationEmail)?.Value;
            _loading = false;
        }

        private async Task Save()
        {
            CaseNoteClientConfigurationViewModel updateRequest;
            // Each level maps to a pair of report and note flags. The email is sent only for
            // CaseNoteEnabled and is cleared to null otherwise. Any value outside the enum falls
            // through to the Off mapping.
            switch (SelectedValue)
            {
                case ConfigOptions.Standard:
                    updateRequest = new CaseNoteClientConfigurationViewModel()
                    {
                        Id = ClientConfiguration.ClientConfiguration.Id,
                        IsReportEnabled = true,
                        IsNoteEnabled = false,
                        CaseNoteNotificationEmail = null
                    };
                    break;
                case ConfigOptions.CaseNoteEnabled:
                    updateRequest = new CaseNoteClientConfigurationViewModel()
                    {
                        Id = ClientConfiguration.ClientConfiguration.Id,
                        IsReportEnabled = true,
                        IsNoteEnabled = true,
                        CaseNoteNotificationEmail = _notificationEmail
                    };
                    break;
                case ConfigOptions.Off:
                default:
                    updateRequest = new CaseNoteClientConfigurationViewModel()
                    {
                        Id = ClientConfiguration.ClientConfiguration.Id,
                        IsReportEnabled = false,
                        IsNoteEnabled = false,
                        CaseNoteNotificationEmail = null
                    };
                    break;
            }

            var response = await Http.PutAsJsonAsync("ClientConfiguration/LifeCaseNote", updateRequest);
            // On failure, only an error message is shown; SelectedValue keeps the new choice and
            // is not rolled back.
            if (response.IsSuccessStatusCode)
            {
                // Reloading refreshes the shared ClientConfiguration, so GetConfigOption and other
                // readers see the saved flags.
                await ClientConfiguration.LoadConfig();
                Snackbar.Add("Life Status Update Report setting successfully updated!", Severity.Success);
            }
            else
            {
                Snackbar.Add("Error updating Life Status Update Report setting.", Severity.Error);
            }
        }

        private async void OnChipChanged(object chip)
        {
            var newSelectedValue = (ConfigOptions)chip;
            // Clicking the chip that is already selected sends no request.
            if (SelectedValue == newSelectedValue)
            {
                return;
            }

            SelectedValue = newSelectedValue;
            // The case-note level needs an email first, so it is not saved here; saving is left to
            // an explicit Save call.
            if (SelectedValue == ConfigOptions.CaseNoteEnabled)
            {
                return;
            }

            await Save();
        }

        private void LinkTextChipChanged(object chip)
        {
            // The chip value must be a string, or the cast throws.
            _notificationEmail = (string)chip;
        }

        private bool IsSelectedValue(ConfigOptions option)
        {
            return option == InitialValue;
        }

        /// <summary>
        /// Example: LifeStatusReport is enabled, CaseNote is enabled, and the email is empty, which
        /// gives Standard. If LifeStatusReport is missing or disabled, the result is Off before
        /// CaseNote is checked at all.
        /// </summary>
        private ConfigOptions GetConfigOption()
        {
            var reportSetting = ClientConfiguration.ClientConfiguration.Settings.FirstOrDefault(s => s.Type == ClientSettingType.LifeStatusReport);
            var notificationEmail = ClientConfiguration.ClientConfiguration.ClientConfigurationSettings.FirstOrDefault(x => x.Type == ClientConfigurationSettingTypes.CaseNotificationEmail)?.Value;

            if (reportSetting == null || reportSetting.Enabled == false)
            {
                return ConfigOptions.Off;
            }

            var noteSetting = ClientConfiguration.ClientConfiguration.Settings.FirstOrDefault(s => s.Type == ClientSettingType.LifeStatusReport);
            var caseNoteSetting = ClientConfiguration.ClientConfiguration.Settings.FirstOrDefault(s => s.Type == ClientSettingType.CaseNote);

            if (noteSetting == null || noteSetting.Enabled == false)
            {
                return ConfigOptions.Off;
            }

            if (caseNoteSetting == null || caseNoteSetting.Enabled == false)
            {
                return ConfigOptions.Standard;
            }

            // Case notes count as enabled only when an email is also stored; without one, the
            // level shown is Standard.
            if (!string.IsNullOrEmpty(notificationEmail))
            {
                return ConfigOptions.CaseNoteEnabled;
            }

            return ConfigOptions.Standard;
        }
    }
}
