/*
 * Renders an admin panel that picks one of four Firelight integration modes and saves the choice
 * to the server. OnInitialized copies the current client configuration into private edit fields
 * and derives the starting mode from its settings. BuildRenderTree draws a chip set for the mode,
 * extra inputs for the two modes that need them, and a Save button. Chip and text-field callbacks
 * write into SelectedValue and the edit fields. Save turns the chosen mode into one view model,
 * PUTs it, and reloads the shared configuration on success.
 */
using System.Net.Http.Json;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FeatureManagement;
using MudBlazor;
using static SolsaTec.Shared.ClientConfigurationViewModel;
using Variant = MudBlazor.Variant;

namespace SolsaTec.Client.Pages.Admin.Components.SiteSettings;

[Authorize]
public class FirelightConfig : ComponentBase
{
	[Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private HttpClient Http { get; set; }
    [Inject] private IFeatureManager FeatureManager { get; set; }
    [Inject] private IClientConfigurationService ClientConfiguration { get; set; }
    [Parameter] public ClientSetting ClientSetting { get; set; }
    /// <summary>
    /// Mode derived from the stored settings at initialization; the chips use it only to choose
    /// which one starts selected.
    /// </summary>
    private FirelightConfigOptions InitialValue { get; set; }
    /// <summary>
    /// Mode the user has currently chosen; it decides which extra inputs render and which view
    /// model Save builds.
    /// </summary>
    private FirelightConfigOptions SelectedValue { get; set; }
    /// <summary>
    /// Edit buffers seeded from the loaded configuration. Text fields and link-text chips overwrite
    /// them, and Save sends only the ones that belong to the chosen mode.
    /// </summary>
    private string _firelightUrl;
    private string _firelightPrefix;
    private string _firelightBrandingId;
    private string _firelightLinkText;
    /// <summary>
    /// While true, BuildRenderTree emits nothing at all.
    /// </summary>
    private bool _loading;
    
    /// <summary>
    /// UI-side modes. Save maps each one to a ClientSettingType, with Off sending a null selected
    /// option, and GetFirelightConfigOption maps enabled settings back to a mode.
    /// </summary>
    private enum FirelightConfigOptions
    {
	    Off,
	    WriteNow,
	    Firelight,
	    FirelightRoleBased
    }

    /// <summary>
    /// Lays out MudItem cells of a grid whose xs widths add up to 12 per row: 3 + 9 for the title
    /// row and 3 + 6 + 3 for the rest. Items without content act as spacers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
	    if (_loading)
	    {
		    return;
	    }

	    AddItem(builder, 0, 3, "align-self-center pa-0 pl-4", title => title.AddContent(0, "Firelight Integration"));
	    AddItem(builder, 1, 9, "align-self-center pa-0", options =>
	    {
		    options.OpenComponent<MudChipSet<object>>(0);
		    options.AddAttribute(1, "SelectionMode", SelectionMode.SingleSelection);
		    options.AddAttribute(2, "SelectedValueChanged", EventCallback.Factory.Create<object>(this, OnChipChanged));
		    options.AddAttribute(3, "Class", "mb-3");
		    options.AddAttribute(4, "ChildContent", (RenderFragment)(chips =>
		    {
			    AddChip(chips, 0, "firelight-off", FirelightConfigOptions.Off, IsSelectedValue(FirelightConfigOptions.Off), "Off");
			    AddChip(chips, 1, "firelight-writenow", FirelightConfigOptions.WriteNow, IsSelectedValue(FirelightConfigOptions.WriteNow), "WriteNow (VELREVEL Instance)");
			    AddChip(chips, 2, "firelight-firelight", FirelightConfigOptions.Firelight, IsSelectedValue(FirelightConfigOptions.Firelight), "Firelight (Wholesaler Instance)");
			    AddChip(chips, 3, "firelight-role-based", FirelightConfigOptions.FirelightRoleBased, IsSelectedValue(FirelightConfigOptions.FirelightRoleBased), "Firelight Role Based");
		    }));
		    options.CloseComponent();
	    });

	    // Sequence numbers 2–4 and 5–7 are fixed literals used only inside their own branch, so
	    // Blazor's diff can tell the Url row from the role-based rows when the mode switches.
	    if (SelectedValue == FirelightConfigOptions.Firelight)
	    {
		    AddItem(builder, 2, 3, "align-self-center pa-0 pl-4");
		    AddItem(builder, 3, 6, "align-self-center pa-0", url =>
			    AddTextField(url, 0, "firelight-url", "Firelight Url", null, _firelightUrl, value => _firelightUrl = value));
		    AddItem(builder, 4, 3, "align-self-center pa-0 pl-4");
	    }

	    if (SelectedValue == FirelightConfigOptions.FirelightRoleBased)
	    {
		    AddItem(builder, 5, 3, "align-self-center pa-0 pl-4");
		    AddItem(builder, 6, 6, "align-self-center pa-0", fields =>
		    {
			    AddTextField(fields, 0, "firelight-role-based-prefix", "Prefix", null, _firelightPrefix, value => _firelightPrefix = value);
			    AddTextField(fields, 1, "firelight-role-branding-id", "Branding ID", "pt-3", _firelightBrandingId, value => _firelightBrandingId = value);
			    fields.OpenComponent<MudChipSet<object>>(2);
			    fields.AddAttribute(3, "id", "firelight-link-text");
			    fields.AddAttribute(4, "SelectionMode", SelectionMode.SingleSelection);
			    fields.AddAttribute(5, "SelectedValueChanged", EventCallback.Factory.Create<object>(this, LinkTextChipChanged));
			    fields.AddAttribute(6, "ChildContent", (RenderFragment)(chips =>
			    {
				    chips.AddMarkupContent(0, "<label class=\"align-self-center\">Link Text: </label>");
				    // WriteNow starts selected when no link text is stored, so a null value reads
				    // as WriteNow; the match ignores case.
				    AddChip(chips, 1, "firelight-link-text-writenow", "WriteNow",
					    _firelightLinkText == null || _firelightLinkText.Equals("WriteNow", StringComparison.OrdinalIgnoreCase), "WriteNow");
				    // The null-conditional call yields null rather than false when the text is
				    // null, which AddChip accepts through its bool? parameter.
				    AddChip(chips, 2, "firelight-link-text-firelight", "Firelight",
					    _firelightLinkText?.Equals("Firelight", StringComparison.OrdinalIgnoreCase), "Firelight");
			    }));
			    fields.CloseComponent();
		    });
		    AddItem(builder, 7, 3, "align-self-center pa-0 pl-4");
	    }

	    AddItem(builder, 8, 3, "align-self-center pa-0 pl-4");
	    AddItem(builder, 9, 6, "align-self-center pa-0", actions =>
	    {
		    actions.OpenComponent<MudButton>(0);
		    actions.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
		    actions.AddAttribute(2, "Variant", Variant.Filled);
		    actions.AddAttribute(3, "Color", Color.Primary);
		    actions.AddAttribute(4, "Class", "mt-3");
		    actions.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Save")));
		    actions.CloseComponent();
	    });
	    AddItem(builder, 10, 3, "align-self-center pa-0 pl-4");
    }

    /// <summary>
    /// Wraps the cell in a region so the caller's sequence number identifies it while the inner
    /// frames restart at 0; that lets the helper be called many times with the same inner
    /// numbering. A null content leaves ChildContent unset, giving an empty cell.
    /// </summary>
    private static void AddItem(RenderTreeBuilder builder, int sequence, int xs, string cssClass, RenderFragment content = null)
    {
	    builder.OpenRegion(sequence);
	    builder.OpenComponent<MudItem>(0);
	    builder.AddAttribute(1, "xs", xs);
	    builder.AddAttribute(2, "Class", cssClass);
	    if (content != null)
	    {
		    builder.AddAttribute(3, "ChildContent", content);
	    }
	    builder.CloseComponent();
	    builder.CloseRegion();
    }

    /// <summary>
    /// The value is what the chip set reports to SelectedValueChanged, so it must match the cast in
    /// the matching handler: enum members for the mode chips, strings for the link-text chips.
    /// isDefault feeds the chip's Default flag for its first display.
    /// </summary>
    private static void AddChip(RenderTreeBuilder builder, int sequence, string id, object value, bool? isDefault, string label)
    {
	    builder.OpenRegion(sequence);
	    builder.OpenComponent<MudChip<object>>(0);
	    builder.AddAttribute(1, "id", id);
	    builder.AddAttribute(2, "Value", value);
	    builder.AddAttribute(3, "SelectedColor", Color.Primary);
	    builder.AddAttribute(4, "Variant", Variant.Text);
	    builder.AddAttribute(5, "Default", isDefault);
	    builder.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(0, label)));
	    builder.CloseComponent();
	    builder.CloseRegion();
    }

    /// <summary>
    /// The value callback is created against this component, so each edit re-renders it with the
    /// updated buffer. Class is added only when cssClass is not null.
    /// </summary>
    private void AddTextField(RenderTreeBuilder builder, int sequence, string id, string label, string cssClass, string value, Action<string> setValue)
    {
	    builder.OpenRegion(sequence);
	    builder.OpenComponent<MudTextField<string>>(0);
	    builder.AddAttribute(1, "id", id);
	    builder.AddAttribute(2, "Label", label);
	    builder.AddAttribute(3, "Variant", Variant.Outlined);
	    if (cssClass != null)
	    {
		    builder.AddAttribute(4, "Class", cssClass);
	    }
	    builder.AddAttribute(5, "Value", value);
	    builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
	    builder.CloseComponent();
	    builder.CloseRegion();
    }

    /// <summary>
    /// Runs once per component instance, so the values read here are a snapshot; the reload in Save
    /// does not refresh these fields or InitialValue.
    /// </summary>
    protected override void OnInitialized()
    {
	    _loading = true;
	    // Sets the snackbar position so Save's success and error messages appear top center.
	    Snackbar.Configuration.PositionClass = "mud-snackbar-location-top-center";
	    _firelightUrl = ClientConfiguration.ClientConfiguration.FirelightUrl;
	    _firelightPrefix = ClientConfiguration.ClientConfiguration.FirelightPrefix;
	    _firelightBrandingId = ClientConfiguration.ClientConfiguration.FirelightBrandingId;
	    _firelightLinkText = ClientConfiguration.ClientConfiguration.FirelightLinkText;
	    // SelectedValue starts equal to InitialValue so the extra inputs for the stored mode show
	    // immediately.
	    InitialValue = GetFirelightConfigOption();
	    SelectedValue = InitialValue;
	    _loading = false;
    }

    /// <summary>
    /// Builds the request from SelectedValue. Only the fields that belong to the chosen mode come
    /// from the edit buffers; the rest are copied from the loaded configuration. For example,
    /// switching to Firelight after typing a new prefix in role-based mode sends the edited Url but
    /// the stored prefix.
    /// </summary>
    private async Task Save()
    {
	    var request = SelectedValue switch
	    {
		    FirelightConfigOptions.WriteNow => new FirelightClientConfigurationViewModel
		    {
			    Id = ClientConfiguration.ClientConfiguration.Id,
			    FirelightBrandingId = ClientConfiguration.ClientConfiguration.FirelightBrandingId,
			    FirelightPrefix = ClientConfiguration.ClientConfiguration.FirelightPrefix,
			    FirelightUrl = ClientConfiguration.ClientConfiguration.FirelightUrl,
			    FirelightLinkText = ClientConfiguration.ClientConfiguration.FirelightLinkText,
			    FirelightSelectedOption = Data.ClientSettingType.FirelightWriteNow
		    },
		    FirelightConfigOptions.Firelight => new FirelightClientConfigurationViewModel
		    {
			    Id = ClientConfiguration.ClientConfiguration.Id,
			    FirelightUrl = _firelightUrl,
			    FirelightBrandingId = ClientConfiguration.ClientConfiguration.FirelightBrandingId,
			    FirelightPrefix = ClientConfiguration.ClientConfiguration.FirelightPrefix,
			    FirelightLinkText = ClientConfiguration.ClientConfiguration.FirelightLinkText,
			    FirelightSelectedOption = Data.ClientSettingType.FirelightWholesaler
		    },
		    FirelightConfigOptions.FirelightRoleBased => new FirelightClientConfigurationViewModel
		    {

			    Id = ClientConfiguration.ClientConfiguration.Id,
			    FirelightBrandingId = _firelightBrandingId,
			    FirelightPrefix = _firelightPrefix,
			    FirelightUrl = ClientConfiguration.ClientConfiguration.FirelightUrl,
			    FirelightLinkText = _firelightLinkText,
			    FirelightSelectedOption = Data.ClientSettingType.FirelightRoleBased
		    },
			_ => new FirelightClientConfigurationViewModel
		    {
			    Id = ClientConfiguration.ClientConfiguration.Id,
			    FirelightBrandingId = ClientConfiguration.ClientConfiguration.FirelightBrandingId,
			    FirelightPrefix = ClientConfiguration.ClientConfiguration.FirelightPrefix,
			    FirelightUrl = ClientConfiguration.ClientConfiguration.FirelightUrl,
			    FirelightLinkText = ClientConfiguration.ClientConfiguration.FirelightLinkText,
			    FirelightSelectedOption = null
		    }
	    };

	    // On success the shared configuration is reloaded so other readers see the new values. On
	    // a non-success status only an error message is shown and nothing is reloaded.
	    var response = await Http.PutAsJsonAsync("ClientConfiguration/Firelight", request);
	    
	    if (response.IsSuccessStatusCode)
	    {
		    await ClientConfiguration.LoadConfig();
		    Snackbar.Add("Firelight settings successfully updated!", Severity.Success);
	    }
	    else
	    {
		    Snackbar.Add("Error updating Firelight setting.", Severity.Error);
	    }
	    
    }
    /// <summary>
    /// The chip set reports the chip's Value as object; the mode chips carry enum members, so the
    /// unboxing cast holds. Assigning the field is enough because the event callback re-renders the
    /// component.
    /// </summary>
    private void OnChipChanged(object chip)
    {
	    var option = (FirelightConfigOptions)chip;
	    if (SelectedValue == option) return;
	    SelectedValue = option;
    }

    /// <summary>
    /// Value is one of the two link-text strings set on the chips, "WriteNow" or "Firelight".
    /// </summary>
    private void LinkTextChipChanged(object chip)
    {
	    _firelightLinkText = (string)chip;
    }

    /// <summary>
    /// Compares against InitialValue, not SelectedValue, so it only decides which chip starts
    /// selected.
    /// </summary>
    private bool IsSelectedValue(FirelightConfigOptions option)
    {
	    return option == InitialValue;
    }

    /// <summary>
    /// Requires the WholesalerFirelight setting to exist and be enabled, then returns the first
    /// enabled mode in the order WriteNow, Firelight, role-based. Example: with the master setting
    /// on, WriteNow off, and both FirelightWholesaler and FirelightRoleBased on, the result is
    /// Firelight. Only the first setting of each type is checked.
    /// </summary>
    private FirelightConfigOptions GetFirelightConfigOption()
    {
	    var wholesaleSetting = ClientConfiguration.ClientConfiguration.Settings
			.FirstOrDefault(s => s.Type == Data.ClientSettingType.WholesalerFirelight);
	    if (wholesaleSetting is null or { Enabled: false })
	    {
		    return FirelightConfigOptions.Off;
	    }
	    
	    var wholesaleWriteNowSetting = ClientConfiguration.ClientConfiguration.Settings
			.FirstOrDefault(s => s.Type == Data.ClientSettingType.FirelightWriteNow);
	    if (wholesaleWriteNowSetting is { Enabled: true })
	    {
		    return FirelightConfigOptions.WriteNow;
	    }
	    
	    var wholesalerFirelightSetting = ClientConfiguration.ClientConfiguration.Settings
			.FirstOrDefault(s => s.Type == Data.ClientSettingType.FirelightWholesaler);
	    if (wholesalerFirelightSetting is { Enabled: true })
	    {
		    return FirelightConfigOptions.Firelight;
	    }
	    
	    var wholesalerFirelightSetting2 = ClientConfiguration.ClientConfiguration.Settings
			.FirstOrDefault(s => s.Type == Data.ClientSettingType.FirelightRoleBased);
	    if (wholesalerFirelightSetting2 is { Enabled: true })
	    {
		    return FirelightConfigOptions.FirelightRoleBased;
	    }
	    
	    // With the master setting on but no mode enabled, the panel still shows Off.
	    return FirelightConfigOptions.Off;
    }
}
