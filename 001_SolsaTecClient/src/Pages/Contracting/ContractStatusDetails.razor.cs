/*
 * Renders one contract's status page behind a feature flag and a permission check, then fills it
 * with the contract's status, requirements and documents. OnInitializedAsync turns on the loading
 * state and checks page access. The flag component then calls FeatureFlagInitialized, which reads
 * the ids, fetches the contract and derives statuses from the user's role level. It loads
 * documents either before clearing the loading state or, when _deferMayanCall is on, in the
 * background through LoadDocumentsAsync. The render methods check the shared fields in a fixed
 * order: contract error, loading, authorization, missing contract, then content. Child panes send
 * requirement changes and uploads back through callbacks that replace the contract or add to the
 * shared document list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Pages.Contracting.Components;
using SolsaTec.Client.Pages.Contracting.Components.Tables;
using SolsaTec.Client.Pages.Contracting.Components.Tables.MobileTables;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.Errors;
using SolsaTec.Shared.Components;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.General;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.Services;

using MudBlazor;

using BIPermissions.Models;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SolsaTec.Client.Pages.Contracting;

[Authorize]
[Route("/contracting/contract-status-details")]
public class ContractStatusDetails : ComponentBase
{
    private ContractStatus _contractStatus;
    private bool _authorized;
    /// <summary>
    /// Set in OnInitializedAsync and cleared only at the end of FeatureFlagInitialized, so the
    /// loading indicator covers the whole contract fetch.
    /// </summary>
    private bool _loading;
    private bool _contractErrorOccurred;
    private bool _documentErrorOccurred;
    /// <summary>
    /// Only the contract fetch failure assigns this; document failures set only
    /// _documentErrorOccurred and keep the page visible.
    /// </summary>
    private string _errorMessage;
    /// <summary>
    /// Starts empty so the label and both document panes never receive null before a load. Both
    /// panes get this same instance, so appending to it shows up in each.
    /// </summary>
    private List<IContractRequirementDocument> _documents = new List<IContractRequirementDocument>();

    /// <summary>
    /// The mobile view starts with requirements shown and documents hidden; the two style strings
    /// below are swapped with them so the visible section's button gets the first style.
    /// </summary>
    private bool _hideRequirementsMobile;
    private bool _hideDocumentsMobile = true;          //  visibility controllers for the mobile button view
    private string _hideRequirementsMobileButtonColor = "background-color:#14375E; color:#EEEEEE;";       // controls button displays for mobile view
    private string _hideDocumentsMobileButtonColor = "background-color:#EEEEEE; color:#14375E;";          // controls button displays for mobile view

    private int _requirementsCount;

    /// <summary>
    /// Added beside the flag component rather than inside its content, so these tab and mobile
    /// button-group rules are emitted even while the page content is not shown.
    /// </summary>
    private const string PageStyles = "<style>\n    \n    .mud-tab.mud-tab-active.mud-ripple {\n        background-color: white;\n    }\n\n    .mud-tab {\n        background-color: #eee;\n    }\n    \n    .mobile-detail-button-group{\n        display: flex;\n        flex-direction: row;\n        flex-wrap: nowrap;\n        justify-content: space-evenly;\n        margin-bottom: 15px;\n    }\n    \n</style>";

    [Parameter]
    [SupplyParameterFromQuery(Name = "gridid")]
    public Guid GridId { get; set; }
    [Parameter]
    [SupplyParameterFromQuery(Name = "contractDetailId")]
    public string ContractDetailId { get; set; }
    [Inject]
    private IHttpFeatureFlagService FeatureFlagService { get; set; }
    [Inject]
    private IContractingNavService ContractingNavService { get; set; }
    [Inject]
    private IAuthorizationHelper AuthHelper { get; set; }
    [Inject]
    private IClientConfigurationService ClientConfigurationService { get; set; }
    [Inject]
    private IContractingViewService ContractingViewService { get; set; }

    private string DocumentsLabel
    {
        // The count is left out only while deferred loading is still running. For example, 1
        // document gives "Associated Document (1)", while 0 or 3 give "Associated Documents (0)"
        // or "(3)".
        get
        {
            // original labels, required by default
            if (!_deferMayanCall)
            {
                return _documents.Count == 1
                    ? "Associated Document (1)"
                    : $"Associated Documents ({_documents.Count})";
            }

            // If documents haven’t loaded yet, hide the count and indicate failure/not-loaded.
            if (!_documentsLoaded)
            {
                // LoadDocumentsAsync sets _documentsLoaded even on failure, so a failed deferred
                // load ends up with the counted label below over the empty list.
                return "Associated Documents"; // if load fails -> "Associated Documents (0)"
            }

            return _documents.Count == 1
                ? "Associated Document (1)"
                : $"Associated Documents ({_documents.Count})";
        }
    }

    /// <summary>
    /// For example, 1 gives "Requirement (1)", while 0 or 4 give "Requirements (0)" or
    /// "Requirements (4)".
    /// </summary>
    private string _requirementsLabel => $"Requirement{(_requirementsCount == 1 ? string.Empty : "s")} ({_requirementsCount})";

    private string _defaultHeaderText => "Requirements";
    private string _defaultLabelText => "Please review the list of required items below and take the noted action in order to fulfill each item. Your contract will not progress until all requirements have been completed.";
    private string _header;
    private string _headerLabel;
    private UserRoleLevel _userRoleLevel;

    private Guid _wholesalerId;
    private Guid _contractDetailGuid;

    private bool _deferMayanCall;
    /// <summary>
    /// Read only while _deferMayanCall is on; the non-deferred path never sets it, and the label
    /// and tab checks short-circuit before using it.
    /// </summary>
    private bool _documentsLoaded;

    /// <summary>
    /// The sequence numbers in each builder method are constants tied to each call site, which
    /// Blazor's diffing depends on. Reusing or reordering them changes how updates are matched.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BusinessBuilderFeatureFlag>(0);
        builder.AddAttribute(1, "RequiredFlag", "CT-65-Contracting-Menu");
        builder.AddAttribute(2, "OnFeatureFlagInitialized", EventCallback.Factory.Create<bool>(this, FeatureFlagInitialized));
        builder.AddAttribute(3, "Fake404", true);
        builder.AddAttribute(4, "FlagIsOn", (RenderFragment)RenderPageContent);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\n\n");
        builder.AddMarkupContent(6, PageStyles);
    }

    private void RenderPageContent(RenderTreeBuilder builder)
    {
        // The error check comes before the loading check because a failed fetch still clears
        // _loading afterwards. The error display therefore wins either way.
        if (_contractErrorOccurred)
        {
            builder.OpenComponent<ErrorDisplay>(0);
            builder.AddAttribute(1, "ErrorMessage", _errorMessage);
            builder.CloseComponent();
            return;
        }

        if (_loading)
        {
            builder.OpenComponent<BusinesBuilderLoadingIndicator>(2);
            builder.CloseComponent();
            return;
        }

        if (!_authorized)
        {
            builder.AddMarkupContent(3, "<p>I'm sorry, you are not authorized to view this page.</p>");
            return;
        }

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "summary-row mb-3");
        builder.OpenComponent<BusinessBuilderBackButton>(6);
        builder.AddAttribute(7, "Size", BusinessBuilderSizeOptions.Medium);
        builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
        builder.CloseComponent();
        builder.CloseElement();

        // This is reached when the ids did not pass the guard in FeatureFlagInitialized or the
        // service returned null; a thrown fetch is handled by the error branch above.
        if (_contractStatus == null)
        {
            builder.AddMarkupContent(9, "<p>Sorry, there's nothing at this address.</p>");
            return;
        }

        // contract summary and progress
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "summary-row");
        builder.OpenComponent<ContractDetailPane>(12);
        builder.AddAttribute(13, "CurrentContract", _contractStatus);
        builder.CloseComponent();
        builder.OpenComponent<ContractProgressPane>(14);
        builder.AddAttribute(15, "CurrentContract", _contractStatus);
        builder.CloseComponent();
        builder.CloseElement();

        // section header
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "summary-row");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "requirements-header");
        builder.OpenElement(20, "h1");
        builder.AddContent(21, _header);
        builder.CloseElement();
        builder.OpenElement(22, "p");
        builder.AddContent(23, _headerLabel);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // requirements and documents
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "summary-row");
        builder.OpenComponent<MudBreakpointProvider>(26);
        builder.AddAttribute(27, "ChildContent", (RenderFragment)RenderBreakpointContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderBreakpointContent(RenderTreeBuilder builder)
    {
        // desktop view: tabs
        builder.OpenComponent<MudHidden>(0);
        // The two MudHidden blocks use complementary breakpoints, so tabs show at large and up and
        // the toggle buttons show at medium and below, never both.
        builder.AddAttribute(1, "Breakpoint", Breakpoint.MdAndDown);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderDesktopTabs);
        builder.CloseComponent();

        // mobile view: toggle buttons
        builder.OpenComponent<MudHidden>(3);
        builder.AddAttribute(4, "Breakpoint", Breakpoint.LgAndUp);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderMobileView);
        builder.CloseComponent();
    }

    private void RenderDesktopTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabs>(0);
        builder.AddAttribute(1, "Elevation", 2);
        builder.AddAttribute(2, "ApplyEffectsToContainer", false);
        builder.AddAttribute(3, "Style", "width: 100%");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<MudTabPanel>(5);
            // The callback is created with this component as receiver, so Blazor re-renders after
            // the header fields change without an explicit StateHasChanged.
            tabs.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeToRequirementsHeader));
            tabs.AddAttribute(7, "Text", _requirementsLabel);
            tabs.AddAttribute(8, "Style", "border-radius: 4px");
            tabs.AddAttribute(9, "ChildContent", (RenderFragment)(panel =>
            {
                panel.OpenComponent<ContractRequirementPane>(10);
                panel.AddAttribute(11, "CurrentContract", _contractStatus);
                panel.AddAttribute(12, "OnRequirementChanged", EventCallback.Factory.Create<ContractStatus>(this, RequirementChanged));
                panel.AddAttribute(13, "OnDocumentsUploaded", EventCallback.Factory.Create<ICollection<ContractRequirementDocumentCache>>(this, DocumentsUploaded));
                panel.CloseComponent();
            }));
            tabs.CloseComponent();

            tabs.OpenComponent<MudTabPanel>(14);
            // Locked only while a deferred load is still pending. Without deferral it is always
            // enabled, because documents were fetched before _loading cleared.
            tabs.AddAttribute(15, "Disabled", _deferMayanCall && !_documentsLoaded);
            tabs.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeToDocumentsHeader));
            tabs.AddAttribute(17, "Text", DocumentsLabel);
            tabs.AddAttribute(18, "Style", "border-radius: 4px");
            tabs.AddAttribute(19, "ChildContent", (RenderFragment)(panel =>
            {
                panel.OpenComponent<AssociatedDocumentsPane>(20);
                panel.AddAttribute(21, "CurrentContract", _contractStatus);
                panel.AddAttribute(22, "AssociatedDocuments", _documents);
                panel.AddAttribute(23, "ErrorOccurred", _documentErrorOccurred);
                panel.CloseComponent();
            }));
            tabs.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderMobileView(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mobile-detail-button-group");
        builder.OpenComponent<BusinessBuilderButton>(2);
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SwapToReqViewMobile));
        builder.AddAttribute(4, "Style", _hideRequirementsMobileButtonColor);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, "Requirements")));
        builder.CloseComponent();
        builder.OpenComponent<BusinessBuilderButton>(7);
        builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SwapToDocViewMobile));
        builder.AddAttribute(9, "Style", _hideDocumentsMobileButtonColor);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => content.AddContent(11, "Documents")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        // Both sections stay in the render tree and are toggled with the hidden attribute, so each
        // mobile pane keeps its state when the user switches views.
        builder.AddAttribute(13, "hidden", _hideRequirementsMobile);
        builder.OpenComponent<ContractRequirementPaneMobile>(14);
        builder.AddAttribute(15, "CurrentContract", _contractStatus);
        builder.AddAttribute(16, "OnRequirementChanged", EventCallback.Factory.Create<ContractStatus>(this, RequirementChanged));
        builder.AddAttribute(17, "OnDocumentsUploaded", EventCallback.Factory.Create<ICollection<ContractRequirementDocumentCache>>(this, DocumentsUploaded));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "hidden", _hideDocumentsMobile);
        builder.OpenComponent<AssociatedDocumentsPaneMobile>(20);
        builder.AddAttribute(21, "CurrentContract", _contractStatus);
        builder.AddAttribute(22, "AssociatedDocuments", _documents);
        builder.AddAttribute(23, "ErrorOccurred", _documentErrorOccurred);
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // The permission check runs here, separately from the feature flag. Its result is used
        // only after _loading turns false.
        _loading = true;
        _authorized = await UserHasPageAccess();
    }

    private async Task FeatureFlagInitialized(bool enabled)
    {
        if (enabled)
        {
            // Both TryParse results become fields even if parsing fails, leaving Guid.Empty. The
            // guard below requires only that the wholesaler id parsed and that ContractDetailId is
            // non-empty.
            var wholesalerIdIsGuid = Guid.TryParse(ClientConfigurationService.ClientConfiguration.WholesalerId, out Guid wholesalerId);
            Guid.TryParse(ContractDetailId, out Guid contractDetailGuid);

            _wholesalerId = wholesalerId;
            _contractDetailGuid = contractDetailGuid;
            _header = _defaultHeaderText;
            _headerLabel = _defaultLabelText;

            // Read before the contract fetch so the documents tab and label already know whether
            // counts are deferred when the page first renders.
            _deferMayanCall = await FeatureFlagService.IsEnabledAsync("CT-246-defer-mayan-on-detail-page");

            if (wholesalerIdIsGuid && !string.IsNullOrEmpty(ContractDetailId))
            {
                try
                {
                    _contractStatus = await ContractingViewService.GetContractDetail(_wholesalerId, _contractDetailGuid);
                }
                catch
                {
                    _errorMessage = "An error has occurred and this information is temporarily unavailable. Please try refreshing the page.";
                    _contractErrorOccurred = true;
                }

                // After a caught fetch failure _contractStatus is still null, so the role lookup
                // and the document load are both skipped.
                if (_contractStatus != null)
                {
                    // load user info
                    _userRoleLevel = await GetUserRowLevel();
                    // The role level is computed once per page load and passed in here.
                    // Requirement panes later replace the whole contract through
                    // RequirementChanged.
                    _contractStatus.SetDerivedStatuses(_userRoleLevel);

                    _requirementsCount = _contractStatus.ContractRequirements.Count;

                    try
                    {
                        if (_deferMayanCall)
                        {
                            // Fire-and-forget: don't await here (lets the page render now)
                            _ = Task.Run(LoadDocumentsAsync);
                        }
                        else
                        {
                            // Old behavior: synchronous load before rendering
                            var documents = await ContractingViewService.GetContractDocuments(_wholesalerId, _contractDetailGuid);
                            // A failure of the service call or of this cast lands in the catch
                            // below, which leaves _documents as the empty list.
                            _documents = (List<IContractRequirementDocument>)documents;
                        }
                    }
                    catch
                    {
                        _documentErrorOccurred = true;
                    }
                }
            }
        }
        // Runs whether the flag is on or off and whatever the fetch outcome, which ends the
        // loading indicator.
        _loading = false;
    }
    // async, non-blocking loader for documents (runs after initial render)
    private async Task LoadDocumentsAsync()
    {
        try
        {
            var documents = await ContractingViewService.GetContractDocuments(_wholesalerId, _contractDetailGuid);
            _documents = (List<IContractRequirementDocument>)documents;
        }
        catch
        {
            _documentErrorOccurred = true; // results in 0 docs + error banner
        }

        // Set after both success and failure, which unlocks the documents tab either way; after a
        // failure it shows a zero count with the error flag.
        _documentsLoaded = true;
        // Re-render to show count and tab content + unlock the tab
        StateHasChanged();
    }

    private async Task<bool> UserHasPageAccess()
    {
        // Passes if the user holds any one of the four permissions; GetUserRowLevel later picks
        // the highest of the same set.
        return await AuthHelper.CurrentUserHasAnyPermissionsAsync(
            new[] { PermissionType.SuperUser, PermissionType.BusinessManager, PermissionType.ResponsesApprover, PermissionType.User });
    }

    private async Task<UserRoleLevel> GetUserRowLevel()
    {
        // first check for super user/business mgr access
        bool sAccess = await AuthHelper.CurrentUserHasAnyPermissionsAsync(
            new[] { PermissionType.SuperUser, PermissionType.BusinessManager });
        if (sAccess) return UserRoleLevel.SuperUser;

        bool aAccess = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.ResponsesApprover);
        if (aAccess) return UserRoleLevel.Approver;

        bool uAccess = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.User);
        if (uAccess) return UserRoleLevel.User;

        // Reached only when none of the four permissions is held, which the page access check
        // would normally have ruled out.
        return UserRoleLevel.None;
    }

    private void ChangeToRequirementsHeader(MouseEventArgs obj)
    {
        _header = _defaultHeaderText;
        _headerLabel = _defaultLabelText;
    }

    private void ChangeToDocumentsHeader()
    {
        _header = "Associated Documents";
        _headerLabel = "These are all of the associated documents that can be viewed for the contract.";
    }

    private void GoBack()
    {
        // GridId comes from the "gridid" query value, so the list page can be returned to with
        // that same value.
        ContractingNavService.NavigateToList(GridId);
    }

    private void RequirementChanged(ContractStatus contractStatus)
    {
        // Replaces the whole contract reference that both the desktop and mobile panes receive on
        // the next render.
        _contractStatus = contractStatus;
    }

    private void DocumentsUploaded(ICollection<ContractRequirementDocumentCache> documents)
    {
        // Appends to the shared list in place, so the documents label count and both document
        // panes reflect the upload after the callback's re-render.
        _documents.AddRange(documents);
    }

    private void SwapToDocViewMobile()
    {
        _hideRequirementsMobile = true;
        _hideDocumentsMobile = false;
        // Gives the active button the style the requirements button starts with, and gives the
        // inactive one the other style.
        _hideDocumentsMobileButtonColor = "background-color:#14375E; color:#EEEEEE;";
        _hideRequirementsMobileButtonColor = "background-color:#EEEEEE; color:#14375E;";
    }

    private void SwapToReqViewMobile()
    {
        _hideRequirementsMobile = false;
        _hideDocumentsMobile = true;
        _hideRequirementsMobileButtonColor = "background-color:#14375E; color:#EEEEEE;";
        _hideDocumentsMobileButtonColor = "background-color:#EEEEEE; color:#14375E;";
    }
}
