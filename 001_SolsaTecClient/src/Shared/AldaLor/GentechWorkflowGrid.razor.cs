/*
 * Loads workflow tickets for the WorkflowStatus parameter once, when the component initialises,
 * and shows them in a pageable, sortable, groupable Telerik grid; until the load finishes it shows
 * the Message text instead. RenderColumns builds the columns through AddColumn, which looks up
 * each header title in _gridColumns and attaches a SortHeader built by RenderSortHeader.
 * OnStateChangedHandler copies the grid's sort into _listOrder, and that field decides which
 * header gets a CurrentDirection on the next render. Expanding a row renders DetailTemplate, which
 * lays out contact fields and details in GridDetailCard components.
 */
using SolsaTec.Client.Services.Interfaces;
using SolsaTec.Client.Shared.Cards;
using SolsaTec.Client.Shared.Grids;
using SolsaTec.Shared.Services;
using BrokersFinancialApiGateway.DTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace SolsaTec.Client.Shared.AldaLor
{
    [Authorize]
    public class GentechWorkflowGrid : ComponentBase
    {
        [Inject]
        private IGentechApiService _gentechApiService { get; set; }

        [Inject]
        private IClientConfigurationService _clientConfiguration { get; set; }

        [Inject]
        private IConfiguration _configuration { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }

        /// <summary>
        /// Rendered in a paragraph whenever Visible is false; nothing in this class changes the
        /// text.
        /// </summary>
        private string Message { get; set; } = "Loading...";
        private TelerikGrid<GentechWorkflowRetrieveTicketDTO> _ticketsGridReference;
        [Parameter]
        public string WorkflowStatus { get; set; }

        #region Private variables
        /// <summary>
        /// Maps DTO member names to header titles; AddColumn and RenderSortHeader index it by
        /// field, so every field passed to AddColumn must be a key here or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<string, string> _gridColumns = new Dictionary<string, string>()
        {
            {nameof(GentechWorkflowRetrieveTicketDTO.id), "Id"},
            {nameof(GentechWorkflowRetrieveTicketDTO.workgroup), "Workgroup"},
            {nameof(GentechWorkflowRetrieveTicketDTO.tickettype), "Ticket Type"},
            {nameof(GentechWorkflowRetrieveTicketDTO.opened), "Opened"},
            {nameof(GentechWorkflowRetrieveTicketDTO.closed), "Closed"},
            {nameof(GentechWorkflowRetrieveTicketDTO.custodianAccount), "Custodian Account"},
            {nameof(GentechWorkflowRetrieveTicketDTO.priority), "Priority"}
        };
        /// <summary>
        /// Stays false until the tickets have loaded, which switches the render from the Message
        /// paragraph to the grid.
        /// </summary>
        private bool Visible { get; set; }
        private List<GentechWorkflowRetrieveTicketDTO> Tickets { get; set; }
        /// <summary>
        /// Sort state that the headers reflect; it starts as Opened descending and is replaced only
        /// when the grid reports a sort change.
        /// </summary>
        private SortDescriptor _listOrder = new SortDescriptor(nameof(GentechWorkflowRetrieveTicketDTO.opened), ListSortDirection.Descending);
        #endregion
        protected override async Task OnInitializedAsync()
        {
            // Blazor renders once while this await is pending, so the Loading text is what users
            // see first; a second render follows when the method completes.
            Tickets = await _gentechApiService.RetrieveWorkflowTickets(WorkflowStatus);
            Visible = true;
        }

        private void OnStateChangedHandler(GridStateEventArgs<GentechWorkflowRetrieveTicketDTO> args)
        {           
            // Only sort changes are tracked; paging, grouping, filtering and other state changes
            // leave _listOrder alone. When the sort is cleared, the empty SortDescriptor has no
            // Member, so no header matches and none gets a direction. When several sorts exist,
            // only the first counts.
            if (args.PropertyName == nameof(args.GridState.SortDescriptors))
            {
                // store the new sort order in the component state
                _listOrder = args.GridState.SortDescriptors.Count == 0 ? new SortDescriptor() : args.GridState.SortDescriptors.First();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The accent colour is written into the CSS text three times, so header, grouping bar,
            // selected pager number, toolbar and pager all share the client's colour.
            var accentColor = _clientConfiguration.ClientConfiguration.AccentColor;

            // The style block is emitted on every render, even while the grid is hidden; its rules
            // are scoped to the gentechworkflowgrid class set on the wrapper div below.
            builder.OpenElement(0, "style");
            builder.AddAttribute(1, "type", "text/css");
            builder.AddMarkupContent(2, "\n    .gentechworkflowgrid .k-grid-header,\n    .gentechworkflowgrid .k-grouping-header,\n    .gentechworkflowgrid .k-pager-numbers .k-link.k-selected {\n        background-color: ");
            builder.AddContent(3, accentColor);
            builder.AddMarkupContent(4, ";\n        border-color: ");
            builder.AddContent(5, accentColor);
            builder.AddMarkupContent(6, ";\n    }\n\n    .gentechworkflowgrid .k-grid-toolbar,\n    .gentechworkflowgrid .k-grid-pager {\n        background-color: ");
            builder.AddContent(7, accentColor);
            builder.AddMarkupContent(8, ";\n    }\n    .gentechworkflowgrid .k-grid a,\n    .gentechworkflowgrid .k-grid a:hover {\n        text-decoration: underline !important;\n        cursor: pointer;\n    }\n");
            builder.CloseElement();

            if (Visible)
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "gentechworkflowgrid");
                builder.OpenComponent<TelerikGrid<GentechWorkflowRetrieveTicketDTO>>(11);
                builder.AddAttribute(12, "Data", Tickets);
                builder.AddAttribute(13, "Pageable", true);
                // Fourteen rows per page, so for example 30 tickets give three pages of 14, 14 and
                // 2.
                builder.AddAttribute(14, "PageSize", 14);
                builder.AddAttribute(15, "Sortable", true);
                builder.AddAttribute(16, "Resizable", true);
                builder.AddAttribute(17, "Reorderable", true);
                builder.AddAttribute(18, "Groupable", true);
                builder.AddAttribute(19, "FilterMode", GridFilterMode.FilterMenu);
                builder.AddAttribute(20, "ScrollMode", GridScrollMode.Scrollable);
                // The callback is created with this component as receiver, so after
                // OnStateChangedHandler runs the component re-renders and the headers pick up the
                // new _listOrder.
                builder.AddAttribute(21, "OnStateChanged", EventCallback.Factory.Create<GridStateEventArgs<GentechWorkflowRetrieveTicketDTO>>(this, OnStateChangedHandler));
                builder.AddAttribute(22, "Class", "smallerFont");
                builder.AddAttribute(23, "GridColumns", (RenderFragment)RenderColumns);
                builder.AddAttribute(24, "DetailTemplate", DetailTemplate);
                builder.AddComponentReferenceCapture(25, grid => _ticketsGridReference = (TelerikGrid<GentechWorkflowRetrieveTicketDTO>)grid);
                builder.CloseComponent();
                builder.CloseElement();
                // Returning here keeps the Message paragraph out of the output once the grid is
                // shown.
                return;
            }

            builder.OpenElement(26, "p");
            builder.AddContent(27, Message);
            builder.CloseElement();
        }

        /// <summary>
        /// Each column gets its own sequence number, and AddColumn wraps it in a region. Closed has
        /// a title in _gridColumns but is not rendered here.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, 0, nameof(GentechWorkflowRetrieveTicketDTO.id));
            AddColumn(builder, 1, nameof(GentechWorkflowRetrieveTicketDTO.workgroup));
            AddColumn(builder, 2, nameof(GentechWorkflowRetrieveTicketDTO.tickettype));
            // The format renders the date as two-digit month, two-digit day and four-digit year,
            // separated by slashes.
            AddColumn(builder, 3, nameof(GentechWorkflowRetrieveTicketDTO.opened), displayFormat: "{0:MM/dd/yyyy}");
            AddColumn(builder, 4, nameof(GentechWorkflowRetrieveTicketDTO.custodianAccount), template: CustodianAccountTemplate);
            AddColumn(builder, 5, nameof(GentechWorkflowRetrieveTicketDTO.priority));
        }

        private void AddColumn(RenderTreeBuilder builder, int sequence, string field, string displayFormat = null, RenderFragment<object> template = null)
        {
            // The region gives each column its own sequence-number space, so the inner numbers 0
            // to 5 can repeat across columns without clashing in the diff.
            builder.OpenRegion(sequence);
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Field", field);
            builder.AddAttribute(2, "Title", _gridColumns[field]);
            if (displayFormat != null)
            {
                // The optional attributes keep fixed sequence numbers even when they are skipped,
                // so the renderer still matches frames correctly between renders.
                builder.AddAttribute(3, "DisplayFormat", displayFormat);
            }
            if (template != null)
            {
                builder.AddAttribute(4, "Template", template);
            }
            // The header fragment is rebuilt on every render of the columns, so it reads
            // _listOrder as it is at that moment.
            builder.AddAttribute(5, "HeaderTemplate", RenderSortHeader(field));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private RenderFragment RenderSortHeader(string field) => builder =>
        {
            // The two branches use different sequence numbers, so the renderer treats a switch
            // between sorted and unsorted as a different component. It replaces the SortHeader
            // rather than updating it, and no stale CurrentDirection is kept.
            if (_listOrder.Member == field)
            {
                builder.OpenComponent<SortHeader>(0);
                builder.AddAttribute(1, "Text", _gridColumns[field]);
                builder.AddAttribute(2, "CurrentDirection", (ListSortDirection?)_listOrder.SortDirection);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<SortHeader>(3);
                builder.AddAttribute(4, "Text", _gridColumns[field]);
                builder.CloseComponent();
            }
        };

        /// <summary>
        /// The grid passes the row as object; the cast recovers the ticket, and each custodian
        /// account's full name is followed by a line break, giving one name per line in the cell.
        /// </summary>
        private static RenderFragment<object> CustodianAccountTemplate => context => builder =>
        {
            foreach (GentechWorkflowCustodianAccountDTO account in (context as GentechWorkflowRetrieveTicketDTO)?.custodianaccountDto)
            {
                builder.AddContent(0, account.full_name);
                builder.AddMarkupContent(1, "<br>");
            }
        };

        /// <summary>
        /// Renders the expanded area of a row: a first row with three cards for phone, extension
        /// and email, then a second row holding only the details card.
        /// </summary>
        private RenderFragment<GentechWorkflowRetrieveTicketDTO> DetailTemplate => ticket => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid smallerFont");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row pb-1");
            AddDetailCard(builder, 4, "Phone", ticket.phone);
            AddDetailCard(builder, 5, "Ext", ticket.ext);
            AddDetailCard(builder, 6, "Email", ticket.email);
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row pb-1");
            AddDetailCard(builder, 9, "Details", ticket.details);
            builder.CloseElement();

            builder.CloseElement();
        };

        /// <summary>
        /// Wraps one titled GridDetailCard in a Bootstrap col div, so cards on the same row share
        /// its width equally. The region isolates the inner sequence numbers for each call.
        /// </summary>
        private static void AddDetailCard(RenderTreeBuilder builder, int sequence, string title, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.OpenComponent<GridDetailCard>(2);
            builder.AddAttribute(3, "Title", title);
            // The value is passed as object, so the card body shows its text form.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, value)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
 }
