/*
 * Shows a pick list of commission levels and returns the chosen one to whoever opened the dialog.
 * OnParametersSet turns Levels into the _levels dictionary that feeds the list box. Each click on
 * an item goes to OnItemSelected, which stores it in _level. When the feature-flag wrapper has
 * reported the flag as on through FeatureFlagInitialized, picking a level whose name looks like
 * "Custom" also reveals a text box. Apply then appends that text to the level name and closes the
 * dialog with the pair as an Ok result. Close and the title icon cancel instead.
 */
using SolsaTec.Shared;
using SolsaTec.Shared.Components;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.Dialogs;
using SolsaTec.Shared.Components.General;
using SolsaTec.Shared.Components.Inputs;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Models.Commission;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace SolsaTec.Client.Pages.Contracting.Components.Dialogs
{
    [Authorize]
    public class RequirementsLevelDialog : ComponentBase
    {
        #region Services
        [Inject] private IClientConfigurationService ClientConfigurationService { get; set; }
        #endregion
        #region Parameters
        [Parameter] public string Title { get; set; } = string.Empty;
        [Parameter] public string Instructions { get; set; } = string.Empty;
        [Parameter] public List<ContractCommissionLevel> Levels { get; set; } = new();
        #endregion

        /// <summary>
        /// Maps CommissionLevelId as a string to the level's display name, in the order it is
        /// shown. When it is empty, the dialog shows only an error alert.
        /// </summary>
        Dictionary<string, string> _levels = new();
        /// <summary>
        /// The current selection. An empty Key means nothing is picked, which keeps Apply disabled
        /// and makes Apply do nothing.
        /// </summary>
        KeyValuePair<string, string> _level = new(string.Empty, string.Empty);
        string _customLevelText = string.Empty;
        /// <summary>
        /// Written only by FeatureFlagInitialized. Until the flag component calls back, it stays
        /// false and custom-level detection is skipped in both OnItemSelected and Apply.
        /// </summary>
        private bool _customLevelTextboxFlagEnabled = false;
        /// <summary>
        /// Toggled by OnItemSelected on each pick. It stays false whenever the flag is off.
        /// </summary>
        private bool _customLevelTextboxVisible = false;

        /// <summary>
        /// Set by the hosting MudBlazor dialog, so the component must be opened through the dialog
        /// service. OnInitialized, Close and Apply all use it directly.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance? MudDialog { get; set; }

        /// <summary>
        /// The sequence numbers passed to each builder call let Blazor diff renders. Each source
        /// position must keep its own number, and new elements need numbers not used elsewhere in
        /// this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "ctLevelDialog");
            builder.OpenComponent<MudBlazor.MudDialog>(2);
            builder.AddAttribute(3, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenElement(4, "div");
                title.AddAttribute(5, "id", "ctLevelDialogTitle");
                title.AddAttribute(6, "class", "d-flex align-items-center justify-content-between");
                title.OpenElement(7, "div");
                title.OpenElement(8, "h4");
                title.AddContent(9, Title);
                title.AddContent(10, " ");
                title.OpenComponent<BusinessBuilderTooltip>(11);
                title.AddAttribute(12, "ChildContent", (RenderFragment)(tooltip =>
                    tooltip.AddMarkupContent(13, "This contract requires a Commission Level to be selected. The list of available options are supplied based on the Carrier, Line of Business, and Upline Contract. If you select “Custom” as a level, please supply the level details via the text field provided.")));
                title.CloseComponent();
                title.CloseElement();
                title.CloseElement();
                title.AddMarkupContent(14, "\n                ");
                title.OpenElement(15, "div");
                title.OpenComponent<BusinessBuilderIconButton>(16);
                title.AddAttribute(17, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>");
                title.AddAttribute(18, "Label", "Close");
                title.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                title.AddAttribute(20, "Size", BusinessBuilderSizeOptions.Large);
                title.CloseComponent();
                title.CloseElement();
                title.CloseElement();
            }));
            builder.AddAttribute(21, "DialogContent", (RenderFragment)(content =>
            {
                // When there are no levels, the list box and text box are never rendered, so no
                // selection can be made and Apply stays disabled.
                if (_levels.Count == 0)
                {
                    content.AddMarkupContent(22, "<div class=\"alert alert-danger\" role=\"alert\">\n                    There are no Levels to select from.\n                </div>");
                    return;
                }

                content.OpenElement(23, "div");
                content.AddAttribute(24, "id", "ctLevelDialogContent");
                content.AddAttribute(25, "class", "container");
                content.OpenElement(26, "div");
                content.AddAttribute(27, "id", "ctLevelDialogInstructions");
                content.AddAttribute(28, "class", "row mb-3");
                content.AddAttribute(29, "style", "display: block;");
                content.AddContent(30, MarkupHelper.LinksToNewTabs(Instructions));
                content.CloseElement();
                content.AddMarkupContent(31, "\n                    ");
                content.OpenElement(32, "div");
                content.AddAttribute(33, "id", "ctLevelDialogLevels");
                content.AddAttribute(34, "class", "row mb-3");
                content.OpenComponent<BusinessBuilderListBox>(35);
                content.AddAttribute(36, "Items", _levels);
                // The list box hands back the whole key/value pair from _levels, so both the id
                // and the display name reach OnItemSelected.
                content.AddAttribute(37, "ItemSelected", EventCallback.Factory.Create<KeyValuePair<string, string>>(this, OnItemSelected));
                content.AddAttribute(38, "MaxHeight", "200px");
                content.AddAttribute(39, "Width", "100%");
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(40, "\n                    ");
                // Besides choosing whether FlagIsOn is rendered, the wrapper reports the flag
                // state through FeatureFlagInitialized. That value is what enables custom handling
                // in OnItemSelected and Apply.
                content.OpenComponent<BusinessBuilderFeatureFlag>(41);
                content.AddAttribute(42, "RequiredFlag", "ct-446-custom-levels");
                content.AddAttribute(43, "OnFeatureFlagInitialized", EventCallback.Factory.Create<bool>(this, FeatureFlagInitialized));
                content.AddAttribute(44, "FlagIsOn", (RenderFragment)(flag =>
                {
                    if (_customLevelTextboxVisible)
                    {
                        flag.OpenElement(45, "div");
                        flag.AddAttribute(46, "id", "ctCustomLevelTextBox");
                        flag.OpenComponent<BusinessBuilderTextInput<string>>(47);
                        // TextValue and TextValueChanged together keep _customLevelText in step
                        // with what the user types.
                        flag.AddAttribute(48, "TextValue", _customLevelText);
                        flag.AddAttribute(49, "TextValueChanged", EventCallback.Factory.Create<string>(this, OnTextChanged));
                        flag.AddAttribute(50, "Required", true);
                        flag.AddAttribute(51, "Multiline", true);
                        flag.AddAttribute(52, "MaxLines", 5);
                        flag.AddAttribute(53, "Minlines", 1);
                        flag.CloseComponent();
                        flag.CloseElement();
                    }
                }));
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.AddAttribute(54, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(55);
                actions.AddAttribute(56, "id", "ctLevelDialogApplyButton");
                actions.AddAttribute(57, "Variant", Variant.Filled);
                actions.AddAttribute(58, "Color", Color.Primary);
                // Evaluated on every render. Picking an item runs an EventCallback that re-renders
                // the component, which enables the button once _level has a Key, unless the
                // configuration is a demo.
                actions.AddAttribute(59, "Disabled", ClientConfigurationService.ClientConfiguration.IsDemo() || string.IsNullOrEmpty(_level.Key));
                actions.AddAttribute(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Apply));
                actions.AddAttribute(61, "ChildContent", (RenderFragment)(button => button.AddContent(62, "Apply")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // The options are changed here, before the first render, and pushed back with
            // SetOptions. Backdrop clicks cannot dismiss the dialog, but Escape can.
            MudDialog.Options.MaxWidth = MaxWidth.ExtraSmall;
            MudDialog.Options.FullWidth = true;
            MudDialog.Options.Position = DialogPosition.Center;
            MudDialog.Options.BackdropClick = false;
            MudDialog.Options.CloseOnEscapeKey = true;
            MudDialog.SetOptions(MudDialog.Options);
            base.OnInitialized();
        }

        private void FeatureFlagInitialized(bool enabled)
        {
            _customLevelTextboxFlagEnabled = enabled;
        }

        protected override void OnParametersSet()
        {
            // A null list clears the selection and leaves _levels as it was.
            if (Levels == null)
            {
                _level = default;
            }
            else
            {
                // Sorts by LevelDepth, deepest first: depths 1, 3 and 2 are listed as 3, 2, 1.
                // ToDictionary throws ArgumentException if two levels share a CommissionLevelId.
                // The dictionary is rebuilt on every parameter set.
                _levels = Levels.OrderByDescending(x => x.LevelDepth).ToDictionary(k => k.CommissionLevelId.ToString(), v => v.CommissionLevel);
            }
            base.OnParametersSet();
        }

        protected void OnItemSelected(KeyValuePair<string, string> value)
        {
            if(_customLevelTextboxFlagEnabled)
            {
                // Matches an exact "Custom", or "Custom" as a space-separated word, ignoring case.
                // "Custom Level" and "Level Custom" match; "Customized" and "Non-Custom" do not.
                // Apply repeats the same test.
                _customLevelTextboxVisible = value.Value.Equals("Custom", StringComparison.InvariantCultureIgnoreCase) ||
                    value.Value.Contains("Custom ", StringComparison.InvariantCultureIgnoreCase) ||
                    value.Value.Contains(" Custom", StringComparison.InvariantCultureIgnoreCase);
            }
            
            // Stored whether or not the flag is on, so Apply always sees the latest pick.
            _level = value;
        }

        protected void OnTextChanged(string textValue)
        {
            // Stored as typed. Apply decides whether blank or whitespace-only text counts.
            _customLevelText = textValue;
        }

        /// <summary>
        /// Cancels, so the caller gets a canceled result and no level.
        /// </summary>
        private void Close()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// Does nothing without a selection. A custom-looking level with blank text also returns
        /// early and leaves the dialog open, so the user can type details. For example, key "12"
        /// with value "Custom" and text "5% override" closes with ("12", "Custom - 5% override").
        /// </summary>
        private void Apply()
        {
            if (!string.IsNullOrEmpty(_level.Key))
            {
                if(_customLevelTextboxFlagEnabled)
                { 
                    if (_level.Value.Equals("Custom", StringComparison.InvariantCultureIgnoreCase) ||
                        _level.Value.Contains("Custom ", StringComparison.InvariantCultureIgnoreCase) ||
                        _level.Value.Contains(" Custom", StringComparison.InvariantCultureIgnoreCase)
                    )
                    {
                        if (!string.IsNullOrEmpty(_customLevelText) && !string.IsNullOrWhiteSpace(_customLevelText))
                        {
                            // Only the Value changes. The Key stays the CommissionLevelId string,
                            // so the caller can still identify the level.
                            _level = new(_level.Key, _level.Value + " - " + _customLevelText);
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                // The result Data is a KeyValuePair<string, string>, so the caller must cast it to
                // that type.
                MudDialog.Close(DialogResult.Ok(_level));
            }
        }
    }
}
