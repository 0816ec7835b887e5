/*
 * Lets an admin set compliance materials to off, white-label or BI-branded, and saves each change
 * at once. The initial option comes from the ComplianceMaterials setting combined with the
 * UseBiComplianceMaterials configuration value. A chip change is turned into two flags and sent in
 * a PUT; on success, the shared configuration service is reloaded.
 */
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Net.Http.Json;
using SolsaTec.Shared;

namespace SolsaTec.Client.Pages.Admin.Components.SiteSettings
{
    [Authorize]
    public partial class ComplianceConfig
    {
        /// <summary>
        /// The order matters only for display; each option maps to a pair of enabled and branded
        /// flags in OnChipChanged.
        /// </summary>
        private enum ComplianceConfigOptions
        {
            Off,
            Whitelabel,
            BIBranded
        }

        [Inject] private IClientConfigurationService ClientConfiguration { get; set; }
        [Inject] private HttpClient Http { get; set; }
        [Inject] private ISnackbar Snackbar { get; set; }

        private ComplianceConfigOptions InitialValue { get; set; }
        private ComplianceConfigOptions SelectedValue { get; set; }

        protected override void OnInitialized()
        {
            InitialValue = GetComplianceConfigOption();
            SelectedValue = InitialValue;
        }

        private async Task OnChipChanged(object chip)
        {
            var newSelectedValue = (ComplianceConfigOptions)chip;
            // Re-clicking the current option sends nothing.
            if (SelectedValue == newSelectedValue)
            {
                return;
            }

            // Example: Whitelabel gives IsEnabled true and UseBIBrandedMaterials false; BIBranded
            // gives true and true; Off gives false and false.
            var request = new ComplianceMaterialsClientConfigurationViewModel
            {
                Id = ClientConfiguration.ClientConfiguration.Id,
                IsEnabled = newSelectedValue != ComplianceConfigOptions.Off,
                UseBIBrandedMaterials = newSelectedValue == ComplianceConfigOptions.BIBranded
            };

            var response = await Http.PutAsJsonAsync("ClientConfiguration/ComplianceMaterials", request);
            if (response.IsSuccessStatusCode)
            {
                await ClientConfiguration.LoadConfig();
                Snackbar.Add("The setting Compliance Materials has been updated!", Severity.Success);
            }
            else
            {
                Snackbar.Add("Error updating the setting Compliance Materials.", Severity.Error);
            }

            // Assigned after the request whatever its outcome, so a later click on this same
            // option is ignored.
            SelectedValue = newSelectedValue;
        }

        private bool IsSelectedValue(ComplianceConfigOptions option)
        {
            // Compares with the value loaded at initialization, not with SelectedValue.
            return option == InitialValue;
        }

        private ComplianceConfigOptions GetComplianceConfigOption()
        {
            var setting = ClientConfiguration.ClientConfiguration.Settings.FirstOrDefault(s =>
                s.Type == Data.ClientSettingType.ComplianceMaterials);

            // Matches a missing setting or any setting whose Enabled is not true.
            if (setting is not { Enabled: true })
            {
                return ComplianceConfigOptions.Off;
            }

            // Exact, case-sensitive match on "true"; a missing setting gives null, which yields
            // Whitelabel.
            var useBiBranded = ClientConfiguration.ClientConfiguration.ClientConfigurationSettings
                .FirstOrDefault(s => s.Type == Data.ClientConfigurationSettingTypes.UseBiComplianceMaterials)
                ?.Value == "true";

            return useBiBranded ? ComplianceConfigOptions.BIBranded : ComplianceConfigOptions.Whitelabel;
        }
    }
}
