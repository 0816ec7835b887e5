/*
 * Backs a Telerik grid of pending carrier contracts. Initialization reads a feature flag and
 * builds the per-row action menu, then sets _showGrid, so the markup renders the grid only once
 * both are ready. The grid calls OnStateInitHandler for its starting grouping and
 * OnRowRenderHandler for each row's CSS class. A chosen menu item goes through MenuItemSelected.
 * It either passes the contract to the parent's OnViewDocuments callback or copies it into the
 * single shared _contractSummaryViewModel and opens the attach-documents window bound to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BICRMService.DTO.Cases_Requirements;
using SolsaTec.Client.Shared.Cards;
using SolsaTec.Client.Shared.Input;
using SolsaTec.Client.Shared.Navigation;
using SolsaTec.Shared;
using SolsaTec.Shared.Constants;
using SolsaTec.Shared.OpenApiClients;
using SolsaTec.Shared.OpenApiClients.Policies;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.DataSource;

#nullable disable
namespace SolsaTec.Client.Shared.Grids;

[Authorize]
public partial class AgentContractingGridV3 : ComponentBase
{
    public TelerikAnimationContainer AnimationContainer { get; set; }

    [Parameter]
    public IEnumerable<PendingContract> AgentContracts { get; set; }

    [Parameter]
    public bool AgentView { get; set; }

    [Parameter]
    public EventCallback<PendingContract> OnViewDocuments { get; set; }

    [Parameter]
    public string Height { get; set; } = "670px";

    [Inject]
    private IHttpFeatureFlagService FeatureFlagService { get; set; }

    public TelerikGrid<PendingContract> Grid;
    private bool _attachDocumentsVisible = false;
    private bool _showNpn;
    private bool _showGrid;
    private bool _newContractUpdatesStyling;
    /// <summary>
    /// One instance serves every row. The upload form in the window is bound to it, so each attach
    /// overwrites its fields instead of creating a new model.
    /// </summary>
    private ContractSummaryViewModel _contractSummaryViewModel = new ContractSummaryViewModel();
    public MenuItem RowActionMenuItems { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Read once at initialization, so a later change to the flag applies only when the
        // component is created again.
        _newContractUpdatesStyling = await FeatureFlagService.IsEnabledAsync("CT-55-Change-Alerted-Styling");
        // The item texts double as the case labels in MenuItemSelected; renaming one here without
        // changing the label there makes that item do nothing.
        RowActionMenuItems = new MenuItem
        {
            Text = string.Empty,
            IconClass = "icon-elipses-vertical-icon mr-2 text-primary font-weight-bold",
            Items = new List<MenuItem>
            {
                new MenuItem { Text = "View Documents" },
                new MenuItem { Text = "Attach Document" },
            },
        };
        // Set last so the grid, which needs RowActionMenuItems and the styling flag, appears only
        // after both are ready.
        _showGrid = true;
    }

    /// <summary>
    /// Grouping by agent name is applied only when the flag is off and the grid is not in agent
    /// view. With the flag on, or in agent view, the grid keeps its default state.
    /// </summary>
    private async Task OnStateInitHandler(GridStateEventArgs<PendingContract> args)
    {
        var useNewGroupByState = await FeatureFlagService.IsEnabledAsync("CT-54-Change-Default-Sort-Order");
        if (!useNewGroupByState)
        {
            if (AgentView)
            {
                return;
            }

            GridState<PendingContract> state = new GridState<PendingContract>
            {
                GroupDescriptors = new List<GroupDescriptor>
                {
                    new GroupDescriptor
                    {
                        Member = "AgentName",
                        MemberType = typeof(string)
                    }
                }
            };
            args.GridState = state;
        }
    }

    /// <summary>
    /// Gives rows whose RequirementAlert is true the alerted class, which this component's style
    /// rule matches to colour the data cells red. With the styling flag off, no row class is ever
    /// set.
    /// </summary>
    public void OnRowRenderHandler(GridRowRenderEventArgs args)
    {
        if (!_newContractUpdatesStyling)
        {
            return;
        }

        var item = args.Item as PendingContract;
        args.Class = item.RequirementAlert ? "alerted" : string.Empty;
    }
    /// <summary>
    /// Dispatches on the item's text, and any text other than the two known labels is ignored. View
    /// Documents does nothing when the parent left OnViewDocuments unbound.
    /// </summary>
    protected async Task MenuItemSelected(MenuItem item, PendingContract contractInfo)
    {
        switch (item.Text)
        {
            case "Attach Document":
                AttachDocument(contractInfo);
                break;
            case "View Documents":
                if (OnViewDocuments.HasDelegate)
                {
                    await OnViewDocuments.InvokeAsync(contractInfo);
                }
                break;
        }
    }

    /// <summary>
    /// Fills the shared summary before showing the window, so the upload form opens with this
    /// contract's details.
    /// </summary>
    protected void AttachDocument(PendingContract caseInfo)
    {
        SetContractSummary(caseInfo);
        _attachDocumentsVisible = true;
    }

    /// <summary>
    /// Starts from a fresh view model; ids are copied only when present.
    /// </summary>
    private void SetContractSummary(PendingContract contractInfo)
    {
        _contractSummaryViewModel = new ContractSummaryViewModel();
        if (contractInfo.AgentContactId != Guid.Empty)
        {
            _contractSummaryViewModel.ContactId = contractInfo.AgentContactId;
        }

        if (contractInfo.ContractId != Guid.Empty)
        {
            _contractSummaryViewModel.ContractId = contractInfo.ContractId;
        }

        if (contractInfo.WholesalerId.HasValue)
        {
            _contractSummaryViewModel.WholesalerId = contractInfo.WholesalerId.Value;
        }

        _contractSummaryViewModel.CarrierName = contractInfo.CarrierName;
        _contractSummaryViewModel.AgentName = contractInfo.AgentName;
        _contractSummaryViewModel.AgentNumber = contractInfo.AgentNumber;
        // Exact, case-sensitive match: InsuranceLine "ANN" gives ANN, and any other value, such as
        // "Life", gives LIF.
        _contractSummaryViewModel.LineOfBusiness = contractInfo.InsuranceLine.Equals(CaseType.ANN.ToString())
                                                        ? CaseType.ANN
                                                        : CaseType.LIF;

        // A contract type containing "Agent:", for example "Agent: Writing", maps to Agent;
        // everything else maps to Agency.
        _contractSummaryViewModel.ContractType = contractInfo.ContractType.Contains("Agent:")
                                                    ? ContractType.Agent
                                                    : ContractType.Agency;
    }
    /// <summary>
    /// As async void, callers cannot await the toggle or observe its exceptions.
    /// </summary>
    public async void ToggleRowActionMenu()
    {
        await AnimationContainer.ToggleAsync();
    }
}
