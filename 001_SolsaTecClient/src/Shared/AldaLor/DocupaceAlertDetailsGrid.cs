/*
 * Each time parameters are set, loads the Docupace alert details for one subscription from the
 * gateway and shows a spinner until they arrive. It then renders them in a paged, sortable,
 * groupable and filterable Telerik grid. An inline style block gives the grid's header, toolbar
 * and pager the client's accent color. Sort changes reported by the grid are kept in _listOrder
 * and passed to every column header.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Shared.AldaLor.Pages;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace SolsaTec.Client.Shared.AldaLor;

/// <summary>The Docupace alerts of a subscription ("All": every one), in the grid shape of PershingAlertDetailsGrid.</summary>
[Authorize]
public class DocupaceAlertDetailsGrid : ComponentBase
{
    [Inject] private IClientConfigurationService ClientConfiguration { get; set; }
    [Inject] private IGarvolinGateway GarvolinGateway { get; set; }

    [Parameter] public string AlertSubscriptionType { get; set; }

    /// <summary>
    /// Stays false while data loads; BuildRenderTree then draws only the style block and the
    /// spinner and returns.
    /// </summary>
    private bool _visible;
    private DocupaceAlertDetailBySubscriptionDto _alertDetailBySubscription;
    /// <summary>
    /// The first order is newest Received first; it is replaced by the grid's first sort descriptor
    /// whenever sorting changes.
    /// </summary>
    private SortDescriptor _listOrder = new SortDescriptor("Received", ListSortDirection.Descending);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var accent = ClientConfiguration.ClientConfiguration.AccentColor;
        // Doubled braces stand for literal CSS braces inside the interpolated string.
        builder.AddMarkupContent(0, $"<style>.k-grid-header, .k-grouping-header, .k-pager-numbers .k-link.k-selected {{ background-color: {accent}; border-color: {accent}; }} .k-grid-toolbar, .k-grid-pager {{ background-color: {accent}; }}</style>");
        if (!_visible)
        {
            builder.OpenComponent<MudBlazor.MudProgressCircular>(1);
            builder.AddAttribute(2, "Indeterminate", true);
            builder.CloseComponent();
            return;
        }

        // Null-conditional, so a null response yields null data rather than an exception.
        var items = _alertDetailBySubscription?.AlertDetailBySubscriptionItems;
        builder.OpenComponent<TelerikGrid<DocupaceAlertDetailDto>>(3);
        builder.AddAttribute(4, "Data", items);
        builder.AddAttribute(5, "Pageable", true);
        builder.AddAttribute(6, "PageSize", 14);
        builder.AddAttribute(7, "Sortable", true);
        builder.AddAttribute(8, "Groupable", true);
        builder.AddAttribute(9, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddAttribute(10, "OnStateChanged", EventCallback.Factory.Create<GridStateEventArgs<DocupaceAlertDetailDto>>(this, args =>
        {
            // Only sort changes are tracked; when sorting is cleared, an empty SortDescriptor
            // replaces the old order.
            if (args.PropertyName == "SortDescriptors")
                _listOrder = args.GridState.SortDescriptors.FirstOrDefault() ?? new SortDescriptor();
        }));
        builder.AddAttribute(11, "Class", "smallerFont");
        builder.AddAttribute(12, "GridColumns", (RenderFragment)(columns =>
        {
            // With no rows, or null data, no columns are declared.
            if (items == null || !items.Any()) return;
            foreach (var (field, title) in new[] { ("AlertId", "Alert Id"), ("AlertSubscription", "Category"), ("Subject", "Subject"), ("ClientName", "Client"), ("Received", "Received") })
            {
                columns.OpenComponent<GridColumn>(13);
                // The column key is its field name, so columns are matched by field when the grid
                // re-renders.
                columns.SetKey(field);
                columns.AddAttribute(14, "Field", field);
                // Received shows month/day/year, then 12-hour time with seconds and the AM/PM
                // designator.
                if (field == "Received") columns.AddAttribute(15, "DisplayFormat", "{0:MM/dd/yyyy hh:mm:sstt}");
                columns.AddAttribute(16, "HeaderTemplate", (RenderFragment)(header =>
                {
                    header.OpenComponent<AlertDetailsHeaderTemplate>(0);
                    header.AddAttribute(1, "DisplayName", title);
                    header.AddAttribute(2, "ListOrder", _listOrder);
                    header.CloseComponent();
                }));
                columns.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Resetting to false brings the spinner back while a new subscription loads.
        _visible = false;
        // The partner status call finishes before the detail request is made; its result is not
        // stored.
        await GarvolinGateway.PartnerStatus();
        // The company argument is the display name of the Docupace SSO type, and the single
        // subscription is wrapped in a one-item array.
        _alertDetailBySubscription = await GarvolinGateway.RetrieveDocupaceAlertDetailBySubscription(BIFSSSOType.Docupace.GetDisplayName(), new[] { AlertSubscriptionType });
        _visible = true;
    }
}
