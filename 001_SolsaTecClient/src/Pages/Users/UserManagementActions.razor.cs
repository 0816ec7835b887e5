/*
 * Renders the three-dots action menu for one row of the wholesaler user-management grid and
 * forwards each chosen action to the parent page. A clickable div opens a Telerik context menu
 * bound to it by CSS selector. The menu's template builds the rows from the grid row's state and
 * the parent page's checks. Edit and Remove (with Reinvite when allowed) appear for users with
 * roles, Invite for users without, and an Add Associate row for agents behind an organization-role
 * check. Every action hides the menu first through the captured component reference, then calls
 * the matching parent handler.
 */
using BIUsers.Authorization.Blazor;
using SolsaTec.Client.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Pages.Users
{
    [Authorize]
    public class UserManagementActions : ComponentBase
    {
        /// <summary>
        /// Filled by the reference capture in BuildRenderTree after the first render, so the click
        /// handlers and ShowMenu depend on the menu having rendered once.
        /// </summary>
        private TelerikContextMenu<object> ContextMenu { get; set; }
        private List<object> Data { get; set; }
        private bool _isWholesalerProcessingInvite = false;
        /// <summary>
        /// Decided once in OnInitialized; later changes to the same gridRow do not recompute it.
        /// </summary>
        private bool showReinvite { get; set; }


        [Inject] private IJSRuntime _js { get; set; }
        [Parameter]
        public GridRow gridRow { get; set; }
        [Parameter]
        public WholesalerUserManagementPage parentWholesalerUsermanagementPage { get; set; }

        /// <summary>
        /// Changes in this cascading value only matter in one case: going from true to false while
        /// showActions is set. That clears showActions and forces a re-render. For example,
        /// true→false with showActions true leaves both false. Every other change just stores the
        /// value.
        /// </summary>
        [CascadingParameter(Name = "isWholesalerProcessingInvite")]
        public bool IsWholesalerProcessingInvite
        {
            get { return _isWholesalerProcessingInvite; }
            set
            {
                if (_isWholesalerProcessingInvite != value)
                {
                    if(_isWholesalerProcessingInvite && showActions)
                    {
                        _isWholesalerProcessingInvite = value;
                        showActions = !showActions;
                        StateHasChanged();
                    }
                    else
                    {
                        _isWholesalerProcessingInvite = value;
                    }
                }
            }
        }
        public bool showActions { get; set; } = false;
        /// <summary>
        /// Marks this constructor for dependency-injection activation, so the GridRow overload is
        /// only used when called directly.
        /// </summary>
        [Microsoft.Extensions.DependencyInjection.ActivatorUtilitiesConstructor]
        public UserManagementActions() { }
        public UserManagementActions(GridRow gridRow)
        {
            this.gridRow = gridRow;

            showReinvite = true;
        }

        /// <summary>
        /// Reinvite is shown by default. It is hidden if an invite status exists and is completed.
        /// It is also hidden when there is no invite status but the user already has an ID, a
        /// password set (compared to true, so null counts as not set) and accepted terms.
        /// </summary>
        protected override void OnInitialized()
        {
            showReinvite = true;


            if (gridRow.UserInviteStatus != null)
            {
                if (gridRow.UserInviteStatus.Completed)
                {
                    showReinvite = false;
                }
            }
            else if (!string.IsNullOrEmpty(gridRow.UserId) && gridRow.IsPasswordSet == true && gridRow.TermsAccepted)
            {
                showReinvite = false;
            }
            base.OnInitialized();
        }

        public void ActionClick()
        {
            showActions = !showActions;

        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "threeDots-clickbox");
            // Clicking the div opens the context menu at the click position; its class "threedots"
            // is the same selector the menu is bound to below.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowMenu));
            builder.AddAttribute(3, "class", "threedots");
            builder.AddMarkupContent(4, "<img class=\"threeDots\" src=\"./UserManagement/ellipses.svg\" height=\"15\">");
            builder.CloseElement();
            builder.AddMarkupContent(5, "\n\n");

            builder.OpenComponent<TelerikContextMenu<object>>(6);
            builder.AddAttribute(7, "Selector", ".threedots");
            builder.AddAttribute(8, "Data", Data);
            // The template ignores the menu's item context and always draws the same custom body
            // from RenderMenu, so Data only satisfies the component's parameter.
            builder.AddAttribute(9, "Template", (RenderFragment<IEnumerable<object>>)(context => new RenderFragment(RenderMenu)));
            // Sequence 52 lies above every number used in RenderMenu and
            // RenderAddAgentAssociateRow, so the numbers in this component stay distinct.
            builder.AddComponentReferenceCapture(52, value => ContextMenu = (TelerikContextMenu<object>)value);
            builder.CloseComponent();
        }

        private void RenderMenu(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "dotsData");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "box");

            // The agent row only renders if the parent says the row is an agent and
            // BIAuthorizeView accepts the current user's organization roles.
            if (parentWholesalerUsermanagementPage.UserIsAgent(gridRow))
            {
                builder.OpenComponent<BIAuthorizeView>(14);
                builder.AddAttribute(15, "OrganizationRoles", "ALL-Associates,BB_SUPERADMIN");
                builder.AddAttribute(16, "ChildContent", (RenderFragment<AuthenticationState>)(authenticationState => new RenderFragment(RenderAddAgentAssociateRow)));
                builder.CloseComponent();
            }

            // Users with roles get Edit, Remove and possibly Reinvite; users without roles get
            // only Invite.
            if (parentWholesalerUsermanagementPage.UserHasRoles(gridRow))
            {
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "row");
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Edit(gridRow)));
                builder.AddMarkupContent(27, "<img src=\"./UserManagement/pencil.svg\" alt=\"pencil\">\n                        ");
                builder.AddMarkupContent(28, "<span>Edit</span>");
                builder.CloseElement();
                builder.AddMarkupContent(29, "\n                    ");

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "row");
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(gridRow)));
                // Here disabled is given the bool itself, while the invite rows pass the strings
                // "true" or "false".
                builder.AddAttribute(33, "disabled", gridRow.ProcessingRemove);
                builder.AddMarkupContent(34, "<img src=\"./UserManagement/trash.svg\" alt=\"trash\">\n                        ");
                builder.OpenElement(35, "span");
                builder.AddAttribute(36, "style", "color:#C82027;");
                // The label comes from the parent page, so it can reflect the row's removal state.
                builder.AddContent(37, parentWholesalerUsermanagementPage.GetRemoveButtonText(gridRow));
                builder.CloseElement();
                builder.CloseElement();

                if (showReinvite)
                {
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "row");
                    builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Reinvite(gridRow)));
                    builder.AddAttribute(41, "disabled", gridRow.ProcessingInvitation ? "true" : "false");
                    builder.AddMarkupContent(42, "<img src=\"./UserManagement/Refresh.svg\" alt=\"Refresh\">\n                            ");
                    builder.OpenElement(43, "span");
                    builder.AddContent(44, parentWholesalerUsermanagementPage.GetInviteButtonText(gridRow));
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "row");
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Invite(gridRow)));
                builder.AddAttribute(48, "disabled", gridRow.ProcessingInvitation ? "true" : "false");
                builder.AddMarkupContent(49, "<img src=\"./UserManagement/add-btn.svg\" alt=\"Refresh\">\n                        ");
                builder.OpenElement(50, "span");
                builder.AddContent(51, parentWholesalerUsermanagementPage.GetInviteButtonText(gridRow));
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderAddAgentAssociateRow(RenderTreeBuilder builder)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "row");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddAgentAssociate(gridRow)));
            builder.AddAttribute(20, "disabled", gridRow.ProcessingAddAssocateUser ? "true" : "false");
            builder.AddMarkupContent(21, "<img src=\"./UserManagement/add-btn.svg\" alt=\"Refresh\">\n                            ");
            builder.OpenElement(22, "span");
            builder.AddContent(23, parentWholesalerUsermanagementPage.GetAddAssociateUserButtonText(gridRow));
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Each action handler below hides the menu before delegating, so the menu is gone while
        /// the parent works on the row.
        /// </summary>
        private async Task AddAgentAssociate(GridRow gridRow)
        {
            await ContextMenu.HideAsync();
            await parentWholesalerUsermanagementPage.AddAgentAssociateHandler(gridRow);
        }

        private async Task Edit(GridRow gridRow)
        {
            await ContextMenu.HideAsync();
            // EditHandler is called without await, unlike the other parent handlers.
            parentWholesalerUsermanagementPage.EditHandler(gridRow);
        }

        private async Task Remove(GridRow gridRow)
        {
            await ContextMenu.HideAsync();
            await parentWholesalerUsermanagementPage.RemoveHandler(gridRow);
        }

        private async Task Invite(GridRow gridRow)
        {
            await ContextMenu.HideAsync();
            await parentWholesalerUsermanagementPage.InviteHandler(gridRow);
        }

        private async Task Reinvite(GridRow gridRow)
        {
            await ContextMenu.HideAsync();
            await parentWholesalerUsermanagementPage.ReinviteHandler(gridRow);
        }

        /// <summary>
        /// The menu opens 200 pixels left of the click at the same height. A click at (900, 300)
        /// shows it at (700, 300).
        /// </summary>
        private async Task ShowMenu(MouseEventArgs e)
        {
            int offsetY = 200;
            await ContextMenu.ShowAsync(e.ClientX - offsetY, e.ClientY);
        }
    }
}
