/*
 * Renders an admin settings row where a user picks one of three iGO integration modes from a
 * single-select chip set and then saves the choice. OnInitialized reads the IGO entry from the
 * shared client configuration and maps its stored string to a mode, plus a GAID for the pipeline
 * mode. The render tree shows the chips, a GAID text field only while the pipeline mode is
 * selected, and a Save button. Chip clicks update _selectedOption through OnChipChanged. Save maps
 * the mode back to a string, PUTs it to ClientConfiguration/Igo, reloads the configuration on
 * success and reports the outcome in a snackbar.
 */
using SolsaTec.Shared;
using SolsaTec.Shared.Components;
using SolsaTec.Shared.ComponentsDomain;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Net.Http.Json;

namespace SolsaTec.Client.Pages.Admin.Components.SiteSettings
{
    [Authorize]
    public class IgoConfig : ComponentBase
    {

        [Inject]
        private ISnackbar Snackbar { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        [Parameter]
        public ClientConfigurationViewModel.ClientConfigurationSetting ClientConfigurationSetting { get; set; }

        [Inject]
        private IClientConfigurationService ClientConfiguration { get; set; }

        /// <summary>
        /// Holds the current mode. It decides which chip starts selected and whether the GAID field
        /// is rendered; OnChipChanged writes it and Save reads it.
        /// </summary>
        private IgoConfigOptions _selectedOption { get; set; }

        private bool _loading;
        /// <summary>
        /// GAID typed by the user. It is also filled from storage when the stored value is neither
        /// of the two fixed markers, and Save clears it for the other two modes.
        /// </summary>
        private string _iGoGaid = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is drawn while OnInitialized is still mapping the stored setting into
            // _selectedOption and _iGoGaid.
            if (_loading)
            {
                return;
            }

            // RenderChip and RenderEmptyItem wrap their output in regions, which start their own
            // sequence scope. That lets them reuse 0 and up inside while the outer tree keeps its
            // own numbers, such as 8, 13, 14 and 19.
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 3);
            builder.AddAttribute(2, "Class", "align-self-center pa-0 pl-4 pt-6");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "iGO Integration")));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(4);
            builder.AddAttribute(5, "xs", 9);
            builder.AddAttribute(6, "Class", "align-self-center pa-0 pt-6");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudChipSet<object>>(0);
                itemBuilder.AddAttribute(1, "SelectionMode", SelectionMode.SingleSelection);
                // The chip set passes the clicked chip's Value, an IgoConfigOptions boxed as
                // object, to OnChipChanged. Because the callback's receiver is this component, it
                // re-renders afterwards, which shows or hides the GAID row.
                itemBuilder.AddAttribute(2, "SelectedValueChanged", EventCallback.Factory.Create<object>(this, OnChipChanged));
                itemBuilder.AddAttribute(3, "Class", "mb-3");
                itemBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(chipBuilder =>
                {
                    RenderChip(chipBuilder, 0, "igo-off", IgoConfigOptions.Off, "Off");
                    RenderChip(chipBuilder, 1, "igo-igo", IgoConfigOptions.IGo, "iGO (BI Instance)");
                    RenderChip(chipBuilder, 2, "igo-ipipeline", IgoConfigOptions.IPipeline, "iPipeline (Wholesaler Instance)");
                }));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // Only the pipeline mode gets a GAID row, laid out as spacer 3 + field 6 + spacer 3 to
            // fill the 12-column grid.
            if (_selectedOption == IgoConfigOptions.IPipeline)
            {
                RenderEmptyItem(builder, 8, 3, "align-self-center pa-0 pl-4");

                builder.OpenComponent<MudItem>(9);
                builder.AddAttribute(10, "xs", 6);
                builder.AddAttribute(11, "Class", "align-self-center pa-0");
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    fieldBuilder.OpenComponent<MudTextField<string>>(0);
                    fieldBuilder.AddAttribute(1, "id", "igo-url");
                    fieldBuilder.AddAttribute(2, "Label", "iGO GAID");
                    fieldBuilder.AddAttribute(3, "Variant", Variant.Outlined);
                    fieldBuilder.AddAttribute(4, "Value", _iGoGaid);
                    // Hand-written two-way binding: each edit is stored in _iGoGaid, and the next
                    // render passes it back as Value.
                    fieldBuilder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _iGoGaid = value));
                    fieldBuilder.CloseComponent();
                }));
                builder.CloseComponent();

                RenderEmptyItem(builder, 13, 3, "align-self-center pa-0 pl-4");
            }

            // The Save button row uses the same 3/6/3 layout as the GAID row.
            RenderEmptyItem(builder, 14, 3, "align-self-center pa-0 pl-4");

            builder.OpenComponent<MudItem>(15);
            builder.AddAttribute(16, "xs", 6);
            builder.AddAttribute(17, "Class", "align-self-center pa-0");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<MudButton>(0);
                buttonBuilder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                buttonBuilder.AddAttribute(2, "Variant", Variant.Filled);
                buttonBuilder.AddAttribute(3, "Color", Color.Primary);
                buttonBuilder.AddAttribute(4, "Class", "mt-3");
                buttonBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "Save")));
                buttonBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            RenderEmptyItem(builder, 19, 3, "align-self-center pa-0 pl-4");
        }

        /// <summary>
        /// Draws one chip inside its own region so its inner sequence numbers start at 0. Default
        /// is true only for the chip equal to _selectedOption, so the loaded mode appears
        /// preselected.
        /// </summary>
        private void RenderChip(RenderTreeBuilder builder, int sequence, string id, IgoConfigOptions option, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudChip<object>>(0);
            builder.AddAttribute(1, "id", id);
            builder.AddAttribute(2, "Value", (object)option);
            builder.AddAttribute(3, "SelectedColor", Color.Primary);
            builder.AddAttribute(4, "Variant", Variant.Text);
            builder.AddAttribute(5, "Default", (bool?)_selectedOption.Equals(option));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Draws an empty grid cell of the given width, used as a spacer to center the 6-wide field
        /// and button.
        /// </summary>
        private static void RenderEmptyItem(RenderTreeBuilder builder, int sequence, int xs, string cssClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", xs);
            builder.AddAttribute(2, "Class", cssClass);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override void OnInitialized()
        {
            _loading = true;

            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.TopCenter;

            // Takes the first configuration setting of the IGO type; if there is none, the first
            // branch treats the mode as Off.
            var iGoSetting = ClientConfiguration.ClientConfiguration.ClientConfigurationSettings.FirstOrDefault(s => s.Type == Data.ClientConfigurationSettingTypes.IGO);

            // Maps the stored string to a mode. A missing setting or "-1" gives Off; "5724" gives
            // IGo; any other non-empty value, e.g. "ABC123", gives IPipeline with _iGoGaid =
            // "ABC123". An empty string matches no branch, so _selectedOption keeps its default,
            // Off, the enum's first member.
            if (iGoSetting == null || iGoSetting.Value.Equals("-1".ToString()))
            {
                _selectedOption = IgoConfigOptions.Off;
            }
            else if (iGoSetting.Value.Equals("5724".ToString()))
            {
                _selectedOption = IgoConfigOptions.IGo;
            }
            else if (!string.IsNullOrEmpty(iGoSetting.Value))
            {
                _selectedOption = IgoConfigOptions.IPipeline;
                _iGoGaid = iGoSetting.Value;
            }

            _loading = false;
        }

        private async Task Save()
        {
            // The request is keyed by the Id of the currently loaded client configuration.
            IgoClientConfigurationViewModel igoClientConfigurationViewModel = new()
            {
                Id = ClientConfiguration.ClientConfiguration.Id,
            };

            // Inverse of the mapping in OnInitialized. Off and IGo send their fixed markers and
            // clear the GAID; IPipeline sends the GAID exactly as typed.
            switch (_selectedOption)
            {
                case IgoConfigOptions.Off:
                    _iGoGaid = string.Empty;
                    igoClientConfigurationViewModel.Value = "-1";
                    break;
                case IgoConfigOptions.IGo:
                    _iGoGaid = string.Empty;
                    igoClientConfigurationViewModel.Value = "5724";
                    break;
                case IgoConfigOptions.IPipeline:
                    igoClientConfigurationViewModel.Value = _iGoGaid;
                    break;
                default:
                    break;
            }

            // Sends the view model as a JSON body in a PUT request to the ClientConfiguration/Igo
            // endpoint.
            var response = await Http.PutAsJsonAsync("ClientConfiguration/Igo", igoClientConfigurationViewModel);

            if (response.IsSuccessStatusCode)
            {
                // Reloads the shared configuration service so that its cached settings match the
                // saved value before the success message shows.
                await ClientConfiguration.LoadConfig();

                Snackbar.Add("iGO settings successfully updated!", Severity.Success);
            }
            else
            {
                Snackbar.Add("Error updating iGO setting.", Severity.Error);
            }
        }

        private void OnChipChanged(object chip)
        {
            // Every chip's Value is set in RenderChip to an IgoConfigOptions, so the unboxing cast
            // matches the values the chips carry.
            _selectedOption = (IgoConfigOptions)chip;
        }

        /// <summary>
        /// These members exist only in the UI; the stored form is the string chosen in Save.
        /// </summary>
        private enum IgoConfigOptions
        {
            Off,
            IGo,
            IPipeline
        }
    }
}
