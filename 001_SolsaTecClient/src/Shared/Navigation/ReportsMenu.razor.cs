/*
 * Renders a collapsible "Status Reports" navigation group in which the header and each of five
 * report links appear only for users who hold a matching permission. OnInitializedAsync runs five
 * check methods one after another and stores each result in a flag. Each check asks
 * AuthorizationHelper about up to four permissions and stops at the first one granted. The header
 * flag is the OR of the five report flags. After that, BuildRenderTree reads the flags together
 * with _expandSubMenu, which only the header's click toggles.
 */
using System;
using System.Threading.Tasks;
using BIPermissions.Models;
using SolsaTec.Client.Authorization;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FeatureManagement;

namespace SolsaTec.Client.Shared.Navigation;

[Authorize]
public class ReportsMenu : ComponentBase
{
    [Inject] private IHttpFeatureFlagService FeatureFlagsService { get; set; } = default!;
    [Inject] private AuthorizationHelper AuthHelper { get; set; } = default!;
    [Inject] private IHttpFeatureFlagService FeatureFlagService { get; set; } = default!;

    [Inject]
    private IFeatureManager FeatureManager { get; set; } = null!;
    
    [Inject]
    private IClientConfigurationService Configuration { get; set; } = null!;

    /// <summary>
    /// Starts false, so the group renders collapsed. It flips on each header click and drives both
    /// the plus/minus icon and whether the link list is emitted.
    /// </summary>
    private bool _expandSubMenu;
    
    /// <summary>
    /// Derived in OnInitializedAsync from the five flags below. It is never checked directly by a
    /// permission call.
    /// </summary>
    private bool _hasStatusReportsAccess;
    private bool _hasContractStatusAccess;
    private bool _hasAnnuityStatusAccess;
    private bool _hasIssuedAnnuityAccess;
    private bool _hasLifeStatusAccess;
    private bool _hasInforceLifeAccess;

    /// <summary>
    /// The sequence numbers passed to the builder are fixed per source position so Blazor's diff
    /// can match frames between renders. Each one must stay a unique literal, so a new element
    /// needs its own new numbers rather than reusing existing ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Without any report permission the header is not rendered. Since the header is the only
        // thing that toggles _expandSubMenu, the list below then also stays hidden.
        if (_hasStatusReportsAccess)
        {
            builder.OpenComponent<NavLink>(0);
            builder.AddAttribute(1, "class", "nav-link");
            // The EventCallback is created with this component as receiver, so Blazor re-renders
            // the menu after the flag flips. That re-render swaps the icon and shows or hides the
            // list without any explicit StateHasChanged.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _expandSubMenu = !_expandSubMenu));
            builder.AddAttribute(3, "ChildContent", new RenderFragment(builder2 =>
            {
                builder2.OpenElement(4, "div");
                builder2.AddAttribute(5, "class", "row");
                builder2.OpenElement(6, "div");
                builder2.AddAttribute(7, "class", "col-3");
                builder2.OpenComponent<BBIcon>(8);
                builder2.AddAttribute(9, "class", "nav-icon");
                builder2.AddAttribute(10, "Icon", "reports-icon");
                builder2.CloseComponent();
                builder2.CloseElement();
                builder2.AddMarkupContent(11, "\n            ");
                builder2.AddMarkupContent(12, "<div class=\"pl-0 col-auto my-auto\"><span class=\"align-middle\">Status Reports</span></div>");
                // The icon shows the action the next click will take: minus while expanded, plus
                // while collapsed.
                if (_expandSubMenu)
                {
                    builder2.OpenElement(13, "div");
                    builder2.AddAttribute(14, "class", "col-auto my-auto ml-auto");
                    builder2.OpenComponent<BBIcon>(15);
                    builder2.AddAttribute(16, "class", "category-icon");
                    builder2.AddAttribute(17, "Icon", "minus-icon");
                    builder2.CloseComponent();
                    builder2.CloseElement();
                }
                else
                {
                    builder2.OpenElement(18, "div");
                    builder2.AddAttribute(19, "class", "col-auto my-auto ml-auto");
                    builder2.OpenComponent<BBIcon>(20);
                    builder2.AddAttribute(21, "class", "category-icon");
                    builder2.AddAttribute(22, "Icon", "plus-icon");
                    builder2.CloseComponent();
                    builder2.CloseElement();
                }

                builder2.CloseElement();
            }));
            builder.CloseComponent();
        }

        // The list container is gated only by the expand flag, while each item inside is gated by
        // its own permission flag. A user with one report permission therefore sees a one-item
        // list.
        if (_expandSubMenu)
        {
            builder.OpenElement(23, "ul");
            builder.AddAttribute(24, "class", "list-group list-group-flush");
            // The slot attribute places the list in the host element's "nav-group-items" slot.
            builder.AddAttribute(25, "slot", "nav-group-items");
            if (_hasContractStatusAccess)
            {
                builder.OpenElement(26, "li");
                builder.AddAttribute(27, "class", "nav-item");
                builder.OpenComponent<NavLink>(28);
                builder.AddAttribute(29, "class", "nav-link");
                builder.AddAttribute(30, "href", "/reports/contract-status-updates");
                builder.AddAttribute(31, "ChildContent", new RenderFragment(builder2 =>
                {
                    builder2.AddContent(32, "Contract Status Updates");
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (_hasAnnuityStatusAccess)
            {
                builder.OpenElement(33, "li");
                builder.AddAttribute(34, "class", "nav-item");
                builder.OpenComponent<NavLink>(35);
                builder.AddAttribute(36, "class", "nav-link");
                builder.AddAttribute(37, "href", "reports/annuity/status-updates");
                builder.AddAttribute(38, "ChildContent", new RenderFragment(builder2 =>
                {
                    builder2.AddContent(39, "Annuity Status Updates");
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (_hasIssuedAnnuityAccess)
            {
                builder.OpenElement(40, "li");
                builder.AddAttribute(41, "class", "nav-item");
                builder.OpenComponent<NavLink>(42);
                builder.AddAttribute(43, "class", "nav-link");
                builder.AddAttribute(44, "href", "/reports/annuity/issued-annuity-business");
                builder.AddAttribute(45, "ChildContent", new RenderFragment(builder2 =>
                {
                    builder2.AddContent(46, "Issued Annuity Business");
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (_hasLifeStatusAccess)
            {
                builder.OpenElement(47, "li");
                builder.AddAttribute(48, "class", "nav-item");
                builder.OpenComponent<NavLink>(49);
                builder.AddAttribute(50, "class", "nav-link");
                builder.AddAttribute(51, "href", "reports/life/status-updates");
                builder.AddAttribute(52, "ChildContent", new RenderFragment(builder2 =>
                {
                    builder2.AddContent(53, "Life Status Updates");
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (_hasInforceLifeAccess)
            {
                builder.OpenElement(54, "li");
                builder.AddAttribute(55, "class", "nav-item");
                builder.OpenComponent<NavLink>(56);
                builder.AddAttribute(57, "class", "nav-link");
                builder.AddAttribute(58, "href", "/reports/inforce-life-business");
                builder.AddAttribute(59, "ChildContent", new RenderFragment(builder2 =>
                {
                    builder2.AddContent(60, "Inforce Life Business");
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// The awaits run in sequence rather than in parallel. Blazor renders once when the first await
    /// yields, with every flag still false, so nothing shows until all checks finish and the
    /// follow-up render runs.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _hasContractStatusAccess = await CheckContractStatusPermissions();
        _hasAnnuityStatusAccess = await CheckAnnuityStatusPermissions();
        _hasIssuedAnnuityAccess = await CheckIssuedAnnuityPermissions();
        _hasLifeStatusAccess = await CheckLifeStatusPermissions();
        _hasInforceLifeAccess = await CheckInforceLifePermissions();

        // Example: a user granted only AssigneeLifeApplicationSearch gets _hasLifeStatusAccess
        // true and the other four false. The OR yields true, so the header appears and the
        // expanded list holds only "Life Status Updates".
        _hasStatusReportsAccess = _hasContractStatusAccess ||
            _hasAnnuityStatusAccess ||
            _hasIssuedAnnuityAccess ||
            _hasLifeStatusAccess ||
            _hasInforceLifeAccess;
    }

    /// <summary>
    /// Tries the dashboard-view permissions in the order Associate, Assignee, Garvolin,
    /// AllCustomers. Each later call runs only while the result is still false, so a user holding
    /// the Associate permission costs one call, and a user holding none costs four.
    /// </summary>
    private async Task<bool> CheckContractStatusPermissions()
    {
        bool hasPermission = false;
        
        hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AssociateDashboardView);

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AssigneeDashboardView);
        }

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.GarvolinDashboardView);
        }

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AllCustomersDashboardView);
        }
        
        return hasPermission;
    }
    
    /// <summary>
    /// Uses the same first-grant-wins chain over the four application-search permissions to gate
    /// the annuity status link.
    /// </summary>
    private async Task<bool> CheckAnnuityStatusPermissions()
    {
        bool hasPermission = false;
        
        hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AssociateApplicationSearch);

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AssigneeApplicationSearch);
        }

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.GarvolinApplicationSearch);
        }

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AllCustomersApplicationSearch);
        }
        
        return hasPermission;
    }
    
    /// <summary>
    /// Uses the same four-step chain over the issued-annuity-search permissions to gate the issued
    /// annuity link.
    /// </summary>
    private async Task<bool> CheckIssuedAnnuityPermissions()
    {
        bool hasPermission = false;
        
        hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AssociateIssuedAnnuitySearch);

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AssigneeIssuedAnnuitySearch);
        }

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.GarvolinIssuedAnnuitySearch);
        }

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AllCustomersIssuedAnnuitySearch);
        }
        
        return hasPermission;
    }
    
    /// <summary>
    /// Uses the same four-step chain over the life-application-search permissions to gate the life
    /// status link.
    /// </summary>
    private async Task<bool> CheckLifeStatusPermissions()
    {
        bool hasPermission = false;
        
        hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AssociateLifeApplicationSearch);

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AssigneeLifeApplicationSearch);
        }

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.GarvolinLifeApplicationSearch);
        }

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AllCustomersLifeApplicationSearch);
        }
        
        return hasPermission;
    }
    
    /// <summary>
    /// Uses the same four-step chain over the inforce-life-business-search permissions. Across all
    /// five checks, a user with no permissions triggers twenty authorization calls during
    /// initialization.
    /// </summary>
    private async Task<bool> CheckInforceLifePermissions()
    {
        bool hasPermission = false;
        
        hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AssociateInforceLifeBusinessSearch);

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AssigneeInforceLifeBusinessSearch);
        }

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.GarvolinInforceLifeBusinessSearch);
        }

        if (!hasPermission)
        {
            hasPermission = await AuthHelper.CurrentUserHasPermissionAsync(PermissionType.AllCustomersInforceLifeBusinessSearch);
        }
        
        return hasPermission;
    }
}
