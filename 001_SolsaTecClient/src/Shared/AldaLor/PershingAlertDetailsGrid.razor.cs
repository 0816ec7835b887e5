/*
 * Shows Pershing alert details for one subscription type in a Telerik grid themed with the
 * client's accent color, and shows a spinner while data loads. Each time parameters are set,
 * OnParametersSetAsync hides the grid, calls the gateway, stores the result and re-renders with
 * the grid visible. Column headers are rendered by AlertDetailsHeaderTemplate, which receives the
 * sort held in _listOrder. OnStateChangedHandler updates that field when the grid's sort changes,
 * so the headers follow the grid.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    using BrokersFinancialApiGateway.DTO;
    using SolsaTec.Client.Shared.AldaLor.Pages;
    using SolsaTec.Shared;
    using SolsaTec.Shared.Services;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Authorization;
    using Telerik.Blazor;
    using Telerik.Blazor.Components;
    using Telerik.DataSource;

    [Authorize]
    public class PershingAlertDetailsGrid : ComponentBase
    {
        /// <summary>Gets or sets the client configuration service.</summary>
        /// <value>The client configuration service.</value>
        [Inject]
        private IClientConfigurationService ClientConfiguration { get; set; }

        /// <summary>Gets or sets the gateway.</summary>
        /// <value>The gateway.</value>
        [Inject]
        private IGarvolinGateway GarvolinGateway { get; set; }

        /// <summary>
        /// This property decides whether to render the grid or a progress indicator.
        /// </summary>
        private bool _visible = false;
        /// <summary>
        /// Null until the first gateway call completes. The grid reads its items through ?., so a
        /// null result gives the grid no data instead of throwing.
        /// </summary>
        private PershingAlertDetailBySubscriptionDto _alertDetailBySubscription;
        // Need to create a sort descriptor to store the current order by column.
        private SortDescriptor _listOrder = new SortDescriptor("Timestamp", ListSortDirection.Descending);

        /// <summary>
        /// Sent to the gateway as the only element of the subscription-type filter. Setting it
        /// again re-runs the load in OnParametersSetAsync.
        /// </summary>
        [Parameter]
        public string AlertSubscriptionType { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Emits a style block that paints the grid header, grouping header, selected pager
            // number, toolbar and pager in the configured accent color. It is rendered on every
            // pass, including while the spinner shows.
            builder.OpenElement(0, "style");
            builder.AddMarkupContent(1, "\n    .k-grid-header,\n    .k-grouping-header,\n    .k-pager-numbers .k-link.k-selected {\n        background-color: ");
            builder.AddContent(2, ClientConfiguration.ClientConfiguration.AccentColor);
            builder.AddMarkupContent(3, ";\n        border-color: ");
            builder.AddContent(4, ClientConfiguration.ClientConfiguration.AccentColor);
            builder.AddMarkupContent(5, ";\n    }\n\n    .k-grid-toolbar,\n    .k-grid-pager {\n        background-color: ");
            builder.AddContent(6, ClientConfiguration.ClientConfiguration.AccentColor);
            builder.AddMarkupContent(7, ";\n    }\n    .k-grid a, .k-grid a:hover {\n        text-decoration: underline !important;\n        cursor: pointer;\n    }\n");
            builder.CloseElement();

            if (_visible)
            {
                builder.OpenComponent<TelerikGrid<PershingAlertDetailDto>>(8);
                builder.AddAttribute(9, "Data", _alertDetailBySubscription?.AlertDetailBySubscriptionItems);
                builder.AddAttribute(10, "Pageable", true);
                // With paging on, the grid shows 14 rows per page.
                builder.AddAttribute(11, "PageSize", 14);
                builder.AddAttribute(12, "Sortable", true);
                builder.AddAttribute(13, "Groupable", true);
                builder.AddAttribute(14, "Resizable", true);
                builder.AddAttribute(15, "Reorderable", true);
                builder.AddAttribute(16, "FilterMode", GridFilterMode.FilterMenu);
                builder.AddAttribute(17, "ScrollMode", GridScrollMode.Scrollable);
                // The callback is created with this as its receiver, so Blazor re-renders this
                // component after the handler runs. That rebuilds the header templates with the
                // updated _listOrder.
                builder.AddAttribute(18, "OnStateChanged", EventCallback.Factory.Create<GridStateEventArgs<PershingAlertDetailDto>>(this, args => OnStateChangedHandler(args)));
                builder.AddAttribute(19, "Class", "smallerFont");
                builder.AddAttribute(20, "GridColumns", (RenderFragment)(columnsBuilder =>
                {
                    // No columns are declared when the result or its item list is null or empty.
                    if (_alertDetailBySubscription?.AlertDetailBySubscriptionItems != null && _alertDetailBySubscription.AlertDetailBySubscriptionItems.Any())
                    {
                        columnsBuilder.OpenComponent<GridColumn>(21);
                        columnsBuilder.AddAttribute(22, "Field", "AlertId");
                        columnsBuilder.AddAttribute(23, "HeaderTemplate", CreateHeaderTemplate("Alert Id"));
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(27);
                        columnsBuilder.AddAttribute(28, "Field", "Timestamp");
                        columnsBuilder.AddAttribute(29, "Template", (RenderFragment<object>)(context => cellBuilder =>
                        {
                            var timestamp = ((PershingAlertDetailDto)context).Timestamp;
                            // A value at exactly 00:00:00 is treated as date-only and shown as
                            // MM/dd/yyyy. A value at 15:05:09 shows the date followed by
                            // 03:05:09PM: a 12-hour clock with no space before the AM/PM marker.
                            if (timestamp.Hour == 0 && timestamp.Minute == 0 && timestamp.Second == 0)
                            {
                                cellBuilder.AddContent(30, timestamp.ToString("MM/dd/yyyy"));
                            }
                            else
                            {
                                cellBuilder.AddContent(31, timestamp.ToString("MM/dd/yyyy hh:mm:sstt"));
                            }
                        }));
                        columnsBuilder.AddAttribute(32, "HeaderTemplate", CreateHeaderTemplate("Timestamp"));
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(36);
                        columnsBuilder.AddAttribute(37, "Field", "AccountId");
                        columnsBuilder.AddAttribute(38, "HeaderTemplate", CreateHeaderTemplate("Account Id"));
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(42);
                        columnsBuilder.AddAttribute(43, "Field", "Description");
                        columnsBuilder.AddAttribute(44, "HeaderTemplate", CreateHeaderTemplate("Description"));
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(48);
                        columnsBuilder.AddAttribute(49, "Field", "InvestmentProId");
                        columnsBuilder.AddAttribute(50, "HeaderTemplate", CreateHeaderTemplate("Investment Pro Id"));
                        columnsBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
            else
            {
                // A centered indeterminate spinner takes the grid's place while _visible is false.
                builder.OpenComponent<MudBlazor.MudStack>(54);
                builder.AddAttribute(55, "Justify", MudBlazor.Justify.Center);
                builder.AddAttribute(56, "AlignItems", MudBlazor.AlignItems.Center);
                builder.AddAttribute(57, "ChildContent", (RenderFragment)(stackBuilder =>
                {
                    stackBuilder.OpenComponent<MudBlazor.MudProgressCircular>(58);
                    stackBuilder.AddAttribute(59, "Indeterminate", true);
                    stackBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>Creates the header template of a grid column.</summary>
        /// <param name="displayName">The header text.</param>
        private RenderFragment CreateHeaderTemplate(string displayName)
        {
            // The fragment reads _listOrder when it runs, not when it is created, so each render
            // passes the sort that is current at that moment.
            return headerBuilder =>
            {
                headerBuilder.OpenComponent<AlertDetailsHeaderTemplate>(0);
                headerBuilder.AddAttribute(1, "DisplayName", displayName);
                headerBuilder.AddAttribute(2, "ListOrder", _listOrder);
                headerBuilder.CloseComponent();
            };
        }

        /// <summary>
        /// Runs on first display and again every time a parent sets parameters.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Hiding the grid and calling StateHasChanged before the first await makes the spinner
            // appear at once. This holds for reloads after AlertSubscriptionType changes as well
            // as for the first load.
            _visible = false;
            StateHasChanged();

            // The partner status call is awaited before the details request, and its result is not
            // used.
            await GarvolinGateway.PartnerStatus();
            // Requests details for exactly one subscription type, the current parameter value, and
            // replaces any earlier result.
            _alertDetailBySubscription = await GarvolinGateway.RetrievePershingAlertDetailBySubscription(BIFSSSOType.Pershing.GetDisplayName(), new string[] { AlertSubscriptionType });
            _visible = true;
            StateHasChanged();
        }

        /// <summary>Called when [state changed handler].</summary>
        /// <param name="args">The arguments.</param>
        private void OnStateChangedHandler(GridStateEventArgs<PershingAlertDetailDto> args)
        {
            // Other state changes, such as paging, filtering or grouping, leave _listOrder
            // unchanged.
            if (args.PropertyName == "SortDescriptors")
            {
                // When sorting is cleared, an empty SortDescriptor is stored. If several
                // descriptors are present, only the first is kept; for example, sorting by
                // AccountId then Timestamp leaves AccountId in _listOrder.
                _listOrder = args.GridState.SortDescriptors.Count == 0
                    ? new SortDescriptor()
                    : args.GridState.SortDescriptors.First();
            }
        }
    }
}
