/*
 * Shows the signed-in user's contracts in one of three status grids, with a search box, a reset
 * button and, on wide screens, an export button, all built by hand in BuildRenderTree. Startup
 * runs in two steps: initialization checks page permissions, then the feature-flag wrapper calls
 * FeatureFlagInitialized. That callback loads contracts for the user's permission tier, derives
 * their statuses, restores any saved grid, search, page and sort, and computes the button counts.
 * Filter, search and reset actions go through StatusFilter and TextIsChanging, which set the grid
 * and button colors that the next render reads.
 */
using Blazored.LocalStorage;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Pages.Contracting.Components.Dialogs;
using SolsaTec.Client.Pages.Contracting.Components.Tables;
using SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind;
using SolsaTec.Client.Pages.Contracting.Components.Tables.MobileTables;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared.Errors;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.General;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Components.Inputs;
using SolsaTec.Shared.Enums;
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;
using SolsaTec.Shared.Services;
using BIPermissions.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MoreLinq;
using SolsaTec.Shared.Components.Tooltips;
using System.ComponentModel.Design;
using SolsaTec.Shared.Configurations;
using Microsoft.IdentityModel.Tokens;

namespace SolsaTec.Client.Pages.Contracting;


/// <summary>
/// Routing only requires an authenticated user; whether the contract content appears is decided
/// separately by the permission check in UserHasPageAccess.
/// </summary>
[Authorize]
[Route("/contracting/contract-status-list")]
public class ContractStatusList : ComponentBase
{
    /// <summary>
    /// Inner SVG markup handed to MudIcon as the Icon value of the export button.
    /// </summary>
    private const string ExportIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M18,15v3H6v-3H4v3c0,1.1,0.9,2,2,2h12c1.1,0,2-0.9,2-2v-3H18z M17,11l-1.41-1.41L13,12.17V4h-2v8.17L8.41,9.59L7,11l5,5 L17,11z\"/></g>";

    /// <summary>
    /// Raw style block appended after the feature-flag wrapper on every render; the vw font sizes
    /// make the mobile button labels scale with viewport width.
    /// </summary>
    private const string PageStyles = @"<style>
    .export-button
    {
        border-radius: 4px;
        border: 1px solid #AAA;
        background: #F3F3F3;
        color: #AAAAAA;
        font-family: Roboto, sans-serif;
        font-size: 12px;
        font-weight: 700;
        padding: 6px 16px 6px 8px;
        text-transform: capitalize;
    }
    
    .export-button svg
    {
        justify-self: left;
        padding-right: 8px;
    }
    
    .clearFilterLink
    {
       font-weight: 700;
    }

    .clearFilterMobile .mud-button-label{
        font-size: 2.25vw;
    }

    .clearFilterMobile button{
        height: 85%;
        margin-top: 6px;
    }

    .quickFiltersMobile .mud-button-label{
        font-size: 2.25vw;
    }

    .mud-input>input.mud-input-root-outlined.mud-input-root-adorned-start, div.mud-input-slot.mud-input-root-outlined.mud-input-root-adorned-start{
        padding-left: 0;
        padding-inline-start: 0;
        padding-inline-end: 14px;
    }
    div.searchBoxMobile .mud-input>input.mud-input-root-outlined.mud-input-root-adorned-start{
        font-size: 10px;
    }
</style>";

    /// <summary>
    /// Starts as an empty list, so the status loop and the counts still run without error when
    /// loading throws or the user has no listing permission.
    /// </summary>
    private IEnumerable<ContractStatus> _contracts = new List<ContractStatus>();
    private bool _authorized;
    private bool _errorOccurred;
    /// <summary>
    /// True from initialization until FeatureFlagInitialized finishes, whether the flag is on or
    /// off, so the loading indicator covers the page while data loads.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Live search text, updated by the search box on each change and passed to the tables and to
    /// export.
    /// </summary>
    private string _searchValue = string.Empty;
    /// <summary>
    /// Status values, as ints, that count toward the In Progress button; they are compared with
    /// each contract's CurrentStatus.Value. The Select is deferred, so each Contains call
    /// enumerates it again.
    /// </summary>
    private readonly IEnumerable<int> _inProgressFilterItems = new List<ContractStatusType>
    {
        ContractStatusType.Review,
        ContractStatusType.NIGO,
        ContractStatusType.CarrierNIGO,
        ContractStatusType.AwaitingStatus,
        ContractStatusType.Received
    }.Select(x => x.Value);

    private readonly IEnumerable<int> _activeFilterItems = new List<ContractStatusType>
    {
        ContractStatusType.Active,
        ContractStatusType.JustInTime
    }.Select(x => x.Value);

    /// <summary>
    /// Statuses counted for the Recently Inactive button; the count goes by status alone, with no
    /// date test.
    /// </summary>
    private readonly IEnumerable<int> _inactiveFilterItems = new List<ContractStatusType>
    {
        ContractStatusType.Withdrawn,
        ContractStatusType.Terminated,
        ContractStatusType.Inactive,
        ContractStatusType.Transferred,
        ContractStatusType.Declined,
        ContractStatusType.Released
    }.Select(x => x.Value);

    private bool _agentView;
    /// <summary>
    /// Search text restored from storage and given to the search box as its starting text, while
    /// _searchValue tracks what is typed afterwards.
    /// </summary>
    private string _initialSearchValue = string.Empty;
    private bool _isExportEnabled = false;
    /// <summary>
    /// Set from a second feature flag; when true, the All Active and Recently Inactive buttons show
    /// counts and shorter labels.
    /// </summary>
    private bool _buttonsPhase2 = false;
    /// <summary>
    /// Which of the three grids is shown; both layouts switch on it, and StatusFilter is where user
    /// actions change it.
    /// </summary>
    private GridType _grid;
    /// <summary>
    /// Set by SetListData from the permission tier; status derivation reads it, and the export
    /// dialog receives it.
    /// </summary>
    private UserRoleLevel _userRoleLevel;
    /// <summary>
    /// Passed to the table as its sort; restored from storage and set to null by ResetGridSort.
    /// </summary>
    private GridSort _currentSort;
    private int _inProgressContracts;
    private int _allActiveContractsCount;
    private int _recentlyInactiveContractsCount;

    [Inject]
    private IHttpFeatureFlagService _FeatureFlagService { get; set;}

    [Inject]
    private ILocalStorageService LocalStorage { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IClientConfigurationService ClientConfigurationService { get; set; }
    
    /// <summary>
    /// Read from the gridid query string and used only to build the local storage key, so each id
    /// keeps its own saved filter state.
    /// </summary>
    [Parameter]
    [SupplyParameterFromQuery(Name = "gridid")]
    public Guid _gridId { get; set; }

    /// <summary>
    /// Restored from storage and passed through to the table; nothing else on this page changes it.
    /// </summary>
    private int _currentPage;
    [Inject] private IAuthorizationHelper AuthHelper { get; set; }
    [Inject] private IContractingViewService ContractingViewService { get; set; }

    /// <summary>
    /// Component reference used by ClearFilter to empty the box's own text; it stays null until a
    /// search box has rendered.
    /// </summary>
    private BusinessBuilderSearchBox _searchBox;

    /// <summary>
    /// StatusFilter sets exactly one of these three to Primary, marking the selected grid.
    /// </summary>
    private MudBlazor.Color _inProgressFilterButtonColor;
    private MudBlazor.Color _activeContractsFilterButtonColor;
    private MudBlazor.Color _inactiveContractsFilterButtonColor;
    /// <summary>
    /// Color of the Reset Changes button; Primary means the page differs from its default, either
    /// through search text or through a grid other than In Progress.
    /// </summary>
    private MudBlazor.Color _filterButtonColor = MudBlazor.Color.Default;

    /// <summary>
    /// Wraps all content in the feature-flag component, which renders RenderPageContent only when
    /// the flag is on and reports its result through FeatureFlagInitialized. The styles sit outside
    /// the wrapper, so they are added whatever the flag's state.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BusinessBuilderFeatureFlag>(0);
        builder.AddAttribute(1, "RequiredFlag", "CT-65-Contracting-Menu");
        builder.AddAttribute(2, "OnFeatureFlagInitialized", EventCallback.Factory.Create<bool>(this, FeatureFlagInitialized));
        builder.AddAttribute(3, "Fake404", true);
        builder.AddAttribute(4, "FlagIsOn", (RenderFragment)RenderPageContent);
        builder.CloseComponent();
        builder.AddMarkupContent(5, PageStyles);
    }

    private void RenderPageContent(RenderTreeBuilder builder)
    {
        // Checks run in this order: error first, then loading, then permission, so a load failure
        // shows the error display ahead of the permission message.
        if (_errorOccurred)
        {
            builder.OpenComponent<ErrorDisplay>(0);
            builder.CloseComponent();
            return;
        }

        if (_loading)
        {
            builder.OpenComponent<BusinesBuilderLoadingIndicator>(1);
            builder.CloseComponent();
            return;
        }

        if (!_authorized)
        {
            builder.AddMarkupContent(2, "<p>I'm sorry, you are not authorized to view this page.</p>");
            return;
        }

        builder.AddMarkupContent(3, "<h3>Contracts</h3>");
        // Both layouts are built, each inside a MudHidden: desktop is hidden at medium and below
        // and mobile at large and up, so exactly one shows at any width.
        builder.OpenComponent<MudBreakpointProvider>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(providerBuilder =>
        {
            providerBuilder.OpenComponent<MudHidden>(0);
            providerBuilder.AddAttribute(1, "Breakpoint", Breakpoint.MdAndDown);
            providerBuilder.AddAttribute(2, "ChildContent", (RenderFragment)RenderDesktopView);
            providerBuilder.CloseComponent();

            providerBuilder.OpenComponent<MudHidden>(3);
            providerBuilder.AddAttribute(4, "Breakpoint", Breakpoint.LgAndUp);
            providerBuilder.AddAttribute(5, "ChildContent", (RenderFragment)RenderMobileView);
            providerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Desktop layout: a toolbar with search and the three labelled filter buttons, a second row
    /// with reset and export, then the selected grid's table. Each helper call gets a fixed
    /// sequence number, so the renderer can match the same elements from one render to the next.
    /// </summary>
    private void RenderDesktopView(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ContractListToolbar");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "searchBox");
        RenderSearchBox(builder, 4);
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "quickFilters");
        // Counts come from FeatureFlagInitialized; the In Progress count always shows, while the
        // other two show only when the second flag is on.
        RenderFilterButton(builder, 7, _inProgressFilterButtonColor, GridType.InProgress,
            content => content.AddContent(0, $"In Progress ({_inProgressContracts})"));
        RenderFilterButton(builder, 8, _activeContractsFilterButtonColor, GridType.AllActive,
            content => content.AddContent(0, _buttonsPhase2 ? $"All Active ({_allActiveContractsCount})" : "All Active Contracts"));
        RenderFilterButton(builder, 9, _inactiveContractsFilterButtonColor, GridType.RecentlyInactive, content =>
        {
            content.AddContent(0, _buttonsPhase2 ? $"Recently Inactive ({_recentlyInactiveContractsCount})" : "Recently Inactive Contracts");
            content.AddMarkupContent(1, "&nbsp;");
            content.OpenComponent<BusinessBuilderTooltip>(2);
            content.AddAttribute(3, "ChildContent", (RenderFragment)(tooltip =>
                tooltip.AddContent(0, "This list includes any contract that has an inactive date within the last 8 weeks.")));
            content.CloseComponent();
        });
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "second-filter-row");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "clearFilter");
        RenderResetButton(builder, 14, "clearFilterButton");
        builder.AddMarkupContent(15, "<br>");
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.OpenComponent<BusinessBuilderButton>(17);
        builder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportTable));
        builder.AddAttribute(19, "Class", "export-button");
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudIcon>(0);
            content.AddAttribute(1, "Size", Size.Medium);
            content.AddAttribute(2, "Icon", ExportIcon);
            content.CloseComponent();
            content.AddContent(3, "Export");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // A _grid value outside these three cases renders no table.
        switch (_grid)
        {
            case GridType.InProgress:
                RenderContractTable<InProgressTable>(builder, 21, InitialSort_InProgressGrid(_contracts));
                break;
            case GridType.AllActive:
                RenderContractTable<ActiveContractsTable>(builder, 22, InitialSort_ActiveGrid(_contracts));
                break;
            case GridType.RecentlyInactive:
                RenderContractTable<RecentlyInactiveTable>(builder, 23, InitialSort_RecentlyInactiveGrid(_contracts));
                break;
        }
    }

    /// <summary>
    /// Mobile layout: shorter button labels with no counts or tooltip, search and reset on one row,
    /// no export button, then the mobile table for the selected grid.
    /// </summary>
    private void RenderMobileView(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ContractListToolbarMobile");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "quickFiltersMobile");
        RenderFilterButton(builder, 4, _inProgressFilterButtonColor, GridType.InProgress,
            content => content.AddContent(0, "In Progress"));
        RenderFilterButton(builder, 5, _activeContractsFilterButtonColor, GridType.AllActive,
            content => content.AddContent(0, _buttonsPhase2 ? "All Active " : "All Active Contracts"));
        RenderFilterButton(builder, 6, _inactiveContractsFilterButtonColor, GridType.RecentlyInactive,
            content => content.AddContent(0, _buttonsPhase2 ? "Recently Inactive " : "Recently Inactive Contracts"));
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "mobileSearchRow");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "searchBoxMobile");
        RenderSearchBox(builder, 11);
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "clearFilterMobile");
        RenderResetButton(builder, 14, "clearFilterButtonMobile");
        builder.AddMarkupContent(15, "<br>");
        builder.CloseElement();

        builder.CloseElement();

        switch (_grid)
        {
            case GridType.InProgress:
                RenderContractTable<InProgressTableMobile>(builder, 16, InitialSort_InProgressGrid(_contracts));
                break;
            case GridType.AllActive:
                RenderContractTable<ActiveContractsTableMobile>(builder, 17, InitialSort_ActiveGrid(_contracts));
                break;
            case GridType.RecentlyInactive:
                RenderContractTable<RecentlyInactiveTableMobile>(builder, 18, InitialSort_RecentlyInactiveGrid(_contracts));
                break;
        }
    }

    /// <summary>
    /// Shared by both layouts. OpenRegion gives the helper its own sequence-number space, so inner
    /// numbers that start at 0 cannot clash with the caller's. SearchValueChanged keeps
    /// _searchValue in step with typing, and TextChanged lets TextIsChanging recolor the reset
    /// button.
    /// </summary>
    private void RenderSearchBox(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<BusinessBuilderSearchBox>(0);
        builder.AddAttribute(1, "InitialSearchValue", _initialSearchValue);
        builder.AddAttribute(2, "SearchLabel", "Search Contracts");
        builder.AddAttribute(3, "PlaceHolder", "Search by Name, NPN, etc.");
        builder.AddAttribute(4, "TextChanged", EventCallback.Factory.Create(this, TextIsChanging));
        builder.AddAttribute(5, "SearchValue", _searchValue);
        builder.AddAttribute(6, "SearchValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchValue = value; }));
        // Each render overwrites the reference, so it points to the search box that rendered last.
        builder.AddComponentReferenceCapture(7, component => _searchBox = (BusinessBuilderSearchBox)component);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Every filter button sends its click to StatusFilter with its own grid type; content supplies
    /// the label.
    /// </summary>
    private void RenderFilterButton(RenderTreeBuilder builder, int sequence, MudBlazor.Color color, GridType type, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.OpenComponent<BusinessBuilderButton>(1);
        builder.AddAttribute(2, "Color", color);
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => StatusFilter(type)));
        builder.AddAttribute(4, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderResetButton(RenderTreeBuilder builder, int sequence, string cssClass)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<BusinessBuilderButton>(0);
        builder.AddAttribute(1, "Color", _filterButtonColor);
        builder.AddAttribute(2, "Class", cssClass);
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Reset Changes")));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Generic, so the desktop and mobile tables of every grid share one render path; each table
    /// type must accept these four parameters, which are matched by name at render time.
    /// </summary>
    private void RenderContractTable<TTable>(RenderTreeBuilder builder, int sequence, IEnumerable<ContractStatus> contracts)
        where TTable : IComponent
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TTable>(0);
        builder.AddAttribute(1, "ContractStatusList", contracts);
        builder.AddAttribute(2, "searchValue", _searchValue);
        builder.AddAttribute(3, "currentPage", _currentPage);
        builder.AddAttribute(4, "CurrentSort", _currentSort);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Only the permission check runs here; data loading waits for the feature-flag callback, which
    /// is also where _loading is cleared.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        _authorized = await UserHasPageAccess();
    }

    /// <summary>
    /// Called by the feature-flag wrapper with the flag's state. When the flag is off, the method
    /// only ends loading. When it is on, the steps run in a set order: load, derive statuses,
    /// restore or pick the grid, then count. Statuses must be derived before any table renders,
    /// because the In Progress sort filters on the derived status.
    /// </summary>
    private async Task FeatureFlagInitialized(bool enabled)
    {
        if(enabled)
        {
            _buttonsPhase2 = await _FeatureFlagService.IsEnabledAsync("CT-385-buttons-with-contract-count");

            // Every permission tier queries with this wholesaler id taken from client
            // configuration.
            var wholesalerToQuery = Guid.Parse(ClientConfigurationService.ClientConfiguration.WholesalerId); 
            try
            {
                _contracts = await SetListData(wholesalerToQuery);
            }
            catch (Exception)
            {               
                // On failure _contracts keeps its empty list, so the loop and counts below run
                // over nothing and the error display replaces the page.
                _errorOccurred = true;               
            }

            foreach (var contractStatus in _contracts)
            {                
                // Derivation uses the role level that SetListData has just set, so this loop has
                // to follow that call.
                contractStatus.SetDerivedStatuses(_userRoleLevel);
            }

            // Saved state is keyed by grid id. When it is found, the grid, search, page and sort
            // are restored; otherwise the page starts on In Progress.
            if(await LocalStorage.ContainKeyAsync($"Contract-List-{_gridId}"))
            {
                var storedFilters = await LocalStorage.GetItemAsync<TableFilterState>($"Contract-List-{_gridId}");
                if(storedFilters != null)
                {
                    StatusFilter(storedFilters.Grid);
                    
                    if(!string.IsNullOrEmpty(storedFilters.Search))
                    {
                        _initialSearchValue = storedFilters.Search;
                        _searchValue = storedFilters.Search;
                    }

                    // Accepts only the three known grids; any other stored value keeps the grid
                    // StatusFilter left, and for an unknown type that is the grid already
                    // selected.
                    _grid = storedFilters.Grid switch
                    {
                        GridType.InProgress => storedFilters.Grid,
                        GridType.AllActive => storedFilters.Grid,
                        GridType.RecentlyInactive => storedFilters.Grid,
                        _ => _grid
                    };
                    _currentPage = storedFilters.CurrentPage;
                    // A null sort here gives the same state that ResetGridSort produces.
                    _currentSort = storedFilters.CurrentSort;
                }
            }
            else
            {
                StatusFilter(GridType.InProgress);
            }


            // Worked example: statuses Review, Active, Terminated and Active give In Progress 1,
            // All Active 2 and Recently Inactive 1. The last two counts are computed only when the
            // second flag is on.
            _inProgressContracts = _contracts.Count(c => _inProgressFilterItems.Contains(c.CurrentStatus.Value));

            if (_buttonsPhase2) 
            {
                _allActiveContractsCount = _contracts.Count(c => _activeFilterItems.Contains(c.CurrentStatus.Value));
                _recentlyInactiveContractsCount = _contracts.Count(c => _inactiveFilterItems.Contains(c.CurrentStatus.Value));
            }
        }

        _loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// True if the user holds any one of the four contract-viewing permissions; RenderPageContent
    /// uses the result to gate the contract content.
    /// </summary>
    private async Task<bool> UserHasPageAccess() 
    {
        return await AuthHelper.CurrentUserHasAnyPermissionsAsync(new[]
            {
                PermissionType.AgentSearchViewAllContracts,
                PermissionType.AgentSearchEmbeddedViewAllContracts,
                PermissionType.AgentSearchViewContractsFromSubshop,
                PermissionType.AgentSearchViewAssignedContracts
            });
    }

    /// <summary>
    /// Picks the broadest tier the user holds, checking all contracts (wholesaler) first, then
    /// subshop, then assigned contracts (advisor, the only tier that turns agent view on). As a
    /// side effect, each tier sets the role level and the agent-view flag before returning its
    /// list. With none of these permissions, the role becomes Other and an empty list returns
    /// without any service call.
    /// </summary>
    private async Task<IEnumerable<ContractStatus>> SetListData(Guid wholeslaerId) // guid needed for queries
    {
        if (await AuthHelper.CurrentUserHasAnyPermissionsAsync(
                new[] { PermissionType.AgentSearchViewAllContracts, PermissionType.AgentSearchEmbeddedViewAllContracts }
            ))
        {   
            _agentView = false;
            _userRoleLevel = UserRoleLevel.Wholesaler;
            return await ContractingViewService.ListContractStatusForWholesaler(wholeslaerId); 
        }
        else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AgentSearchViewContractsFromSubshop))
        {
            _agentView = false;
            _userRoleLevel = UserRoleLevel.Subshop;
            return await ContractingViewService.ListContractStatusForSubshop(wholeslaerId);
        }
        else if (await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AgentSearchViewAssignedContracts))
        {
            _agentView = true;
            _userRoleLevel = UserRoleLevel.Advisor;
            return await ContractingViewService.ListContractStatusForAgent(wholeslaerId);
        }
        _userRoleLevel = UserRoleLevel.Other;
        return new List<ContractStatus>();   
    }

    /// <summary>
    /// Restores the default page: search cleared in both the box component and _searchValue, In
    /// Progress selected, and sort cleared. The text is cleared before StatusFilter runs, so its
    /// search check sees an empty value and leaves the reset button Default.
    /// </summary>
    private void ClearFilter()
    {
        _filterButtonColor = MudBlazor.Color.Default;

        // Clear text field
        _searchBox.SetSearchValue(string.Empty);
        _searchValue = string.Empty;

        // Reset the state buttons/colors
        StatusFilter(GridType.InProgress);    

        // Reset grids initial sort
        ResetGridSort();

        StateHasChanged();
    }
        
    private void ResetGridSort()
    {
        _currentSort = null;
    }

    /// <summary>
    /// Keeps the reset button's color in step with the search text: Primary whenever there is text,
    /// and with no text Primary only when a grid other than In Progress is selected.
    /// </summary>
    private void TextIsChanging()
    {
        //Check for search filter
        if(!string.IsNullOrEmpty(_searchValue))
        {
            _filterButtonColor = MudBlazor.Color.Primary;
        }
        else
        {
            _filterButtonColor = _grid == GridType.InProgress ? MudBlazor.Color.Default : MudBlazor.Color.Primary;
        }
    }

    /// <summary>
    /// Marks one filter button Primary and selects its grid. In Progress is the default, so
    /// choosing it leaves the reset button Default unless there is search text, while choosing
    /// either other grid always makes it Primary. An unknown type leaves every button Default and
    /// the grid unchanged.
    /// </summary>
    private void StatusFilter(GridType type)
    {
        //Reset all status filter buttons
        _inProgressFilterButtonColor = MudBlazor.Color.Default;
        _activeContractsFilterButtonColor  = MudBlazor.Color.Default;
        _inactiveContractsFilterButtonColor  = MudBlazor.Color.Default;
        _filterButtonColor = MudBlazor.Color.Default;

        switch (type)
        {                    
            case GridType.InProgress:
                _inProgressFilterButtonColor = MudBlazor.Color.Primary;
                _activeContractsFilterButtonColor = MudBlazor.Color.Default;
                _inactiveContractsFilterButtonColor = MudBlazor.Color.Default;
                _grid = GridType.InProgress;

                //Check for search box
                _filterButtonColor = string.IsNullOrEmpty(_searchValue) ? MudBlazor.Color.Default : MudBlazor.Color.Primary;
                break;
            case GridType.AllActive:
                _inProgressFilterButtonColor = MudBlazor.Color.Default;
                _activeContractsFilterButtonColor = MudBlazor.Color.Primary;
                _inactiveContractsFilterButtonColor = MudBlazor.Color.Default;
                _filterButtonColor = MudBlazor.Color.Primary;
                _grid = GridType.AllActive;
                break;
            case GridType.RecentlyInactive:
                _inProgressFilterButtonColor = MudBlazor.Color.Default;
                _activeContractsFilterButtonColor = MudBlazor.Color.Default;
                _inactiveContractsFilterButtonColor = MudBlazor.Color.Primary;
                _filterButtonColor = MudBlazor.Color.Primary;
                _grid = GridType.RecentlyInactive;
                break;
        }
    }

    /// <summary>
    /// Builds the export list and opens the export dialog. With no search text it exports every
    /// loaded contract, whatever grid is selected. With text it appends each grid's search results
    /// in turn, using the static filters on the table bases. The dialog also receives the
    /// agent-view flag and the role level set by SetListData.
    /// </summary>
    private async Task ExportTable()
    {
        // get list based on current search and grid

        // initialize list
        var exportList = new List<ContractStatus>();

        if(_searchValue.IsNullOrEmpty())
        {
            exportList = _contracts.ToList();
        }
        else
        {
            exportList.AddRange(InProgressTableBase.GetFilteredList(_contracts, _searchValue));
            exportList.AddRange(ActiveContractsTableBase.GetFilteredList(_contracts, _searchValue));
            exportList.AddRange(RecentlyInactiveTableBase.GetFilteredList(_contracts, _searchValue));
        }
                

        var parameters = new DialogParameters<ContractingListExportDialog>
        {
            { x => x.Title, "Export" },
            { x => x.ContractList, exportList },
            { x => x.IsAgentView, _agentView },
            { x => x.UserRoleLevel, _userRoleLevel },
        };

        await DialogService.ShowAsync<ContractingListExportDialog>("Export", parameters);
    }

    /// <summary>
    /// Keeps only contracts derived as ActionNeeded or InProgress, and puts action-needed first,
    /// oldest status date first, then in-progress, newest first; ties break on agent, carrier, then
    /// line of business. Example: action-needed on day 5 and day 1 plus in-progress on day 2 and
    /// day 9 come out as day 1, day 5, day 9, day 2.
    /// </summary>
    private List<ContractStatus> InitialSort_InProgressGrid(IEnumerable<ContractStatus> preSortedContracts)
    {
        // Capture actionNeeded and inProgress contracts
        var actionNeeded = preSortedContracts.Where(x => x.DerivedContractStatus == DerivedContractStatus.ActionNeeded)
            .ToList();

        var newList = new List<ContractStatus>();
            newList.AddRange(actionNeeded.OrderBy(x => x.StatusDate)
                .ThenBy(x => x.AgentName).ThenBy(x => x.CarrierName).ThenBy(x => x.LineOfBusiness));

        var inProgress = preSortedContracts.Where(x => x.DerivedContractStatus == DerivedContractStatus.InProgress)
            .ToList();

        newList.AddRange(inProgress.OrderByDescending(x => x.StatusDate)
            .ThenBy(x => x.AgentName).ThenBy(x => x.CarrierName).ThenBy(x => x.LineOfBusiness));
        
        return newList;
    }

    /// <summary>
    /// Orders every loaded contract by agent, then carrier, then line of business; this method
    /// applies no status filter.
    /// </summary>
    private List<ContractStatus> InitialSort_ActiveGrid(IEnumerable<ContractStatus> preSortedContracts)
    {
        var newList = new List<ContractStatus>();

        newList.AddRange(preSortedContracts.OrderBy(x => x.AgentName)
            .ThenBy(x => x.CarrierName).ThenBy(x => x.LineOfBusiness));


        return newList;
    }

    /// <summary>
    /// Same ordering as the active grid, applied to all loaded contracts.
    /// </summary>
    private List<ContractStatus> InitialSort_RecentlyInactiveGrid(IEnumerable<ContractStatus> preSortedContracts)
    {
        var newList = new List<ContractStatus>();
        
        newList.AddRange(preSortedContracts.OrderBy(x => x.AgentName)
            .ThenBy(x => x.CarrierName).ThenBy(x => x.LineOfBusiness));

        return newList;
    }
}
