/*
 * Backs a Blazor pane that lists a contract's requirements, draws a status badge and the latest
 * comment for each, and routes each requirement's action button to a matching dialog. The
 * requirement list comes from the CurrentContract parameter each time parameters are set, and a
 * filtered, ordered copy is what the pane shows. When a dialog is confirmed, the handler usually
 * saves the choice through the contracting service, marks the requirement as the contracting
 * team's to review, has the contract re-derive its statuses, and raises OnRequirementChanged.
 * Loading goes true during initialization and false once the first parameters have been applied.
 */
using BICRMService.DTO.Cases_Requirements;
using BIPermissions.Models;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.EventArgs;
using SolsaTec.Client.Pages.Contracting.Components.Dialogs;
using SolsaTec.Client.Services;
using SolsaTec.Data;
using SolsaTec.Shared;
using SolsaTec.Shared.Enums;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind
{
    /// <summary>
    /// Code-behind for the requirements pane; it holds no requirement data of its own beyond what
    /// CurrentContract supplies.
    /// </summary>
    public class ContractRequirementPaneBase : ComponentBase
    {
        [Inject]
        IAuthorizationHelper AuthHelper { get; set; }
        [Inject]
        IDialogService DialogService { get; set; }
        [Inject]
        IContractingService ContractingService { get; set; }
        [Inject]
        IContractingViewService ContractingViewService { get; set; }
        [Inject]
        IClientConfigurationService ClientConfigurationService { get; set; }

        [EditorRequired, Parameter]
        public ContractStatus CurrentContract { get; set; } = null!;

        [Parameter]
        public EventCallback<ContractStatus> OnRequirementChanged { get; set; }

        [Parameter]
        public EventCallback<ICollection<ContractRequirementDocumentCache>> OnDocumentsUploaded { get; set; }

        /// <summary>
        /// Points at the same list object as CurrentContract.ContractRequirements, reassigned on
        /// every parameter set; every dialog handler looks up its requirement here by id.
        /// </summary>
        private List<ContractRequirement> _contractRequirements = new();

        /// <summary>
        /// The rows the pane shows; rebuilt only in OnParametersSet, so a change reaches it only
        /// after the parent re-renders this component.
        /// </summary>
        internal List<ContractRequirement> FilteredRequirements = new();
        internal bool Loading;
        /// <summary>
        /// True only when the client setting and the user permission checked in
        /// UserHasCommentsAccess both allow it.
        /// </summary>
        internal bool CommentsOn;

        protected override async Task OnInitializedAsync()
        {
            // Set before the awaited permission check so the pane can show a loading state until
            // OnParametersSet clears it.
            Loading = true;
            CommentsOn = await UserHasCommentsAccess();
            await base.OnInitializedAsync();
        }

        protected override void OnParametersSet()
        {
            _contractRequirements = CurrentContract.ContractRequirements;

            // Filtering has to follow the reassignment above, or the pane would keep showing rows
            // from the previous contract.
            SetFilteredRequirements();
            Loading = false;
            base.OnParametersSet();
        }

        /// <summary>
        /// Builds a status badge whose CSS class is the lowercased enum name; for example,
        /// InProgress gives the class requirement-status-inprogress with the text In Progress. Any
        /// other non-null value still gets a div, but with empty text.
        /// </summary>
        internal MarkupString GetStatusIcon(DerivedRequirementStatus? requirementStatus)
        {
            var text = string.Empty;

            switch (requirementStatus)
            {
                // No status means no badge at all, not an empty div.
                case null:
                    return new MarkupString();
                case DerivedRequirementStatus.Complete:
                    text = "Complete";
                    break;
                case DerivedRequirementStatus.InProgress:
                    text = "In Progress";
                    break;
                case DerivedRequirementStatus.ActionNeeded:
                    text = "Action Needed";
                    break;
            }

            return new MarkupString($"<div class='requirement-status requirement-status-{requirementStatus.ToString()?.ToLower()}'><span>{text}</span></div>");
        }

        /// <summary>
        /// Returns a comment icon when there are no comments; otherwise returns the comment with
        /// the latest TimeStamp, passed through MarkupHelper.PlainText before it is placed in a
        /// span.
        /// </summary>
        internal MarkupString ShowCommentOrIcon(IEnumerable<ContractRequirementComment>? contractRequirementComments)
        {
            if (contractRequirementComments == null || !contractRequirementComments.Any())
            {
                const string commentIcon = @"<svg class='mud-icon-root mud-svg-icon mud-icon-size-medium' focusable='false' viewBox='0 0 24 24' aria-hidden='true'><path d='M0 0h24v24H0V0z' fill='none'></path><path d='M21.99 4c0-1.1-.89-2-1.99-2H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h14l4 4-.01-18zM20 4v13.17L18.83 16H4V4h16zM6 12h12v2H6zm0-3h12v2H6zm0-3h12v2H6z'></path></svg>";
                return new MarkupString(commentIcon);
            }

            var text = MarkupHelper.PlainText(contractRequirementComments.MaxBy(c => c.TimeStamp)?.Comment);
            return new MarkupString($"<span>{text}</span>");
        }

        /// <summary>
        /// Opens the comment thread for one requirement. Single throws if the id is missing from
        /// the list or matches more than one requirement.
        /// </summary>
        internal async Task ShowCommentDialog(string title, List<ContractRequirementComment> content, Guid requirementId)
        {
            var requirement = _contractRequirements.Single(x => x.RequirementId == requirementId);
            // Adding comments is blocked on Complete requirements; because of the short-circuit,
            // the contact-id check runs only when the requirement is not Complete.
            var allowNewComment = requirement.DerivedRequirementStatus != DerivedRequirementStatus.Complete && await AuthHelper.CurrentUserHasContactIdAsync();

            var parameters = new DialogParameters<RequirementsCommentDialog>
            {
                { x => x.Title, title },
                { x => x.Content, content },
                { x => x.AllowNewComment, allowNewComment }
            };

            var dialogReference = await DialogService.ShowAsync<RequirementsCommentDialog>(title, parameters);
            var result = await dialogReference.Result;

            // The dialog returns the new comment text as Data; a cancelled dialog or empty text
            // saves nothing.
            if (result is { Canceled: false } && !string.IsNullOrEmpty((string)result.Data))
            {
                var comment = (string)result.Data;

                var commentToAdd = new ContractRequirementComment
                {
                    RequirementId = requirementId,
                    Comment = comment
                };

                var responseComment = await ContractingService.AddRequirementCommentAsync(CurrentContract.ContractId, commentToAdd);
                // The comment returned by the service is appended, not the local draft, so the
                // thread shows whatever the server stored.
                requirement.Comments.Add(responseComment);

                await Refresh();
                // The confirmation appears only after the parent has been told about the change.
                ShowInstructionDialog("Comment Submitted", 
                    "Thank you for your message! A member of the Contracting Team will respond within one business day. Responses will be posted in this Comment section.");
            }
        }

        internal void ShowInstructionDialog(string title, string content)
        {
            var parameters = new DialogParameters<RequirementsInstructionDialog>
            {
                { x => x.Title, title },
                { x => x.Content, content }
            };

            // Not awaited; the dialog is only displayed and its result is ignored.
            DialogService.Show<RequirementsInstructionDialog>(title, parameters);
        }

        /// <summary>
        /// The dialog's Data is read as a bool; only a confirmed true records the SureLC step on
        /// the server.
        /// </summary>
        private async Task ShowSureLCDialog(string title, Guid requirementId)
        {
            var requirement = _contractRequirements.Single(x => x.RequirementId == requirementId);

            var parameters = new DialogParameters<RequirementsSureLCDialog>
            {
                { x => x.Title, title },
                { x => x.Instructions, requirement.DetailLinkNewTab }
            };

            var dialogReference = await DialogService.ShowAsync<RequirementsSureLCDialog>(title, parameters);
            var result = await dialogReference.Result;

            if (result is { Canceled: false } && (bool)result.Data)
            {
                await ContractingService.UpdateRequirementSureLcAsync(CurrentContract.ContractId, requirementId);

                // Hands the requirement to the contracting team locally, so the list does not need
                // reloading; ReDeriveStatuses then recomputes derived statuses from these fields.
                requirement.ResponsibleParty = ResponsibleParty.Contracting;
                requirement.CRMRequirementStatus = CRMRequirementStatus.ReadyForReview;
                CurrentContract.ReDeriveStatuses();
                await Refresh();
            }
        }

        /// <summary>
        /// Data is read as the upline carrier id string; an empty string counts the same as a
        /// cancel.
        /// </summary>
        private async Task ShowUplineDialog(string title, Guid requirementId)
        {
            var requirement = _contractRequirements.Single(x => x.RequirementId == requirementId);

            var parameters = new DialogParameters<RequirementsUplineDialog>
            {
                { x => x.Title, title },
                { x => x.Instructions, requirement.Detail }
            };

            var dialogReference = await DialogService.ShowAsync<RequirementsUplineDialog>(title, parameters);
            var result = await dialogReference.Result;

            if (result is { Canceled: false } && !string.IsNullOrEmpty((string)result.Data))
            {
                var uplineCarrierId = (string)result.Data;
                await ContractingService.UpdateRequirementUplineAsync(CurrentContract.ContractId, requirementId, uplineCarrierId);

                requirement.ResponsibleParty = ResponsibleParty.Contracting;
                requirement.CRMRequirementStatus = CRMRequirementStatus.ReadyForReview;
                CurrentContract.ReDeriveStatuses();
                await Refresh();
            }
        }

        /// <summary>
        /// The upload dialog gets the requirement and a contract summary; this method makes no
        /// service call, so any saving happens inside the dialog.
        /// </summary>
        private async Task ShowFileUploadDialog(string title, Guid requirementId)
        {
            var requirement = _contractRequirements.Single(x => x.RequirementId == requirementId);
            var parameters = new DialogParameters<RequirementsFileUploadDialog>
            {
                { x => x.Title, title },
                { x => x.ContractRequirement, requirement },
                { x => x.ContractSummaryViewModel, LoadContractSummary() },
                { x => x.HideWarning, false }
            };

            var dialogReference = await DialogService.ShowAsync<RequirementsFileUploadDialog>(title, parameters);
            var result = await dialogReference.Result;

            // Any non-cancelled result is treated as a successful upload, and Data is cast to the
            // uploaded document cache collection.
            if (result is { Canceled: false })
            {
                requirement.ResponsibleParty = ResponsibleParty.Contracting;
                requirement.CRMRequirementStatus = CRMRequirementStatus.ReadyForReview;
                CurrentContract.ReDeriveStatuses();
                await Refresh();
                // Parent listeners get the uploaded documents only after the status refresh.
                await OnDocumentsUploaded.InvokeAsync((ICollection<ContractRequirementDocumentCache>)result.Data);
            }
        }

        private async Task ShowLevelDialog(string title, Guid requirementId)
        {
            var requirement = _contractRequirements.Single(x => x.RequirementId == requirementId);

            // Commission levels are fetched before the dialog opens; WholesalerId must be a GUID
            // string or the Guid constructor throws.
            var levels = await ContractingViewService
                .GetContractCommissionLevels(new Guid(ClientConfigurationService.ClientConfiguration.WholesalerId), CurrentContract.ContractDetailId);
            var parameters = new DialogParameters<RequirementsLevelDialog>
            {
                { x => x.Title, title },
                { x => x.Instructions, requirement.Detail },
                { x => x.Levels, levels }
            };

            var dialogReference = await DialogService.ShowAsync<RequirementsLevelDialog>(title, parameters);
            var result = await dialogReference.Result;

            if (result is { Canceled: false } && result.Data is not null)
            {
                // Data is a pair whose key is the level id and whose value is the level name; for
                // example, key "…-0001" and value "Level 2" yield levelId "…-0001" and levelName
                // "Level 2". The key must also parse as a GUID.
                var (levelId, levelName) = (KeyValuePair<string, string>)result.Data;
                await ContractingService.UpdateRequirementLevelAsync(CurrentContract.ContractId, requirementId, CurrentContract.ContractDetailId, new Guid(levelId), levelName);

                requirement.ResponsibleParty = ResponsibleParty.Contracting;
                requirement.CRMRequirementStatus = CRMRequirementStatus.ReadyForReview;
                CurrentContract.ReDeriveStatuses();
                await Refresh();
            }
        }

        /// <summary>
        /// Matches the action's Value against each known RequirementAction; a null action or an
        /// unrecognized value falls through to default and does nothing.
        /// </summary>
        internal async Task RequirementActionButtonClicked(RequirementActionButtonArgs e)
        {
            switch (e.RequirementAction?.Value)
            {
                case var _ when e.RequirementAction?.Value == RequirementAction.SelectLevel.Value:
                    await ShowLevelDialog("Select a Level", e.RequirementId);
                    break;
                case var _ when e.RequirementAction?.Value == RequirementAction.EnterUpline.Value:
                    await ShowUplineDialog("Enter an Upline", e.RequirementId);
                    break;
                case var _ when e.RequirementAction?.Value == RequirementAction.FileUpload.Value:
                    await ShowFileUploadDialog("Upload File", e.RequirementId);
                    break;
                case var _ when e.RequirementAction?.Value == RequirementAction.SureLC.Value:
                    await ShowSureLCDialog("Access SureLC", e.RequirementId);
                    break;
                default:
                    break;
            }
        }

        internal bool IsActionNeeded(DerivedRequirementStatus? derivedRequirementStatus)
        {
            return derivedRequirementStatus == DerivedRequirementStatus.ActionNeeded;
        }

        /// <summary>
        /// Keeps only ActionNeeded, InProgress and Complete rows; null or other statuses are
        /// dropped. Ordering follows the enum's underlying numeric order, not the order of the
        /// Where clause.
        /// </summary>
        private void SetFilteredRequirements()
        {
            FilteredRequirements = _contractRequirements
                .Where(x => x.DerivedRequirementStatus == DerivedRequirementStatus.ActionNeeded
                         || x.DerivedRequirementStatus == DerivedRequirementStatus.InProgress
                         || x.DerivedRequirementStatus == DerivedRequirementStatus.Complete)
                .OrderBy(x => x.DerivedRequirementStatus)
                .ToList();
        }

        /// <summary>
        /// Builds the summary the upload dialog needs. ContactId and ContractId are left at their
        /// defaults when the contract has no agent or an empty detail id.
        /// </summary>
        private ContractSummaryViewModel LoadContractSummary()
        {
            var contractSummaryViewModel = new ContractSummaryViewModel();

            if (CurrentContract.AgentId.HasValue)
            {
                contractSummaryViewModel.ContactId = CurrentContract.AgentId.Value;
            }

            if (CurrentContract.ContractDetailId != Guid.Empty)
            {
                contractSummaryViewModel.ContractId = CurrentContract.ContractDetailId;
            }

            contractSummaryViewModel.CarrierName = CurrentContract.CarrierName;
            contractSummaryViewModel.AgentName = CurrentContract.AgentName;
            contractSummaryViewModel.AgentNumber = CurrentContract.AgentNumber;
            // Only an exact "Annuity" gives CaseType.Annuity; any other value, including a
            // differently cased one, gives Insurance.
            contractSummaryViewModel.LineOfBusiness = CurrentContract.LineOfBusiness == "Annuity" ? CaseType.Annuity : CaseType.Insurance;
            // A contract type containing "Agent:" is treated as an appointment, and everything
            // else as a new appointment; a null ContractType would throw here.
            contractSummaryViewModel.ContractType =
                CurrentContract.ContractType.Contains("Agent:") ? SolsaTec.Shared.ContractType.Appointment : SolsaTec.Shared.ContractType.NewAppointment;

            return contractSummaryViewModel;
        }

        /// <summary>
        /// The parent is notified first, and then this component asks to re-render; the filtered
        /// list itself changes only when new parameters arrive.
        /// </summary>
        private async Task Refresh()
        {
            await OnRequirementChanged.InvokeAsync(CurrentContract);
            StateHasChanged();
        }

        /// <summary>
        /// The permission lookup happens only when the client setting is enabled; otherwise the
        /// answer is false with no call.
        /// </summary>
        private async Task<bool> UserHasCommentsAccess()
        {
            if (ClientConfigurationService.ClientConfiguration.IsSettingEnabled(ClientSettingType.EnableContractingAgentCommentView))
            {
                return await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ContractingAgentCommentView);
            }

            return false;
        }
    }
}
