/*
 * Shows a list of agent contracts in a Telerik grid, built directly in code with
 * RenderTreeBuilder. Each row can expand into a panel of requirement cards and has its own action
 * menu. The "Attach Document" action fills _contractSummaryViewModel from that row and sets
 * _attachDocumentsVisible, which opens a modal upload window on the next render. The "View
 * Documents" action is passed to the parent through OnViewDocuments. AgentView hides the agent
 * columns and skips the default grouping by agent name.
 */
using System.Linq;
using BICRMService.DTO.Cases_Requirements;
using BIApiGateway.DTO.Version2;
using SolsaTec.Client.Shared.Cards;
using SolsaTec.Client.Shared.Forms;
using SolsaTec.Client.Shared.Input;
using SolsaTec.Client.Shared.Navigation;
using SolsaTec.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace SolsaTec.Client.Shared.Grids
{
    [Authorize]
    public class AgentContractingGrid : ComponentBase
    {
        #region Parameters
        /// <summary>
        /// Passed straight to the grid as its data. The detail panel calls Requirements.Any on each
        /// contract and Items.Any on each requirement.
        /// </summary>
        [Parameter]
        public IEnumerable<BIApiGateway.DTO.Version2.Contract> AgentContracts { get; set; }
        /// <summary>
        /// When true, the Agent Name and Agent # columns are left out and the grid keeps its
        /// default, ungrouped state.
        /// </summary>
        [Parameter]
        public bool AgentView { get; set; }
        /// <summary>
        /// Raised with the row's contract when "View Documents" is chosen. If the parent binds
        /// nothing, that choice does nothing.
        /// </summary>
        [Parameter] 
        public EventCallback<BIApiGateway.DTO.Version2.Contract> OnViewDocuments { get; set; }
        /// <summary>
        /// Only the grid uses this height. The attach window has its own fixed size.
        /// </summary>
        [Parameter]
        public string Height { get; set; } = "670px";
        #endregion Parameters

        #region Properties
        /// <summary>
        /// Bound to the window's Visible attribute. AttachDocument sets it to true, and the
        /// window's VisibleChanged callback writes back any change.
        /// </summary>
        private bool _attachDocumentsVisible;
        /// <summary>
        /// Starts as an empty instance so the upload form has a model before any row is chosen.
        /// SetContractSummary replaces it on each attach.
        /// </summary>
        private ContractSummaryViewModel _contractSummaryViewModel = new ContractSummaryViewModel();
        /// <summary>
        /// Built once in OnInitialized and shared by every row's dropdown. Each row tells its
        /// clicks apart through the contract captured in its own callback.
        /// </summary>
        public MenuItem RowActionMenuItems { get; set; }
        /// <summary>
        /// Only ToggleRowActionMenu uses this.
        /// </summary>
        public TelerikAnimationContainer AnimationContainer { get; set; }
        #endregion Properties

        #region Rendering
        /// <summary>
        /// The sequence numbers are fixed literals so Blazor's diff can match frames between
        /// renders. The grid, its columns, the detail panel and the window each use separate
        /// ranges.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikGrid<Contract>>(0);
            builder.AddAttribute(1, "Data", AgentContracts);
            builder.AddAttribute(2, "Class", "smallerFont");
            builder.AddAttribute(3, "Height", Height);
            builder.AddAttribute(4, "PageSize", 20);
            builder.AddAttribute(5, "Pageable", true);
            builder.AddAttribute(6, "Sortable", true);
            builder.AddAttribute(7, "Groupable", true);
            builder.AddAttribute(8, "FilterMode", GridFilterMode.FilterMenu);
            builder.AddAttribute(9, "Resizable", true);
            builder.AddAttribute(10, "Reorderable", true);
            builder.AddAttribute(11, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<Contract>>(this, OnStateInitHandler));
            // The cast method group runs each time the grid renders its columns, so a change to
            // AgentView is reflected there.
            builder.AddAttribute(12, "GridColumns", (RenderFragment)BuildGridColumns);
            // The grid calls this fragment once per expanded row, passing that row's contract to
            // BuildDetailTemplate.
            builder.AddAttribute(66, "DetailTemplate", (RenderFragment<Contract>)(contract => detailBuilder => BuildDetailTemplate(detailBuilder, contract)));
            builder.CloseComponent();

            // The window is a sibling of the grid, not a child of it. It is rendered even while
            // hidden.
            builder.OpenComponent<TelerikWindow>(104);
            builder.AddAttribute(105, "Width", "550px");
            builder.AddAttribute(106, "Height", "700px");
            builder.AddAttribute(107, "Centered", true);
            builder.AddAttribute(108, "Modal", true);
            builder.AddAttribute(109, "Visible", _attachDocumentsVisible);
            // Writing the new value back keeps the field in step with the window after the user
            // closes it. A later AttachDocument then sees a real change from false to true.
            builder.AddAttribute(110, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value =>
            {
                _attachDocumentsVisible = value;
            }));
            builder.AddAttribute(111, "WindowTitle", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddMarkupContent(112, "<strong>Attach Documents</strong>");
            }));
            builder.AddAttribute(113, "WindowActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<WindowAction>(114);
                actionsBuilder.AddAttribute(115, "Name", "Close");
                actionsBuilder.CloseComponent();
            }));
            builder.AddAttribute(116, "WindowContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<ContractDocumentUploadForm>(117);
                // The form gets whichever model SetContractSummary built just before the window
                // was opened.
                contentBuilder.AddAttribute(118, "ContractSummaryViewModel", _contractSummaryViewModel);
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The order of the calls is the column order. With AgentView false there are ten columns,
        /// and with it true there are eight.
        /// </summary>
        private void BuildGridColumns(RenderTreeBuilder builder)
        {
            if (!AgentView)
            {
                // AddColumn uses four sequence numbers from its start value, so the start values
                // here sit at least four apart. For example, 13 covers 13 to 16 and the next
                // column starts at 17.
                AddColumn(builder, 13, "AgentName", "Agent Name", "150px");
            }
            AddColumn(builder, 17, "CarrierName", "Carrier Name", "150px");
            AddColumn(builder, 22, "InsuranceLine", "LOB", "100px");
            AddColumn(builder, 27, "ContractType", "Contract Type", "150px");
            if (!AgentView)
            {
                AddColumn(builder, 31, "AgentNumber", "Agent #", "130px");
            }
            AddColumn(builder, 35, "Level", "Level", "100px");
            AddColumn(builder, 40, "ImmediateUpline", "Immediate Upline", "170px");
            AddColumn(builder, 45, "ContractStatus", "Status", "100px");

            // The template prints the date as a short date in the current culture. A null
            // LastChangeDate renders as empty.
            builder.OpenComponent<GridColumn>(50);
            builder.AddAttribute(51, "Field", "LastChangeDate");
            builder.AddAttribute(52, "Title", "Status Date");
            builder.AddAttribute(53, "Width", "135px");
            builder.AddAttribute(54, "Template", (RenderFragment<object>)(context => templateBuilder =>
            {
                templateBuilder.AddContent(55, (context as Contract)?.LastChangeDate?.ToString("d"));
            }));
            builder.CloseComponent();

            // This column has no Field, so it shows only its template, which holds the row's
            // action dropdown.
            builder.OpenComponent<GridColumn>(57);
            builder.AddAttribute(58, "Width", "65px");
            builder.AddAttribute(59, "Template", (RenderFragment<object>)(context => templateBuilder =>
            {
                // Captured by the OnMenuItemSelected lambda below, which is how a menu click knows
                // which contract it belongs to.
                var agentContract = context as Contract;
                templateBuilder.OpenElement(60, "div");
                templateBuilder.AddAttribute(61, "class", "pl-1 pr-1");
                templateBuilder.AddAttribute(62, "style", "max-width: 65px;");
                templateBuilder.OpenComponent<ButtonDropDownMenu>(63);
                templateBuilder.AddAttribute(64, "Menu", RowActionMenuItems);
                templateBuilder.AddAttribute(65, "OnMenuItemSelected", EventCallback.Factory.Create<MenuItem>(this, e => MenuItemSelected(e, agentContract)));
                templateBuilder.CloseComponent();
                templateBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens a bound column and sets Field, Title and Width using sequence, sequence+1,
        /// sequence+2 and sequence+3.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string field, string title, string width)
        {
            builder.OpenComponent<GridColumn>(sequence);
            builder.AddAttribute(sequence + 1, "Field", field);
            builder.AddAttribute(sequence + 2, "Title", title);
            builder.AddAttribute(sequence + 3, "Width", width);
            builder.CloseComponent();
        }

        private void BuildDetailTemplate(RenderTreeBuilder builder, Contract agentContract)
        {
            // A requirement counts only if at least one of its items has non-whitespace text. The
            // filters further down drop only null or empty items, so a whitespace-only item is
            // still shown when another item makes the contract qualify. For example, Items [" "]
            // alone leads to the placeholder card.
            var hasRequirements = agentContract.Requirements.Any(requirement => requirement.Items.Any(item => !string.IsNullOrWhiteSpace(item)));
            if (!hasRequirements)
            {
                builder.OpenComponent<GridDetailCard>(100);
                builder.AddAttribute(101, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.AddContent(102, "There are no requirement details currently available.");
                }));
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "row pt-1");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "col");
            builder.OpenComponent<GridDetailCard>(71);
            builder.AddAttribute(72, "Title", "Requirements");
            builder.AddAttribute(73, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                // Each requirement becomes its own row. The exact, case-sensitive Type string
                // picks the layout: "Alert" gives an alert card and "Status" gives a plain card,
                // both with items joined by spaces. Any other type gives a bulleted list.
                foreach (var requirement in agentContract.Requirements)
                {
                    cardBuilder.OpenElement(74, "div");
                    cardBuilder.AddAttribute(75, "class", "row pt-1 pb-1");
                    cardBuilder.OpenElement(76, "div");
                    cardBuilder.AddAttribute(77, "class", "col");
                    if (requirement.Type == "Alert")
                    {
                        cardBuilder.OpenComponent<GridDetailCardAlert>(78);
                        cardBuilder.AddAttribute(79, "Title", requirement.Type);
                        cardBuilder.AddAttribute(80, "ChildContent", (RenderFragment)(alertBuilder =>
                        {
                            // For example, Items ["Missing", null, "form"] renders as "Missing
                            // form".
                            alertBuilder.AddContent(81, string.Join(" ", requirement.Items.Where(detail => !string.IsNullOrEmpty(detail))));
                        }));
                        cardBuilder.CloseComponent();
                    }
                    else if (requirement.Type == "Status")
                    {
                        cardBuilder.OpenComponent<GridDetailCard>(82);
                        cardBuilder.AddAttribute(83, "Title", requirement.Type);
                        cardBuilder.AddAttribute(84, "ChildContent", (RenderFragment)(statusBuilder =>
                        {
                            statusBuilder.AddContent(85, string.Join(" ", requirement.Items.Where(detail => !string.IsNullOrEmpty(detail))));
                        }));
                        cardBuilder.CloseComponent();
                    }
                    else
                    {
                        cardBuilder.OpenComponent<GridDetailCard>(86);
                        cardBuilder.AddAttribute(87, "Title", requirement.Type);
                        cardBuilder.AddAttribute(88, "ChildContent", (RenderFragment)(detailBuilder =>
                        {
                            detailBuilder.OpenElement(89, "ul");
                            foreach (var requirementDetail in requirement.Items.Where(detail => !string.IsNullOrEmpty(detail)))
                            {
                                if (requirementDetail.Contains("https://"))
                                {
                                    detailBuilder.OpenElement(90, "li");
                                    detailBuilder.AddContent(91, "Please ");
                                    detailBuilder.OpenComponent<NavLink>(92);
                                    detailBuilder.AddAttribute(93, "href", requirementDetail);
                                    detailBuilder.AddAttribute(94, "target", "_blank");
                                    detailBuilder.AddAttribute(95, "ChildContent", (RenderFragment)(linkBuilder =>
                                    {
                                        linkBuilder.AddContent(96, "Click Here");
                                    }));
                                    detailBuilder.CloseComponent();
                                    detailBuilder.AddContent(97, " to review and approve the contract request.");
                                    detailBuilder.CloseElement();
                                }
                                else
                                {
                                    detailBuilder.OpenElement(98, "li");
                                    detailBuilder.AddContent(99, requirementDetail);
                                    detailBuilder.CloseElement();
                                }
                            }
                            detailBuilder.CloseElement();
                        }));
                        cardBuilder.CloseComponent();
                    }
                    // Closes the col and row divs opened for this requirement, so each
                    // requirement's elements stay balanced.
                    cardBuilder.CloseElement();
                    cardBuilder.CloseElement();
                }
            }));
            // Closes the Requirements card, then the col and row divs, in the reverse of the order
            // they were opened.
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion Rendering

        #region On(LifeCycle)
        protected override void OnInitialized()
        {
            // The Text values here are the keys matched by the switch in MenuItemSelected, so
            // renaming one means changing both places. The empty top-level Text leaves only the
            // icon visible.
            RowActionMenuItems = new MenuItem()
            {
                Text = string.Empty,
                IconClass = "icon-elipses-vertical-icon mr-2 text-primary font-weight-bold",
                Items = new List<MenuItem>()
                            {
                                new() { Text = "View Documents"},
                                new() { Text = "Attach Document"}
                            }
            };
        }
        #endregion On(LifeCycle)

        #region Event Handlers
        private void OnStateInitHandler(GridStateEventArgs<Contract> args)
        {
            // Returning without setting args.GridState leaves the grid's own initial state in
            // place.
            if (AgentView) return;
            var gridState = new GridState<Contract> 
            { 
                GroupDescriptors = new List<GroupDescriptor>
                {
                    new GroupDescriptor() { Member = "AgentName", MemberType = typeof(string) }
                },
            };

            // Groups rows by AgentName when the grid starts. Because the grid is Groupable, the
            // user can still change or remove this grouping.
            args.GridState = gridState;
        }
        protected async Task MenuItemSelected(MenuItem item, Contract contractInfo)
        {
            // Chooses the action by the item's display text. Any text other than the two cases is
            // ignored.
            switch (item.Text)
            {
                case "Attach Document":
                    {
                        AttachDocument(contractInfo);
                        break;
                    }
                case "View Documents":
                    {
                        if (OnViewDocuments.HasDelegate)
                        {
                            await OnViewDocuments.InvokeAsync(contractInfo);
                        }

                        break;
                    }
            }
        }
        #endregion Event Handlers

        #region Attach Documents

        /// <summary>
        /// The model is built before the visibility flag is set. When the event handler finishes
        /// and the component re-renders, the window then opens with this contract's data already
        /// passed to the form.
        /// </summary>
        protected void AttachDocument(Contract caseInfo)
        {
            SetContractSummary(caseInfo);
            _attachDocumentsVisible = true;
        }

        private void SetContractSummary(Contract contractInfo)
        {
            // A fresh instance means a contract whose AgentId, ContractId or WholesalerId is null
            // keeps the default value, not the value left over from an earlier attach.
            _contractSummaryViewModel = new ContractSummaryViewModel();
            if (contractInfo.AgentId.HasValue)
                _contractSummaryViewModel.ContactId = contractInfo.AgentId.Value;

            if (contractInfo.ContractId.HasValue)
                _contractSummaryViewModel.ContractId = contractInfo.ContractId.Value;

            if (contractInfo.WholesalerId.HasValue)
                _contractSummaryViewModel.WholesalerId = contractInfo.WholesalerId.Value;

            _contractSummaryViewModel.CarrierName = contractInfo.CarrierName;
            _contractSummaryViewModel.AgentName = contractInfo.AgentName;
            _contractSummaryViewModel.AgentNumber = contractInfo.AgentNumber;
            // Only an exact "ANN" maps to Annuity. Any other value, such as "ann" or "LIFE", maps
            // to Life.
            _contractSummaryViewModel.LineOfBusiness = contractInfo.InsuranceLine.Equals("ANN") ? CaseType.Annuity : CaseType.Life;
            // Any contract type containing "Agent:", such as "Agent: Direct", maps to Agent.
            // Everything else maps to Wholesaler.
            _contractSummaryViewModel.ContractType = contractInfo.ContractType.Contains("Agent:") ? SolsaTec.Shared.ContractType.Agent : SolsaTec.Shared.ContractType.Wholesaler;
        }
        #endregion Attach Document

        #region MenuActions
        /// <summary>
        /// Being async void, this returns to the caller before ToggleAsync finishes, so the caller
        /// cannot await the animation.
        /// </summary>
        public async void ToggleRowActionMenu()
        {
            await AnimationContainer.ToggleAsync();
        }
        #endregion MenuActions
    }
}
