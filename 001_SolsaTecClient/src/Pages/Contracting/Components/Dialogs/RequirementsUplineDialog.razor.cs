/*
 * Holds the entered text in a field fed by the text field's change handler, which trims it to
 * MaxLength, and hands it back through the cascaded dialog instance: Apply closes with the text as
 * an Ok result, while Close cancels.
 */
using System.Collections.Generic;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.Tooltips;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using static SolsaTec.Shared.MarkupHelper;

namespace SolsaTec.Client.Pages.Contracting.Components.Dialogs
{
    [Authorize]
    public partial class RequirementsUplineDialog
    {
        protected override void OnInitialized()
        {
            MudDialog.Options.MaxWidth = MaxWidth.ExtraSmall;
            MudDialog.Options.FullWidth = true;
            MudDialog.Options.Position = DialogPosition.Center;
            MudDialog.Options.BackdropClick = false;
            MudDialog.Options.CloseOnEscapeKey = true;
            // The option changes above take effect only once they are passed back through
            // SetOptions.
            MudDialog.SetOptions(MudDialog.Options);
            base.OnInitialized();
        }

        private void Close()
        {
            MudDialog.Cancel();
        }

        private void Apply()
        {
            // Repeats the button's empty-text check, so an empty result is never returned.
            if (!string.IsNullOrEmpty(_upline))
            {
                MudDialog.Close(DialogResult.Ok(_upline));
            }
        }
        private IEnumerable<string> ValidateMaxLength(string text)
        {
            // Uses >= because UplineChanged never keeps more than MaxLength characters; with the
            // default of 100, the message appears once the text reaches 100.
            if (!string.IsNullOrEmpty(text) && text?.Length >= MaxLength)
                yield return $"Max {MaxLength} characters";
        }

        #region Upline

        private string _upline = null!;

        /// <summary>
        /// Pasting 105 characters keeps only the first 100 under the default MaxLength.
        /// </summary>
        private void UplineChanged(string value) => _upline = value.Length > MaxLength ? value.Substring(0, MaxLength) : value;
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = null!;
        [Inject] IClientConfigurationService ClientConfigurationService { get; set; } = null!;
        [Parameter] public string Title { get; set; } = string.Empty;
        [Parameter] public string Instructions { get; set; } = string.Empty;
        [Parameter] public int MaxLength { get; set; } = 100;

        #endregion
    }
}
