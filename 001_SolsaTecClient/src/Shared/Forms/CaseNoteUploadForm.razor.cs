/*
 * Adds a note to a pending case and tells the host whether it was received.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SolsaTec.Client.Services;
using SolsaTec.Shared;

namespace SolsaTec.Client.Shared.Forms
{
    [Authorize]
    public partial class CaseNoteUploadForm : ComponentBase
    {
        private NoteModel _model = new();
        /// <summary>
        /// True only while AddNoteAsync runs.
        /// </summary>
        private bool _submitting;

        [Parameter]
        public CaseSummaryViewModel CaseSummaryViewModel { get; set; }

        [Parameter]
        public EventCallback<bool> OnSubmitCallback { get; set; }

        [Inject]
        private ICaseNoteService CaseNoteService { get; set; }

        private async Task Submit()
        {
            _submitting = true;
            bool success;
            try
            {
                success = await CaseNoteService.AddNoteAsync(CaseSummaryViewModel.CaseId, _model.Note);
            }
            catch (HttpRequestException)
            {
                success = false;
            }
            _submitting = false;
            if (success)
            {
                // A fresh model clears the form only after a successful add; after a failure the
                // typed note stays.
                _model = new();
            }
            // The host is told the outcome either way.
            await OnSubmitCallback.InvokeAsync(success);
        }

        private class NoteModel
        {
            /// <summary>
            /// An empty note fails validation with this message.
            /// </summary>
            [Required(ErrorMessage = "Please enter a note.")]
            public string Note { get; set; }
        }
    }
}
