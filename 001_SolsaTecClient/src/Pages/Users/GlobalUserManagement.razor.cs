/*
 * Shows every user across tenants in a filterable, sortable, virtually scrolled Telerik grid, with
 * a popup of one user's details, and builds the markup in C# instead of Razor. OnInitializedAsync
 * loads the rows and tenant list from the injected service once, then derives the values offered
 * by the Role and Wholesaler filters. BuildRenderTree wraps the page in a permission check, adds
 * the popup styles, and emits one media query per height band; each matching query resizes the
 * grid. Clicking a name stores that row and opens the detail window, whose title and content read
 * the stored row and look up related users in the loaded rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BIApiGateway.DTO;
using BIPermissions.Models;
using BIUsers.Authorization.Blazor;
using SolsaTec.Client.Services;
using SolsaTec.Services;
using SolsaTec.Client.Shared.Grids;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Pages.Users;

[Authorize]
public class GlobalUserManagement : ComponentBase
{
    [Inject]
    IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    ILogger<GlobalUserManagement> Logger { get; set; } = null!;

    [Inject]
    IGlobalUserManagementService UserManagementService { get; set; } = null!;

    /// <summary>
    /// Stays false until the first load finishes; RenderPageContent shows the spinner overlay while
    /// it is false.
    /// </summary>
    bool _dataReady = false;

    IEnumerable<RowData> _gridData = null!;

    /// <summary>
    /// Starts at the smallest band; it is replaced by whichever media query reports a match.
    /// </summary>
    string _gridHeight = "400px";
    /// <summary>
    /// Filled by the element capture during rendering, so it only holds a usable reference from the
    /// first OnAfterRenderAsync onward.
    /// </summary>
    ElementReference _gridContainerRef;

    /// <summary>
    /// Emitted as raw markup after the grid container. Even detail rows get a gray background so
    /// that alternating rows stand apart.
    /// </summary>
    const string DetailPopupStyles = @"<style>
    /* unable to use isolated CSS w/ content of TelerikWindow b/c it's rendered outside current component */
    .user-details-popup .k-header {
        background-color: var(--primary);
        color: #fff;
    }
    .user-details-popup .k-window-content {
        padding: 0px;
    }
    .user-details-content > .user-details-row {
        padding: 10px 15px;
    }
    .user-details-content > .user-details-row:nth-child(even) {
        background-color: lightgray;
    }
    .user-details-content > .user-details-row > label {
        font-weight: bold;
        padding-right: 10px;
    }
</style>";

    protected override async Task OnInitializedAsync()
    {
        // Timed with UtcNow on both ends so that the logged duration is not skewed by local clock
        // offsets; the log line itself prints local time of day.
        var dataLoadStartedAt = DateTime.UtcNow;

        (_gridData, _tenants) = await UserManagementService.FetchGridData();

        // One name-to-name pair per tenant name, sorted by name ignoring case. This is a deferred
        // LINQ query, so it is re-run against _tenants each time the filter enumerates it.
        _tenantFilterValues = _tenants.Select(kv => KeyValuePair.Create(kv.Name, kv.Name))
            .Distinct()
            .OrderBy(kv => kv.Value, StringComparer.InvariantCultureIgnoreCase);

        // Rows with no role are left out; the set removes duplicate roles and keeps no particular
        // order.
        _roleFilterValues = _gridData
            .Where(row => row.Role is not null)
            .Select(row => row.Role!)
            .ToHashSet();

        // Set only after both filter sources exist, so the grid never renders filters from a
        // partial load.
        _dataReady = true;

        Logger.LogInformation("{time} - global user data load complete in {ellapsed}",
            DateTime.Now.TimeOfDay, DateTime.UtcNow - dataLoadStartedAt);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // Runs once, on the first render, because only then has the container reference been
            // captured. Later renders skip it.
            await JSRuntime.InvokeVoidAsync("GridFunctions.initTabIndexForFilters", _gridContainerRef);
        }
    }

    /// <summary>
    /// Yields contiguous, non-overlapping viewport-height ranges, each paired with a grid height.
    /// Every band is increment pixels tall and starts viewportOffset pixels above its grid height.
    /// A last open-ended query maps any taller viewport to maxHeight. If minHeight is not below
    /// maxHeight, only that final query (min-height 0) is produced.
    /// </summary>
    static IEnumerable<(string, int)> BuildGridHeightMediaQueries(int minHeight, int maxHeight, int increment, int viewportOffset)
    {
        var gridHeight = minHeight;
        var start = 0;

        // With the page values 400, 110 and 50, the first band ends at 400+110+50-1 = 559, so
        // viewports from 0 to 559px get a 400px grid.
        var selectorMax = gridHeight + viewportOffset + increment - 1;

        while (gridHeight < maxHeight)
        {
            yield return ($"(min-height: {start}px) and (max-height: {selectorMax}px)", gridHeight);

            gridHeight += increment;

            // The next band starts right after the previous one, so the bands leave no gap:
            // 560–609 gives 450. Continuing this way, 1260–1309 gives 1150, and the final query
            // (min-height 1310px) gives 1200.
            start = selectorMax + 1;
            selectorMax += increment;
        }

        yield return ($"(min-height: {start}px)", maxHeight);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "users-grid-container");
        builder.AddElementReferenceCapture(2, element => _gridContainerRef = element);

        builder.OpenComponent<BIAuthorizeView>(3);
        builder.AddAttribute(4, "RequiredPermission", (PermissionType?)PermissionType.GlobalUserManagement);
        // The authentication state passed in is ignored. The whole page body renders only when the
        // user holds the GlobalUserManagement permission.
        builder.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)(_ => RenderPageContent));
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(6, DetailPopupStyles);

        // Seven sequence numbers are reused on each pass of the loop. This is valid because the
        // same code location produces every entry.
        foreach (var (media, gridHeight) in BuildGridHeightMediaQueries(400, 1200, 50, 110))
        {
            builder.OpenComponent<TelerikMediaQuery>(7);
            builder.AddAttribute(8, "Media", media);
            builder.AddAttribute(9, "OnChange", EventCallback.Factory.Create<bool>(this, matches =>
            {
                // Only a match is acted on. Because the bands do not overlap, the band being left
                // reports false and is ignored, and the band being entered sets the height.
                // Creating the callback with this re-renders the component, so the grid picks up
                // the new Height.
                if (matches)
                {
                    _gridHeight = $"{gridHeight}px";
                }
            }));
            builder.CloseComponent();
        }
    }

    void RenderPageContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLoaderContainer>(0);
        builder.AddAttribute(1, "OverlayThemeColor", "light");
        // The overlay covers the grid until data is ready. Before that, _gridData is still
        // unassigned.
        builder.AddAttribute(2, "Visible", !_dataReady);
        builder.AddAttribute(3, "Template", (RenderFragment)(loader =>
        {
            loader.OpenComponent<TelerikLoader>(0);
            loader.AddAttribute(1, "Type", LoaderType.InfiniteSpinner);
            loader.AddAttribute(2, "Size", "lg");
            loader.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TelerikGrid<RowData>>(4);
        builder.AddAttribute(5, "Data", _gridData);
        builder.AddAttribute(6, "ScrollMode", GridScrollMode.Virtual);
        // Virtual scrolling uses the fixed Height and RowHeight to work out how many of the
        // 100-row page to show.
        builder.AddAttribute(7, "Height", _gridHeight);
        builder.AddAttribute(8, "RowHeight", 40m);
        builder.AddAttribute(9, "PageSize", 100);
        builder.AddAttribute(10, "Sortable", true);
        builder.AddAttribute(11, "FilterMode", GridFilterMode.FilterRow);
        builder.AddAttribute(12, "Class", "users-grid smallerFont");
        builder.AddAttribute(13, "GridToolBar", (RenderFragment)RenderGridToolBar);
        builder.AddAttribute(14, "GridExport", (RenderFragment)RenderGridExport);
        builder.AddAttribute(15, "GridColumns", (RenderFragment)RenderGridColumns);
        builder.CloseComponent();

        builder.OpenComponent<TelerikLoaderContainer>(16);
        builder.AddAttribute(17, "OverlayThemeColor", "light");
        // The detail window sits inside a loader container whose visibility follows
        // _userDetailVisible, so both appear and disappear together.
        builder.AddAttribute(18, "Visible", _userDetailVisible);
        builder.AddAttribute(19, "Template", (RenderFragment)RenderUserDetailWindow);
        builder.CloseComponent();
    }

    static void RenderGridToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridCommandButton>(0);
        builder.AddAttribute(1, "Command", "ExcelExport");
        builder.AddAttribute(2, "Icon", "file-excel");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Export to Excel")));
        builder.CloseComponent();
    }

    static void RenderGridExport(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridExcelExport>(0);
        builder.AddAttribute(1, "FileName", "Internal-User-export");
        // AllPages exports every row, not just the page currently rendered by virtual scrolling.
        builder.AddAttribute(2, "AllPages", true);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds a cell template that casts the grid's untyped context to RowData and prints "Yes" or
    /// "No" for the chosen flag.
    /// </summary>
    static RenderFragment<object> YesNoTemplate(Func<RowData, bool> value) =>
        context => cell => cell.AddContent(0, value((RowData)context) ? "Yes" : "No");

    /// <summary>
    /// One shared filter template for both boolean columns; it hands the grid's filter context to
    /// YesNoBoolGridFilter.
    /// </summary>
    static readonly RenderFragment<FilterCellTemplateContext> YesNoFilter =
        filterContext => filter =>
        {
            filter.OpenComponent<YesNoBoolGridFilter>(0);
            filter.AddAttribute(1, "FilterContext", filterContext);
            filter.CloseComponent();
        };

    void RenderGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "Field", "Name");
        builder.AddAttribute(2, "Width", "240px");
        builder.AddAttribute(3, "Template", (RenderFragment<object>)(context => cell =>
        {
            var user = context as RowData;

            cell.OpenElement(0, "span");
            cell.AddAttribute(1, "style", "cursor: pointer");
            // Captures this row, so clicking the name opens the details of the row that was
            // clicked.
            cell.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowUserDetail(user!)));
            cell.AddContent(3, user!.Name);
            // Adds an information symbol after the name as a visual cue that the name opens
            // details.
            cell.AddMarkupContent(4, " &#9432;");
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(10);
        builder.AddAttribute(11, "Field", "Email");
        builder.AddAttribute(12, "Width", "240px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(20);
        builder.AddAttribute(21, "Field", "Username");
        builder.AddAttribute(22, "Width", "240px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(30);
        builder.AddAttribute(31, "Field", "Role");
        builder.AddAttribute(32, "Width", "120px");
        builder.AddAttribute(33, "FilterCellTemplate", (RenderFragment<FilterCellTemplateContext>)(filterContext => filter =>
        {
            filter.OpenComponent<EnumeratedValuesGridFilter>(0);
            filter.AddAttribute(1, "FilterContext", filterContext);
            // Offers only the roles found in the loaded data, read when the filter row renders.
            filter.AddAttribute(2, "Values", (IEnumerable<string>?)_roleFilterValues);
            filter.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(40);
        builder.AddAttribute(41, "Field", "WholesalerName");
        builder.AddAttribute(42, "Title", "Wholesaler");
        builder.AddAttribute(43, "Width", "280px");
        builder.AddAttribute(44, "Template", (RenderFragment<object>)(context => cell =>
            cell.AddContent(0, TenantLink((RowData)context))));
        builder.AddAttribute(45, "FilterCellTemplate", (RenderFragment<FilterCellTemplateContext>)(filterContext => filter =>
        {
            filter.OpenComponent<EnumeratedValuesMapGridFilter>(0);
            filter.AddAttribute(1, "FilterContext", filterContext);
            // Each tenant name maps to itself, so both the label and the filter value are the
            // tenant name.
            filter.AddAttribute(2, "ValuesMap", _tenantFilterValues);
            filter.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(50);
        builder.AddAttribute(51, "Field", "TermsAccepted");
        builder.AddAttribute(52, "Editable", false);
        builder.AddAttribute(53, "Title", "T&C");
        builder.AddAttribute(54, "Width", "72px");
        builder.AddAttribute(55, "Template", YesNoTemplate(row => row.TermsAccepted));
        builder.AddAttribute(56, "FilterCellTemplate", YesNoFilter);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(60);
        builder.AddAttribute(61, "Field", "IsBbUser");
        builder.AddAttribute(62, "Editable", false);
        builder.AddAttribute(63, "Title", "Invited");
        builder.AddAttribute(64, "Width", "72px");
        builder.AddAttribute(65, "Template", YesNoTemplate(row => row.IsBbUser));
        builder.AddAttribute(66, "FilterCellTemplate", YesNoFilter);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(70);
        builder.AddAttribute(71, "Field", "BBLastLogin");
        builder.AddAttribute(72, "Title", "Last Login");
        builder.AddAttribute(73, "Width", "150px");
        builder.AddAttribute(74, "DisplayFormat", "{0:g}");
        builder.CloseComponent();
    }

    void RenderUserDetailWindow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddAttribute(1, "Class", "user-details-popup");
        builder.AddAttribute(2, "Visible", _userDetailVisible);
        // Keeps the field in sync when the Close action hides the window. The next ShowUserDetail
        // then reopens it.
        builder.AddAttribute(3, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => _userDetailVisible = visible));
        builder.AddAttribute(4, "WindowTitle", (RenderFragment)RenderUserDetailTitle);
        builder.AddAttribute(5, "WindowContent", (RenderFragment)RenderUserDetailContent);
        builder.AddAttribute(6, "WindowActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<WindowAction>(0);
            actions.AddAttribute(1, "Name", "Close");
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    void RenderUserDetailTitle(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "strong");
        // Reads the selected row directly, so ShowUserDetail must have set it before the window is
        // shown.
        builder.AddContent(1, _userSelectedForDetail.Name);
        builder.AddContent(2, " | ");
        builder.AddContent(3, TenantName(_userSelectedForDetail));
        builder.CloseElement();
    }

    void RenderUserDetailContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "user-details-content");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "user-details-row");
        builder.AddMarkupContent(4, "<label>UserId:</label>");
        builder.AddContent(5, _userSelectedForDetail.UserId);
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "user-details-row");
        builder.AddMarkupContent(8, "<label>ContactId:</label>");
        builder.AddContent(9, _userSelectedForDetail.ContactId);
        builder.CloseElement();

        if (_userSelectedForDetail.AssociateOf is not null)
        {
            // The user this one is an associate of must match both UserId and TenantId. A match by
            // id in another tenant counts as unknown.
            var associateOf = _gridData.FirstOrDefault(user =>
                user.UserId == _userSelectedForDetail.AssociateOf && user.TenantId == _userSelectedForDetail.TenantId);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "user-details-row");

            if (associateOf is null)
            {
                // When no loaded row matches, the raw id is shown under the Unknown label.
                builder.AddMarkupContent(12, "<label>Associate Of Unknown:</label>");
                builder.AddContent(13, _userSelectedForDetail.AssociateOf);
            }
            else
            {
                builder.AddMarkupContent(14, "<label>Associate Of:</label>");
                builder.AddContent(15, associateOf.Name);
                builder.AddContent(16, " ");
                builder.OpenElement(17, "em");
                builder.AddContent(18, "(");
                builder.AddContent(19, associateOf.Username);
                builder.AddContent(20, " / ");
                builder.AddContent(21, associateOf.Role);
                builder.AddContent(22, ")");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        // Null and empty associate lists both skip the section entirely.
        if (_userSelectedForDetail.Associates?.Any() == true)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "user-details-row");
            builder.AddMarkupContent(32, "<label>Associates:</label>");
            builder.OpenElement(33, "ul");

            foreach (var associateUserId in _userSelectedForDetail.Associates)
            {
                // Unlike the AssociateOf lookup, associates are matched by UserId alone, so a row
                // from any tenant can match.
                var associate = _gridData.FirstOrDefault(user => user.UserId == associateUserId);

                if (associate is null)
                {
                    builder.OpenElement(34, "li");
                    builder.AddContent(35, "Unknown associate ");
                    builder.OpenElement(36, "em");
                    builder.AddContent(37, "(");
                    builder.AddContent(38, associateUserId);
                    builder.AddContent(39, ")");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(40, "li");
                    builder.AddContent(41, associate.Name);
                    builder.AddContent(42, " ");
                    builder.OpenElement(43, "em");
                    builder.AddContent(44, "(");
                    builder.AddContent(45, associate.Username);
                    builder.AddContent(46, ")");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            // Closes the list first, then its row div.
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Filled by OnInitializedAsync; it stays null until the first load completes.
    /// </summary>
    IEnumerable<KeyValuePair<string,string>>? _tenantFilterValues;

    ISet<string>? _roleFilterValues;

    List<BusinessBuilderTenant>? _tenants;
    /// <summary>
    /// Returns null for a row without a tenant. Otherwise it returns the matching tenant's name, or
    /// the TenantId itself when no tenant matches. _tenants must already be loaded.
    /// </summary>
    string? TenantName(RowData row) => row.TenantId is null ? null
        : _tenants!.Where(c => c.Id == row.TenantId).Select(c => c.Name).FirstOrDefault() ?? row.TenantId;

    RenderFragment? TenantLink(RowData row)
    {
        if (row.TenantId is null) return null;

        var tenantLookup = _tenants!.FirstOrDefault(c => c.Id == row.TenantId);

        if (tenantLookup is not null)
        {
            return tenantLookup.Host is null
                ? (RenderFragment)(builder =>
                {
                    builder.OpenElement(0, "span");
                    builder.AddAttribute(1, "class", "non-bb-wholesaler");
                    builder.AddContent(2, row.WholesalerName);
                    builder.CloseElement();
                })
                : (RenderFragment)(builder =>
                {
                    // The sequence numbers continue from the other branch so that each element
                    // keeps a distinct, stable number.
                    builder.OpenElement(3, "a");
                    builder.AddAttribute(4, "href", "https://" + tenantLookup.Host);
                    builder.AddAttribute(5, "target", "_blank");
                    builder.AddContent(6, row.WholesalerName);
                    builder.CloseElement();
                });
        }

        return builder =>
        {
            builder.OpenElement(7, "span");
            builder.AddContent(8, row.WholesalerName);
            builder.CloseElement();
        };
    }

    bool _userDetailVisible = false;
    /// <summary>
    /// Unassigned until the first name click. Every detail render reads it, so it must not be shown
    /// before then.
    /// </summary>
    RowData _userSelectedForDetail = null!;

    void ShowUserDetail(RowData user)
    {
        // The row is stored before the window is made visible, so the first render of the window
        // already has a row to read. The event callback from the click then re-renders the page.
        _userSelectedForDetail = user;
        _userDetailVisible = true;
    }
}
