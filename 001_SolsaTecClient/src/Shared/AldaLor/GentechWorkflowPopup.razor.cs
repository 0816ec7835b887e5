/*
 * A Blazor popup that walks the user through a tree of guided-support menu items to a leaf naming
 * a workgroup and ticket type, then shows a form that creates a service ticket and uploads its
 * attachments. OnParametersSetAsync loads the tree, builds a fresh request model with its
 * EditContext, and shows the root items, or jumps straight to the item described by
 * RequestNavigationModel. ClickHandler either descends a level or opens the form.
 * CreateServiceRequest obtains a ticket id and then either closes at once or starts the upload.
 * The upload event handlers count results until CheckUploadCompletion closes the popup or reports
 * failure.
 */
using Blazored.Toast.Services;
using BrokersFinancialApiGateway.DTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.FeatureManagement;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using SolsaTec.Client.Services.Interfaces;

namespace SolsaTec.Client.Shared.AldaLor
{
    [Authorize]
    public partial class GentechWorkflowPopup
    {
        /// <summary>
        /// Starts true and is set false only when RequestNavigationModel preselects an item.
        /// </summary>
        private bool _showBreadcrumbs = true;
        /// <summary>
        /// Rebuilt from scratch by SetBreadCrumbs on every PrepareForm call.
        /// </summary>
        private List<GentechBreadCrumb> GentechBreadCrumbs { get; set; } = new List<GentechBreadCrumb>();
        private string _createButtonText;
        private bool _createButtonEnabled { get; set; }

        private const int _maxFileSize = 30000000;

        /// <summary>
        /// Paired with IsVisibleChanged for two-way binding; HideWindow sets it false and raises
        /// the callback so the parent can close the popup.
        /// </summary>
        [Parameter]
        public bool IsVisible { get; set; }
        [Parameter]
        public EventCallback<bool> IsVisibleChanged { get; set; }

        /// <summary>
        /// Optional; when it matches a tree item on ParentId, GroupId and TypeId, the popup opens
        /// directly on that item.
        /// </summary>
        [Parameter]
        public GentechServiceRequestNavigationModel RequestNavigationModel { get; set; }
        [Parameter]
        public EventCallback<GentechServiceRequestNavigationModel> RequestNavigationModelChanged { get; set; }

        /// <summary>
        /// Required by GenericFailure, which shows its alert through it.
        /// </summary>
        [CascadingParameter]
        public DialogFactory Dialogs { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }
        [Inject]
        private IGentechApiService GentechApiService { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private IFeatureManager FeatureManager { get; set; }

        /// <summary>
        /// False while the tree loads, so the markup can show a loading state.
        /// </summary>
        private bool IsLoaded { get; set; }
        private bool IsFormVisible { get; set; }
        private bool IsMenuBubblesExpanded { get; set; }

        /// <summary>
        /// Replaced on every parameter set; EditContext and MessageStore are bound to this specific
        /// instance.
        /// </summary>
        private GentechWorkflowRequestModel RequestModel { get; set; }

        private List<GentechGuidedSupportTreeItemDTO> GuidedSupportMenuTreeItems { get; set; }
        /// <summary>
        /// Filled only for items whose SelectClient is not "Hidden".
        /// </summary>
        private List<GentechWorkflowClientDTO> ClientList = new List<GentechWorkflowClientDTO>();
        private List<GentechWorkflowCustodianAccountDTO> CustodianAccountList = new List<GentechWorkflowCustodianAccountDTO>();

        /// <summary>
        /// Always the children of CurrentParent, or the root items when CurrentParent is null.
        /// </summary>
        private List<GentechGuidedSupportTreeItemDTO> ActiveMenuItems { get; set; }
        private GentechGuidedSupportTreeItemDTO CurrentParent { get; set; }
        private GentechGuidedSupportTreeItemDTO CurrentItem { get; set; }

        private EditContext EditContext { get; set; }
        private ValidationMessageStore MessageStore { get; set; }

        private string _uploadUrl { get; set; }
        private string TicketId { get; set; }
        TelerikUpload UploadRef { get; set; }
        int UploadSuccessCount { get; set; }
        int UploadFailureCount { get; set; }

        /// <summary>
        /// Runs on every parameter change, so each call discards the previous navigation position
        /// and form input and starts over.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            IsLoaded = false;
            // Renders the loading state before the awaited service calls.
            StateHasChanged();

            _uploadUrl = GentechApiService.GetAttachmentUrl();

            GuidedSupportMenuTreeItems = await GentechApiService.RetrieveGuidedSupportMenuTree();

            RequestModel = new GentechWorkflowRequestModel();

            EditContext = new EditContext(RequestModel);
            // Handlers are attached to each new EditContext, so validation follows the current
            // model.
            EditContext.OnValidationRequested += HandleValidationRequested;
            EditContext.OnFieldChanged += HandleFieldChanged;
            // Must exist before PrepareForm below, because ResetForm clears it.
            MessageStore = new ValidationMessageStore(EditContext);

            IsMenuBubblesExpanded = true;
            CurrentItem = null;
            CurrentParent = null;
            ActiveMenuItems = GuidedSupportMenuTreeItems.FindAll(x => x.ParentId == null);
            PrepareForm();
            IsLoaded = true;

            // An item matches only if ParentId, GroupId and TypeId all agree; with no navigation
            // model, no search is made.
            var searchItem = RequestNavigationModel == null ? null : GuidedSupportMenuTreeItems.FirstOrDefault(i => i.ParentId == RequestNavigationModel.ParentId && i.GentechGroupId == RequestNavigationModel.GroupId && i.GentechTypeId == RequestNavigationModel.TypeId);
            if (searchItem != null)
            {
                CurrentItem = searchItem;
                // Single throws unless exactly one item carries the parent's Id.
                CurrentParent = searchItem.ParentId.HasValue ? GuidedSupportMenuTreeItems.Single(i => i.Id == searchItem.ParentId) : null;
                // Shows the preselected item among its siblings.
                ActiveMenuItems = GuidedSupportMenuTreeItems.FindAll(i => i.ParentId == CurrentParent?.Id);
                _showBreadcrumbs = false;
                // Opens the form if the item is a leaf, otherwise descends into its children.
                await ClickHandler(searchItem);
            }

            StateHasChanged();
            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// Disables the button, then requests a ticket; an empty TicketId afterwards means failure.
        /// </summary>
        private async Task CreateServiceRequest()
        {
            _createButtonText = "Adding";
            _createButtonEnabled = false;
            // Renders "Adding" and the disabled button before the network call.
            StateHasChanged();
            await CreateServiceRequestV2();

            if (!string.IsNullOrEmpty(TicketId))
            {
                // With no attachments the request is complete; otherwise completion is decided by
                // CheckUploadCompletion after the upload events.
                if (RequestModel.FileCount == 0)
                {
                    await HideWindow();
                    ToastService.ShowSuccess($"Service Request {TicketId} Successfully Added.");
                }
                else
                {
                    // Counters are reset per batch so CheckUploadCompletion compares against this
                    // attempt only.
                    UploadSuccessCount = 0;
                    UploadFailureCount = 0;
                    // Each file request gets TicketId from OnTelerikUploadHandler, so TicketId
                    // must be set before this call.
                    UploadRef.UploadFiles();
                }
            }
            else
            {
                await GenericFailure();
            }
        }

        private async Task CreateServiceRequestV2()
        {
            // Cleared first so that a failed or unsuccessful response leaves it empty.
            TicketId = "";
            var createRequest = new GentechWorkflowCreateTicketRequestV2
            {
                workgroup = RequestModel.Workgroup,
                ticket_type = RequestModel.TicketType,

                details = RequestModel.Details,
                phone = RequestModel.Phone,
                ext = RequestModel.Ext,
                email = RequestModel.Email,

                account_id = RequestModel.ClientId,
                custodian_account_id = RequestModel.CustodianAccountId,
            };

            var response = await GentechApiService.CreateWorkflowTicketV2(createRequest);
            // A ticket id is kept only if the response exists, reports success and carries a
            // non-empty id.
            if (response != null && response.success == true && !string.IsNullOrEmpty(response.ticket_id))
            {
                TicketId = response.ticket_id;
            }
        }

        /// <summary>
        /// ResetForm clears messages and re-enables the button; the selected item and entered
        /// values remain so the user can retry.
        /// </summary>
        private async Task GenericFailure()
        {
            await Dialogs.AlertAsync("An error occurred, please try again.  If you continue having trouble, please call 1-800-555-0100.", "Service Request creation failed");
            ResetForm();
            StateHasChanged();
        }

        private async Task HideWindow()
        {
            IsVisible = false;
            await IsVisibleChanged.InvokeAsync(IsVisible);
        }

        /// <summary>
        /// An item with both group and type names is a leaf and opens the form. Otherwise its
        /// children become the menu. A null item yields the root items, which is how the Home
        /// breadcrumb, which has no MenuItem, returns to the top.
        /// </summary>
        private async Task ClickHandler(GentechGuidedSupportTreeItemDTO selectedItem)
        {
            IsFormVisible = false;

            if (selectedItem?.GentechGroupName != null &&
                selectedItem?.GentechTypeName != null)
            {
                CurrentItem = selectedItem;
                SetCardAttributes(CurrentItem);
                RequestModel.Workgroup = selectedItem.GentechGroupName;
                RequestModel.TicketType = selectedItem.GentechTypeName;
                IsFormVisible = true;
                IsMenuBubblesExpanded = false;
                // SelectClient and SelectAccount take the string values "Hidden" or "Required",
                // among others.
                if (CurrentItem.SelectClient != "Hidden")
                {
                    ClientList = await GentechApiService.RetrieveWorkflowClients();
                }
                StateHasChanged();
                return;
            }

            CurrentItem = selectedItem;
            // Item with no group/type names and no children changes CurrentItem only; the form
            // stays hidden.
            var newActiveMenuItems = GuidedSupportMenuTreeItems.FindAll(x => x.ParentId == CurrentItem?.Id);
            if (newActiveMenuItems.Count > 0)
            {
                ActiveMenuItems = newActiveMenuItems;
                CurrentParent = CurrentItem;
                // PrepareForm resets the model, so descending discards any earlier Workgroup and
                // TicketType.
                PrepareForm();
                IsMenuBubblesExpanded = true;
                StateHasChanged();
                return;
            }
        }

        /// <summary>
        /// Walks from CurrentParent up through ParentId, inserting at the front so the list ends
        /// root-first. Example: CurrentParent B under root A gives B (not clickable), then A
        /// (clickable), then Home (clickable), producing [Home, A, B]. At the root, only a
        /// non-clickable Home is produced.
        /// </summary>
        private void SetBreadCrumbs()
        {
            GentechBreadCrumbs = new List<GentechBreadCrumb>();

            var menuItem = CurrentParent;
            bool isClickable = false;
            while (menuItem != null)
            {
                GentechBreadCrumbs.Insert(0, new GentechBreadCrumb()
                {
                    Caption = menuItem.ButtonCaption,
                    IsClickable = isClickable,
                    MenuItem = menuItem
                });
                menuItem = GuidedSupportMenuTreeItems.FirstOrDefault(x => x.Id == menuItem.ParentId);
                isClickable = true;
            }
            GentechBreadCrumbs.Insert(0, new GentechBreadCrumb()
            {
                Caption = "Home",
                IsClickable = isClickable
            });
        }

        private void PrepareForm()
        {
            // Clears validation and restores the button before clearing the model and rebuilding
            // breadcrumbs.
            ResetForm();
            ResetModel();
            SetBreadCrumbs();
            IsFormVisible = false;
        }

        private void ResetForm()
        {
            MessageStore.Clear();
            _createButtonText = "Create Request";
            _createButtonEnabled = true;
        }

        private void ResetModel()
        {
            RequestModel.Workgroup = null;
            RequestModel.TicketType = null;
            RequestModel.Email = null;
            RequestModel.Phone = null;
            RequestModel.Ext = null;

            RequestModel.FileCount = 0;

            // Zero means nothing selected; the validators treat zero as missing.
            RequestModel.ClientId = 0;
            RequestModel.CustodianAccountId = 0;
        }

        /// <summary>
        /// Returns CSS classes: the current clickable item is accented, other clickable items are
        /// white, and non-clickable items are disabled.
        /// </summary>
        private string SetCardAttributes(GentechGuidedSupportTreeItemDTO selectedItem)
        {
            if (IsClickableItem(selectedItem))
            {
                return CurrentItem != selectedItem
                    ? "bg-white clickable"
                    : "bg-accent text-white clickable";
            }

            return "bg-disabled";
        }

        /// <summary>
        /// An item is clickable when it is a leaf with group and type names, or when it has at
        /// least one child.
        /// </summary>
        private bool IsClickableItem(GentechGuidedSupportTreeItemDTO item)
        {
            if (item.GentechGroupName != null && item.GentechTypeName != null)
            {
                return true;
            }
            if (GuidedSupportMenuTreeItems.Count(x => x.ParentId == item.Id) > 0)
            {
                return true;
            }

            return false;
        }

        private string PageHeader()
        {
            // At the root level there is no parent caption to show.
            if (CurrentParent == null)
            {
                return "How may we help you?";
            }
            return $"Welcome to {CurrentParent.ButtonCaption}";
        }

        private string PageMessage()
        {
            if (CurrentItem == null)
            {
                return "Everyone needs help now and then.  Please use our interactive guide to submit your request so we can help you.  Start by selecting the department you want to reach.  If you are having trouble finding what you need, please call 1-800-555-0100.";
            }
            // Once an item is chosen, its own instructions replace the generic text.
            return CurrentItem.Instructions;
        }

        /// <summary>
        /// Runs per upload request and tags it with the ticket created earlier.
        /// </summary>
        private async Task OnTelerikUploadHandler(UploadEventArgs e)
        {
            //add request verification token in the headers
            TelerikUploadHelper.SetAntiforgeryHeader(e);

            //add the ticket id to the request data
            e.RequestData.Add("TicketId", TicketId);
        }

        private async Task OnTelerikSelectHandler(UploadSelectEventArgs e)
        {
            // Only files passing Telerik's extension and size checks are counted, because
            // FileCount is the target for CheckUploadCompletion.
            foreach (var file in e.Files)
            {
                if (IsValidFile(file))
                {
                    RequestModel.FileCount++;
                }
            }
            StateHasChanged();
        }

        private static bool IsValidFile(UploadFileInfo file) =>
            file.InvalidExtension == false && file.InvalidMaxFileSize == false && file.InvalidMinFileSize == false;

        private async Task OnTelerikRemoveHandler(UploadEventArgs e)
        {
            // Subtracts only valid files, and Math.Max keeps the count from going below zero.
            RequestModel.FileCount = Math.Max(0, RequestModel.FileCount - e.Files.Count(IsValidFile));
            StateHasChanged();
        }
        private async Task OnTelerikSuccessHandler(UploadSuccessEventArgs e)
        {
            // Adds the number of files the success event reports.
            UploadSuccessCount += e.Files.Count;
            await CheckUploadCompletion();
        }
        private async Task OnTelerikErrorHandler(UploadErrorEventArgs e)
        {
            // Counts one failure per error event.
            UploadFailureCount++;
            await CheckUploadCompletion();
        }

        private async Task OnTelerikClearHandler(UploadClearEventArgs e)
        {
            RequestModel.FileCount = 0;
        }
        private async Task OnTelerikCancelHandler(UploadCancelableEventArgs e)
        {
            // Cancellation is always refused, so every started upload reports success or error.
            e.IsCancelled = true;
        }

        private async Task OnTelerikUploadProgress(UploadProgressEventArgs e)
        {
            StateHasChanged();
        }

        /// <summary>
        /// Example with FileCount 3: success events totalling 3 files close the popup. With 2
        /// successes and 1 error, the total of 3 triggers GenericFailure. Until the totals reach
        /// FileCount, nothing happens.
        /// </summary>
        private async Task CheckUploadCompletion()
        {
            if (UploadSuccessCount == RequestModel.FileCount)
            {
                await HideWindow();
                ToastService.ShowSuccess($"Service Request {TicketId} Successfully Added.");
                StateHasChanged();
            }
            else if (UploadFailureCount > 0 && (UploadSuccessCount + UploadFailureCount) == RequestModel.FileCount)
            {
                await GenericFailure();
            }
        }

        private void ExpandMenuBubbles()
        {
            IsMenuBubblesExpanded = true;
            StateHasChanged();
        }

        /// <summary>
        /// Full validation is skipped until an item is chosen; otherwise all three checks run after
        /// clearing old messages.
        /// </summary>
        private void HandleValidationRequested(object sender, ValidationRequestedEventArgs args)
        {
            if (CurrentItem == null) return;

            MessageStore.Clear();
            ValidateUploadDocument();
            ValidateClient();
            ValidateCustodianAccount();
        }

        private void HandleFieldChanged(object sender, FieldChangedEventArgs args)
        {
            if (CurrentItem == null) return;

            var fieldIdentifier = args.FieldIdentifier;
            // Case labels match RequestModel property names, so only these three fields are
            // revalidated individually.
            switch (fieldIdentifier.FieldName)
            {
                case "FileCount":
                    MessageStore.Clear(fieldIdentifier);
                    ValidateUploadDocument();
                    break;
                case "ClientId":
                    MessageStore.Clear(fieldIdentifier);
                    ValidateClient();
                    break;
                case "CustodianAccountId":
                    MessageStore.Clear(fieldIdentifier);
                    ValidateCustodianAccount();
                    break;
            }
        }

        private void ValidateUploadDocument()
        {
            if (CurrentItem == null) return;

            // Only items whose UploadDocument is "Required" demand at least one valid file.
            if (CurrentItem.UploadDocument == "Required" && RequestModel.FileCount == 0)
            {
                MessageStore.Add(() => RequestModel.FileCount, "Documents are required.  Please attach at least one document.");
            }
        }

        private void ValidateClient()
        {
            if (CurrentItem == null) return;

            // Only items whose SelectClient is "Required" demand a nonzero ClientId.
            if (CurrentItem.SelectClient == "Required" && RequestModel.ClientId == 0)
            {
                MessageStore.Add(() => RequestModel.ClientId, "Client selection is required.  Please select a client.");
            }
        }

        private void ValidateCustodianAccount()
        {
            if (CurrentItem == null) return;

            // Only items whose SelectAccount is "Required" demand a nonzero CustodianAccountId.
            if (CurrentItem.SelectAccount == "Required" && RequestModel.CustodianAccountId == 0)
            {
                MessageStore.Add(() => RequestModel.CustodianAccountId, "Custodian account selection is required.  Please select a custodian account.");
            }
        }

        /// <summary>
        /// Reads RequestModel.ClientId, not currValue, so the binding must already have stored the
        /// new client. A client change always clears the old account list and selection.
        /// </summary>
        private async Task ClientSelected(object currValue)
        {
            CustodianAccountList.Clear();
            RequestModel.CustodianAccountId = 0;
            if (CurrentItem.SelectAccount != "Hidden")
            {
                CustodianAccountList = await GentechApiService.RetrieveWorkflowCustodianAccounts(RequestModel.ClientId);
            }
        }
    }
}
