/*
 * Lets the user pick status groups from the given contract list, builds an Excel file from them
 * and downloads it. The four booleans drive the checkboxes: the "all" flag always equals the AND
 * of the three group flags, and toggling "all" copies its new value into each group. On export,
 * each ticked group's statuses select matching contracts, the three lists go to the export service
 * in a fixed order, and the bytes are saved under a date-stamped name before the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Shared.Exports;
using SolsaTec.Shared.Models.ContractingModels;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Client.Pages.Contracting.Components.Dialogs
{
    [Authorize]
    public partial class ContractingListExportDialog : ComponentBase
    {
        #region Injects

        [Inject]
        private IContractingListExport ContractingListExport { get; set; }
        [Inject]
        private IFileHelper FileHelper { get; set; }

        #endregion

        #region Fields

        private MudCheckBox<bool> CheckAllCheckBox;
        private MudCheckBox<bool> InProgressCheckBox;
        private MudCheckBox<bool> ActiveCheckBox;
        private MudCheckBox<bool> RecentlyInactiveCheckBox;

        /// <summary>
        /// All groups start ticked, so the "all" flag starts true to keep the AND rule.
        /// </summary>
        public bool _checkAll = true;
        public bool _exportInProgress = true;
        public bool _exportActive = true;
        public bool _exportRecentlyInactive = true;

        /// <summary>
        /// The Select is deferred, so every Contains call re-enumerates this list and re-reads each
        /// status Value. The three status groups share no status, so a contract lands in at most
        /// one exported list.
        /// </summary>
        private IEnumerable<int> _inProgressFilterItems = new List<ContractStatusType>()
        {
            ContractStatusType.Review,
            ContractStatusType.NIGO,
            ContractStatusType.CarrierNIGO,
            ContractStatusType.AwaitingStatus,
            ContractStatusType.Received
        }.Select(x => x.Value);

        private IEnumerable<int> _activeFilterItems = new List<ContractStatusType>()
        {
            ContractStatusType.Active,
            ContractStatusType.JustInTime
        }.Select(x => x.Value);

        private IEnumerable<int> _inactiveFilterItems = new List<ContractStatusType>()
        {
            ContractStatusType.Withdrawn,
            ContractStatusType.Terminated,
            ContractStatusType.Inactive,
            ContractStatusType.Transferred,
            ContractStatusType.Declined,
            ContractStatusType.Released
        }.Select(x => x.Value);

        #endregion

        #region Parameters

        [Parameter]
        public bool IsAgentView { get; set; }
        [Parameter]
        public SolsaTec.Shared.Enums.ContractingEnums.UserRoleLevel UserRoleLevel { get; set; }
        public bool Dense_CheckBox { get; set; } = true;

        [Parameter] public string Title { get; set; } = "Export";
        
        [Parameter]
        public List<ContractStatus> ContractList { get; set; } = new List<ContractStatus>();

        #endregion

        #region Cascaded Parameters

        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Options are changed in place and then reapplied through SetOptions. With these settings
        /// a backdrop click leaves the dialog open, but Escape closes it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            MudDialog.Options.MaxWidth = MaxWidth.ExtraSmall;
            MudDialog.Options.FullWidth = true;
            MudDialog.Options.Position = DialogPosition.Center;
            MudDialog.Options.BackdropClick = false;
            MudDialog.Options.CloseOnEscapeKey = true;
            MudDialog.SetOptions(MudDialog.Options);
        }

        #endregion

        #region Methods

        private async Task ExportTable()
        {
            // Despite its name, this list receives the Active and JustInTime contracts and is
            // passed as the second list.
            var filteredInActiveContracts = new List<ContractStatus>();
            var filteredInProgressContracts = new List<ContractStatus>();
            var filteredRecentlyInactiveContracts = new List<ContractStatus>();

            // Duplicate entries, as judged by ContractStatus equality, collapse here, so none is
            // written twice. A contract whose status is in none of the three lists is never
            // exported.
            var contracts = ContractList.ToHashSet();

            if (_exportInProgress)
            {
                filteredInProgressContracts.AddRange(contracts.Where(x => _inProgressFilterItems.Contains(x.CurrentStatus.Value)));
            }

            if (_exportActive)
            {
                filteredInActiveContracts.AddRange(contracts.Where(x => _activeFilterItems.Contains(x.CurrentStatus.Value)));
            }

            if (_exportRecentlyInactive)
            {
                filteredRecentlyInactiveContracts.AddRange(contracts.Where(x =>
                    _inactiveFilterItems.Contains(x.CurrentStatus.Value)));
            }

            // Argument order matters: in-progress, active, then inactive. An unticked group is
            // passed as an empty list rather than null.
            var file = await ContractingListExport.CreateExcelFileAsync(filteredInProgressContracts, filteredInActiveContracts, filteredRecentlyInactiveContracts, IsAgentView);
            await FileHelper.SaveFile(file.ToArray(), ContractingListExport.DateStampedFileName(), Client.Shared.Exports.ExportHelper.ExcelContentType);

            // The dialog closes with a Cancel result even after a successful download, so callers
            // get no export-specific result.
            CloseDialog();
        }

        #endregion

        #region Actions

        /// <summary>
        /// Example: with every box ticked, clicking "All" flips it to false and clears all three
        /// groups; clicking again ticks them all.
        /// </summary>
        private void CheckAll()
        {
            _checkAll = !_checkAll;
            _exportInProgress = _checkAll;
            _exportActive = _checkAll;
            _exportRecentlyInactive = _checkAll;
            StateHasChanged();
        }

        /// <summary>
        /// Example: from all ticked, unticking In Progress makes the "all" flag false; ticking it
        /// again restores true, since the other two are still set.
        /// </summary>
        private void CheckInProgress()
        {
            _exportInProgress = !_exportInProgress;
            _checkAll = _exportInProgress && _exportActive && _exportRecentlyInactive;
            StateHasChanged();
        }

        private void CheckActive()
        {
            _exportActive = !_exportActive;
            _checkAll = _exportInProgress && _exportActive && _exportRecentlyInactive;
            StateHasChanged();
        }

        private void CheckRecentlyInactive()
        {
            _exportRecentlyInactive = !_exportRecentlyInactive;
            _checkAll = _exportInProgress && _exportActive && _exportRecentlyInactive;
            StateHasChanged();
        }

        #endregion

        #region Modals

        /// <summary>
        /// This is shared by the close button and the end of the export, and both return a Cancel
        /// result.
        /// </summary>
        private void CloseDialog() => MudDialog.Close(DialogResult.Cancel());

        #endregion

    }
}
