/*
 * Code-behind for a pageable grid of pending cases that decides, when the line of business is
 * Medical, whether notes may be added: the user must hold a medical policy permission and the
 * client's case-notes setting must be enabled. That result picks the items of one row action menu
 * shared by all rows. A menu choice is routed by its text to attaching documents, to the parent's
 * view callback, or to adding a note. Attaching or adding a note first builds a case summary from
 * the chosen row, then sets the visibility flag that the markup binds to a modal window. The note
 * form reports back through a callback that shows a toast and toggles the note window.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Microsoft.FeatureManagement;
using BIPermissions.Models;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.Navigation;
using SolsaTec.Shared;
using SolsaTec.Shared.OpenApiClients.Policies;
using SolsaTec.Shared.Services;
using Blazored.Toast.Services;

namespace SolsaTec.Client.Pages.Reports.Components
{
    [Authorize]
    public partial class PolicyStatusGrid
    {
        [Inject] private IAuthorizationHelper AuthHelper { get; set; }
        [Inject] private IHttpFeatureFlagService FeatureFlagService { get; set; }
        [Inject] private IClientConfigurationService ClientConfiguration { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IPolicyService PolicyClient { get; set; }

        public TelerikGrid<PendingCase> Grid;

        [Parameter]
        public IEnumerable<PendingCase> Cases { get; set; }

        [Parameter]
        public bool ShowAgentName { get; set; }

        [Parameter]
        public LineOfBusinessType LineOfBusiness { get; set; }

        [Parameter]
        public EventCallback<PendingCase> OnViewDocuments { get; set; }

        /// <summary>
        /// Built once in OnInitializedAsync, so every row shows this same instance; its item texts
        /// must match the cases in MenuItemSelected.
        /// </summary>
        public MenuItem RowActionMenuItems { get; set; }

        /// <summary>
        /// Shared by both windows, so it holds the row most recently chosen for either action.
        /// </summary>
        private CaseSummaryViewModel _caseSummaryViewModel;
        private bool _attachDocumentsVisible;
        private bool _addNoteVisible;

        private bool _userHasPermissions;
        private bool _caseNoteSettingEnabled;
        /// <summary>
        /// Only set inside the Medical branch, so it stays false for every other line of business.
        /// </summary>
        private bool _addNotesEnabled;

        [Inject] private IFeatureManager Features { get; set; }

        protected override async Task OnInitializedAsync()
        {
            if (LineOfBusiness == LineOfBusinessType.Medical)
            {
                _userHasPermissions = await AuthHelper.CurrentUserHasAnyPermissionsAsync(
                    PermissionType.MedicalPolicyCreate,
                    PermissionType.MedicalPolicyUpdate,
                    PermissionType.MedicalPolicyReportCreate,
                    PermissionType.MedicalPolicyReportUpdate);

                // If there is no CaseNotes setting, FirstOrDefault gives null, the pattern below
                // fails and the flag stays false; if there are several, only the first counts.
                var setting = ClientConfiguration.ClientConfiguration.Settings.FirstOrDefault(s => s.Type == Data.ClientSettingType.CaseNotes);
                if (setting is { Enabled: true })
                {
                    _caseNoteSettingEnabled = true;
                }

                _addNotesEnabled = _userHasPermissions && _caseNoteSettingEnabled;
            }

            // Without notes the menu has exactly two items; otherwise its texts come from
            // PolicyStatusGridActions.All, and the note case below is reached only if one of them
            // equals "Add a Note".
            RowActionMenuItems = new MenuItem
            {
                Text = "",
                IconClass = "icon-elipses-vertical-icon mr-2 text-primary font-weight-bold",
                Items = !_addNotesEnabled
                    ? new List<MenuItem>
                    {
                        new MenuItem()
                        {
                            Text = "Attach Document"
                        },
                        new MenuItem()
                        {
                            Text = "View Documents"
                        }
                    }
                    : PolicyStatusGridActions.All.Select(a => new MenuItem() { Text = a }).ToList()
            };
        }
        /// <summary>
        /// Matching is exact and case-sensitive on the item text; any other text does nothing.
        /// </summary>
        protected async Task MenuItemSelected(MenuItem item, PendingCase caseInfo)
        {
            switch (item.Text)
            {
                case "Attach Document":
                    AttachDocument(caseInfo);
                    break;

                case "View Documents":
                    // With no handler bound by the parent, choosing View Documents does nothing.
                    if (OnViewDocuments.HasDelegate)
                    {
                        await  OnViewDocuments.InvokeAsync(caseInfo);
                    }
                    break;

                case "Add a Note":
                    // Checked again so that a note window opens only when notes were enabled at
                    // initialization.
                    if (_addNotesEnabled)
                    {
                        AddNote(caseInfo);
                    }
                    break;
            }
        }

        protected void AddNote(PendingCase caseInfo)
        {
            // The summary is set before the flag, so the window renders with this row's data.
            SetCaseSummary(caseInfo);
            _addNoteVisible = true;
        }

        protected void AttachDocument(PendingCase caseInfo)
        {
            SetCaseSummary(caseInfo);
            _attachDocumentsVisible = true;
        }

        private bool IsSpecial(string requirementType)
        {
            return requirementType.ToUpper() switch
            {
                "ALERT" => true,
                "STATUS" => true,
                "OFFER" => true,
                "CONTRACTING" => true,
                _ => false
            };
        }
        private bool IsAlert(string requirementType)
        {
            return requirementType.ToUpper() == "ALERT" ? true : false;
        }

        private void SetCaseSummary(PendingCase caseInfo)
        {
            _caseSummaryViewModel = new CaseSummaryViewModel(caseInfo, LineOfBusiness);
        }

        /// <summary>
        /// The toast is chosen by the success flag, then the visibility flag is flipped and
        /// StateHasChanged re-renders the component, because the call arrives from the child form's
        /// callback.
        /// </summary>
        private void ToggleAddNoteDialogVisible(bool success)
        {
            if (success)
            {
                ToastService.ShowSuccess("Thank you. Your note has been received. Responses will be posted along with other updates to the Requirements section.");
            }
            else
            {
                ToastService.ShowError("There was a problem submitting your note. Please try again later");
            }
            _addNoteVisible = !_addNoteVisible;
            StateHasChanged();
        }
    }
}
