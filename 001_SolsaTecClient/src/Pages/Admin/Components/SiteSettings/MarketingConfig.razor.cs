/*
 * Renders an admin settings row for choosing how marketing materials are offered: Off, Whitelabel
 * or BI Branded. OnInitialized derives the current option from two sources, the Enabled flag of a
 * MarketingMaterials client setting and the value of a separate configuration setting. That option
 * is kept as both InitialValue and SelectedValue. There is no Save button: each chip click that
 * differs from SelectedValue is PUT at once to ClientConfiguration/MarketingMaterials as two
 * booleans. After that the configuration is reloaded on success and a snackbar reports the result.
 */
using SolsaTec.Shared;
using SolsaTec.Shared.Components;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Net.Http.Json;

namespace SolsaTec.Client.Pages.Admin.Components.SiteSettings
{
    [Authorize]
    public class MarketingConfig : ComponentBase
    {
        [Inject]
        private IClientConfigurationService ClientConfiguration { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        [Inject]
        private ISnackbar Snackbar { get; set; }

        private enum MarketingConfigOptions
        {
            Off,
            Whitelabel,
            BIBranded,
        }

        /// <summary>
        /// InitialValue is set once in OnInitialized and decides which chip renders as Default.
        /// SelectedValue follows the last chosen option so that clicking the same option again
        /// sends nothing.
        /// </summary>
        private MarketingConfigOptions InitialValue { get; set; }
        private MarketingConfigOptions SelectedValue { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 3);
            builder.AddAttribute(2, "Class", "align-self-center pa-0 pl-4");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "Marketing Materials")));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(4);
            builder.AddAttribute(5, "xs", 9);
            builder.AddAttribute(6, "Class", "align-self-center pa-0");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudChipSet<object>>(0);
                itemBuilder.AddAttribute(1, "SelectionMode", SelectionMode.SingleSelection);
                // The async OnChipChanged handler runs the whole save, so a chip click alone
                // persists the choice.
                itemBuilder.AddAttribute(2, "SelectedValueChanged", EventCallback.Factory.Create<object>(this, OnChipChanged));
                itemBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(chipBuilder =>
                {
                    RenderChip(chipBuilder, 0, MarketingConfigOptions.Off, "Off");
                    RenderChip(chipBuilder, 1, MarketingConfigOptions.Whitelabel, "Whitelabel");
                    RenderChip(chipBuilder, 2, MarketingConfigOptions.BIBranded, "BI Branded");
                }));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderChip(RenderTreeBuilder builder, int sequence, MarketingConfigOptions option, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudChip<object>>(0);
            builder.AddAttribute(1, "Value", (object)option);
            builder.AddAttribute(2, "SelectedColor", Color.Primary);
            builder.AddAttribute(3, "Variant", Variant.Text);
            // Default comes from InitialValue, not SelectedValue, so on a re-render the
            // preselected chip is the one loaded at startup.
            builder.AddAttribute(4, "Default", (bool?)IsSelectedValue(option));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override void OnInitialized()
        {
            InitialValue = GetMarketingConfigOption();
            SelectedValue = InitialValue;
        }

        /// <summary>
        /// Turns the chosen option into two flags: Off gives IsEnabled false and
        /// UseBIBrandedMaterials false, Whitelabel gives true and false, and BIBranded gives true
        /// and true.
        /// </summary>
        private async Task OnChipChanged(object chip)
        {
            var newSelectedValue = (MarketingConfigOptions)chip;

            // Skips the request when the clicked option equals the last recorded one.
            if (SelectedValue != newSelectedValue)
            {
                var response = await Http.PutAsJsonAsync("ClientConfiguration/MarketingMaterials", new MarketingMaterialsClientConfigurationViewModel
                {
                    Id = ClientConfiguration.ClientConfiguration.Id,
                    IsEnabled = newSelectedValue != MarketingConfigOptions.Off,
                    UseBIBrandedMaterials = newSelectedValue == MarketingConfigOptions.BIBranded
                });

                if (response.IsSuccessStatusCode)
                {
                    // Reloads the shared configuration so that its settings match the value just
                    // stored.
                    await ClientConfiguration.LoadConfig();

                    Snackbar.Add("The setting Marketing Materials has been updated!", Severity.Success);
                }
                else
                {
                    Snackbar.Add("Error updating the setting Marketing Materials.", Severity.Error);
                }

                // The new option is recorded whatever the response status, so SelectedValue moves
                // on even after an error.
                SelectedValue = newSelectedValue;
            }
        }

        /// <summary>
        /// Compares against InitialValue, the option loaded in OnInitialized.
        /// </summary>
        private bool IsSelectedValue(MarketingConfigOptions option)
        {
            return option == InitialValue;
        }

        /// <summary>
        /// Reads the saved state. A missing or disabled MarketingMaterials client setting gives
        /// Off. Otherwise the configuration setting decides: a value of exactly "true" gives
        /// BIBranded, and anything else, including a missing setting, gives Whitelabel.
        /// </summary>
        private MarketingConfigOptions GetMarketingConfigOption()
        {
            var setting = ClientConfiguration.ClientConfiguration.Settings.FirstOrDefault(s => s.Type == Data.ClientSettingType.MarketingMaterials);

            if (setting == null || !setting.Enabled)
            {
                return MarketingConfigOptions.Off;
            }

            var configSetting = ClientConfiguration.ClientConfiguration.ClientConfigurationSettings.FirstOrDefault(s => s.Type == Data.ClientConfigurationSettingTypes.ManasMarketingMaterialsEnabled);

            // The null-conditional makes a missing setting compare as null rather than throw, so
            // it falls through to Whitelabel.
            if (configSetting?.Value == "true")
            {
                return MarketingConfigOptions.BIBranded;
            }
            else
            {
                return MarketingConfigOptions.Whitelabel;
            }
        }
    }
}
