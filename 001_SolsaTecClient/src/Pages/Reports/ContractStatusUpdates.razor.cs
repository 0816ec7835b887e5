/*
 * Renders a permission-gated contract status report page with three outcomes: a redirect notice, a
 * grid of pending contracts, or a document view for one contract. OnInitializedAsync reads a
 * feature flag and the user's report permissions. When the flag is off, it also picks which
 * pending-contract list to load. BuildRenderTree branches on the loading, permission, redirect and
 * document-view fields set during initialization and by the event handlers. The grid's
 * view-documents callback fills the summary view model and switches to the document view, and
 * GoBack switches back. Export reads rows through the grid reference captured during rendering, so
 * the grid must have rendered first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BICRMService.DTO.Cases_Requirements;
using BIPermissions.Models;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Interop;
using SolsaTec.Client.Pages.Reports.Components;
using SolsaTec.Client.Services;
using SolsaTec.Client.Shared;
using SolsaTec.Client.Shared.Cards;
using SolsaTec.Client.Shared.Exports;
using SolsaTec.Client.Shared.Grids;
using SolsaTec.Client.Shared.User;
using SolsaTec.Client.Shared.Views;
using SolsaTec.Shared;
using SolsaTec.Shared.OpenApiClients.Policies;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Reports;

[Authorize]
[Route("/reports/contract-status-updates")]
public class ContractStatusUpdates : ComponentBase
{
	/// <summary>
	/// Set true at the start of OnInitializedAsync so that the render Blazor performs at the first
	/// await shows the loading text instead of an empty report.
	/// </summary>
	private bool _isLoading = false;
	/// <summary>
	/// True only when the list was loaded through the plain contract-status permission. It is
	/// passed both to the grid and to the Excel exporter.
	/// </summary>
	private bool _agentView = false;

	private IReadOnlyList<PendingContract> _pendingContracts = Array.Empty<PendingContract>();
	private bool _showDocs = false;
	/// <summary>
	/// Filled by the reference capture in the grid's render fragment. It stays null until the main
	/// view has rendered, and HandleExport dereferences it without a check.
	/// </summary>
	private AgentContractingGridV3 _agentContractingGrid;
	private bool _showContractStatusUpdates = false;
	/// <summary>
	/// Replaced with a fresh instance by SetContractSummary on each document request, so values
	/// from a previously viewed contract do not carry over.
	/// </summary>
	private ContractSummaryViewModel _contractSummaryViewModel = new();

	private bool _showRedirectMessage = false;

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		// Order matters: loading wins over everything, then the permission result, then the
		// redirect flag. A user without any of the four permissions always gets the refusal text.
		if (this._isLoading)
		{
			__builder.AddMarkupContent(0, "<span>Loading...</span>");
		}
		else if (this._showContractStatusUpdates)
		{
			// With the redirect flag on, initialization never loads a contract list, so only the
			// redirect component can be shown here.
			if (_showRedirectMessage)
			{
				__builder.OpenComponent<RedirectToNewContractStatus>(1);
				__builder.CloseComponent();
			}
			else
			{
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "container-fluid h-100 d-flex flex-column");
				// The grid and the document view are mutually exclusive. Returning via GoBack
				// re-renders the grid, and the reference capture then stores the new grid
				// instance.
				if (!this._showDocs)
				{
					__builder.OpenElement(4, "div");
					__builder.AddAttribute(5, "id", "mainView");
					__builder.OpenElement(6, "div");
					__builder.AddAttribute(7, "class", "row pb-2");
					__builder.OpenElement(8, "div");
					__builder.AddAttribute(9, "class", "col-3 pl-0");
					__builder.OpenComponent<KPICard>(10);
					__builder.AddAttribute(11, "CardBackground", SolsaTec.Client.Shared.Cards.KPICard.CardType.Default);
					__builder.AddAttribute(12, "Title", "Total Contracts in Report");
					__builder.AddAttribute(13, "ChildContent", (RenderFragment)delegate(RenderTreeBuilder __builder2)
					{
						// Shows the number of loaded rows, not the filtered grid count. It is 0
						// when no permission branch loaded a list.
						__builder2.AddContent(14, this._pendingContracts.Count);
					});
					__builder.CloseComponent();
					__builder.CloseElement();
					__builder.AddMarkupContent(15, "\n                        ");
					__builder.OpenElement(16, "div");
					__builder.AddAttribute(17, "class", "col-1 my-auto ml-auto pr-0");
					__builder.OpenComponent<BBIcon>(18);
					__builder.AddAttribute(19, "Class", "float-right");
					__builder.AddAttribute(20, "Style", "width: 2.5rem; height: 2.5rem; cursor: pointer;");
					__builder.AddAttribute(21, "Icon", "download-icon");
					// The download icon starts HandleExport, which exports the grid's filtered
					// rows.
					__builder.AddAttribute(22, "OnClickCallback", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Func<Task>(this.HandleExport)));
					__builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();
					__builder.AddMarkupContent(23, "\n                    ");
					__builder.OpenElement(24, "div");
					__builder.AddAttribute(25, "class", "row pt-2 flex-grow-1");
					__builder.OpenComponent<GenericCard>(26);
					__builder.AddAttribute(27, "ChildContent", (RenderFragment)delegate(RenderTreeBuilder __builder2)
					{
						__builder2.OpenElement(28, "div");
						__builder2.AddAttribute(29, "class", "col p-0");
						__builder2.OpenComponent<AgentContractingGridV3>(30);
						__builder2.AddAttribute(31, "AgentContracts", (object)this._pendingContracts);
						__builder2.AddAttribute(32, "AgentView", (object)this._agentView);
						__builder2.AddAttribute(33, "OnViewDocuments", EventCallback.Factory.Create<PendingContract>((object)this, new Func<PendingContract, Task>(this.OnViewDocuments)));
						__builder2.AddAttribute(34, "Height", "745px");
						// Keeps the live grid instance so HandleExport can ask the grid helper for
						// its currently filtered records.
						__builder2.AddComponentReferenceCapture(35, (Action<object>)(__value => this._agentContractingGrid = (AgentContractingGridV3)__value));
						__builder2.CloseComponent();
						__builder2.CloseElement();
					});
					__builder.CloseComponent();
					__builder.CloseElement();
					__builder.CloseElement();
				}
				else
				{
					__builder.OpenComponent<ContractDocumentsView>(36);
					__builder.AddAttribute(37, "ContractSummaryViewModel", (object)this._contractSummaryViewModel);
					// GoBack only clears _showDocs; the summary view model is left as it is until
					// the next selection.
					__builder.AddAttribute(38, "OnBack", EventCallback.Factory.Create((object)this, new Action(this.GoBack)));
					__builder.CloseComponent();
				}
				__builder.CloseElement();
			}
		}
		else
			__builder.AddMarkupContent(39, "<p>I'm sorry, you are not authorized to view this page.</p>");
	}

	[Microsoft.AspNetCore.Components.Inject]
	private IHttpFeatureFlagService FeatureManager { get; set; }

	[Inject]
	private GridHelper GridHelper { get; set; }

	[Inject]
	private IUserProvider UserProvider { get; set; }

	[Inject]
	private IReportService ReportService { get; set; }

	[Inject]
	private ContractStatusUpdatesExport exporter { get; set; }

	[Inject]
	private IAuthorizationHelper AuthHelper { get; set; }

	[Inject]
	private IFileHelper FileHelper { get; set; }

	protected override async Task OnInitializedAsync()
	{
		_isLoading = true;

		// The flag is awaited first because it decides whether any contract list is fetched at
		// all.
		_showRedirectMessage = await FeatureManager.IsEnabledAsync("CT-324-create-message-redirect-current-contracts");

		// The user is fetched in both branches but only used for the sub-shop and agent lists,
		// which are keyed by the session contact id.
		UserAccount currentUser = await UserProvider.GetCurrentUser();

		if (_showRedirectMessage)
		{
			// The || chain short-circuits, so permission lookups stop at the first granted one.
			_showContractStatusUpdates = await AuthHelper.CurrentUserHasPermissionAsync(
					PermissionType.ViewContractStatusReport) || 
				await AuthHelper.CurrentUserHasPermissionAsync(
					PermissionType.ViewSubShopContractStatusReport) ||
				await AuthHelper.CurrentUserHasPermissionAsync(
					PermissionType.ViewWholesalerContractingStatusReport) ||
				await AuthHelper.CurrentUserHasPermissionAsync(
					PermissionType.ViewItsDedicatedContractStatusReport);
			_isLoading = false;
		}

		else { 

			_showContractStatusUpdates = await AuthHelper.CurrentUserHasPermissionAsync(
					PermissionType.ViewContractStatusReport) ||
				await AuthHelper.CurrentUserHasPermissionAsync(
					PermissionType.ViewSubShopContractStatusReport) ||
				await AuthHelper.CurrentUserHasPermissionAsync(
					PermissionType.ViewWholesalerContractingStatusReport) ||
				await AuthHelper.CurrentUserHasPermissionAsync(
					PermissionType.ViewItsDedicatedContractStatusReport);

			// Priority order: wholesaler or dedicated access first, then sub-shop, then agent. A
			// user holding several of these gets the first match. Because these are the same four
			// permissions as above, a user who passed the gate always loads one list.
			if (await AuthHelper.CurrentUserHasPermissionAsync(
					PermissionType.ViewWholesalerContractingStatusReport) ||
				await AuthHelper.CurrentUserHasPermissionAsync(
					PermissionType.ViewItsDedicatedContractStatusReport))
			{
				_agentView = false;

				_pendingContracts = await ReportService.ListPendingContractsForWholesalerAsync();
			}
			else if (await AuthHelper.CurrentUserHasPermissionAsync(
				PermissionType.ViewSubShopContractStatusReport))
			{
				_agentView = false;

				_pendingContracts = await ReportService.ListPendingContractsForSubshopAsync(
					currentUser.GetSessionContactId());
			}
			else if (await AuthHelper.CurrentUserHasPermissionAsync(
				PermissionType.ViewContractStatusReport))
			{
				_agentView = true;

				_pendingContracts = await ReportService.ListPendingContractsForAgentAsync(
					currentUser.GetSessionContactId());
			}

			_isLoading = false;
		}
	}

	/// <summary>
	/// Exports what the grid currently shows after its filters, which can be fewer rows than
	/// _pendingContracts. The file name embeds the local date as month_day_year.
	/// </summary>
	async Task HandleExport()
	{
		var records = await GridHelper
			.GetGridFilteredRecords<PendingContract>(_agentContractingGrid.Grid);

		var stream = await exporter.CreateExcelFileAsync(records, _agentView);

		await FileHelper.SaveFile(stream.ToArray(), $"ContractStatusReport_{DateTime.Now:MM_dd_yyyy}.xlsx",
				ExportHelper.ExcelContentType);
	}

	private Task OnViewDocuments(PendingContract contractInfo)
	{
		SetContractSummary(contractInfo);
		_showDocs = true;
		return Task.CompletedTask;
	}

	/// <summary>
	/// Ids are copied only when they are non-default, so a zero id or a null wholesaler leaves the
	/// new view model's own default in place.
	/// </summary>
	private void SetContractSummary(PendingContract contractInfo)
	{
		_contractSummaryViewModel = new();

		if (contractInfo.AgentContactId != default)
		{
			_contractSummaryViewModel.ContactId = contractInfo.AgentContactId;
		}

		if (contractInfo.ContractId != default)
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
		// Only an exact, case-sensitive "ANN" maps to Annuity. For example, "ann" or "LIFE" both
		// become Life.
		_contractSummaryViewModel.LineOfBusiness = contractInfo.InsuranceLine.Equals("ANN") ? CaseType.Annuity : CaseType.Life;
		// A contract type containing "Agent:" anywhere becomes CarrierAgent; every other text
		// becomes SubagentAgent.
		_contractSummaryViewModel.ContractType = contractInfo.ContractType.Contains("Agent:") ? ContractType.CarrierAgent : ContractType.SubagentAgent;
		_contractSummaryViewModel.Requirements = contractInfo.Requirements;
	}

	protected void GoBack()
	{
		// Switches the render back to the grid view without reloading the contract list.
		_showDocs = false;
	}
}
