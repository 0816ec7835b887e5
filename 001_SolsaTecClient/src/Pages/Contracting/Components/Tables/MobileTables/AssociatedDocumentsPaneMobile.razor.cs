/*
 * Renders the mobile document pane by hand with a render tree builder, reading its state and
 * handlers from the base class. Each render takes one of three branches: an error message, a full
 * loading indicator, or the document grid with a preview modal. While a view or download is
 * running, a spinner is added above the grid. The grid is given the sorted documents, a header
 * built from a fixed title list, and a row fragment of four labelled cells per document. A style
 * block follows the pane in every branch.
 */
using SolsaTec.Client.Interop;
using SolsaTec.Client.Pages.Contracting.Components.Tables.BaseTableCodeBehind;
using SolsaTec.Client.Shared.Errors;
using SolsaTec.Shared;
using SolsaTec.Shared.Client.Http.Exceptions;
using SolsaTec.Shared.Components.Buttons;
using SolsaTec.Shared.Components.DocumentPreviewDialog;
using SolsaTec.Shared.Components.General;
using SolsaTec.Shared.Components.Grids;
using SolsaTec.Shared.Components.Modals;
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace SolsaTec.Client.Pages.Contracting.Components.Tables.MobileTables;

[Authorize]
public class AssociatedDocumentsPaneMobile: AssociatedDocumentPaneBase {
    [Inject]
    private IToastService NotificationService { get; set; }
    [Inject]
    private IFileHelper FileHelper { get; set; }
    [Inject]
    private HttpClient HttpClient { get; set; }
    [Inject]
    private IDialogService DialogService { get; set; }
    [Inject]
    private SolsaTec.Shared.Services.IClientConfigurationService ClientConfiguration { get; set; }

    /// <summary>
    /// Shown only in the error branch, passed to ErrorDisplay as its ErrorMessage.
    /// </summary>
    private const string LoadErrorMessage = "We are currently unable to display the Associated Document(s). Please refresh the page or try again later.";

    /// <summary>
    /// SVG markup handed unchanged to MudIconButton's Icon parameter, so it must stay valid SVG
    /// inner content.
    /// </summary>
    private const string ViewIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 6.5c3.79 0 7.17 2.13 8.82 5.5-1.65 3.37-5.02 5.5-8.82 5.5S4.83 15.37 3.18 12C4.83 8.63 8.21 6.5 12 6.5m0-2C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zm0 5c1.38 0 2.5 1.12 2.5 2.5s-1.12 2.5-2.5 2.5-2.5-1.12-2.5-2.5 1.12-2.5 2.5-2.5m0-2c-2.48 0-4.5 2.02-4.5 4.5s2.02 4.5 4.5 4.5 4.5-2.02 4.5-4.5-2.02-4.5-4.5-4.5z\"/>";

    private const string DownloadIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M18,15v3H6v-3H4v3c0,1.1,0.9,2,2,2h12c1.1,0,2-0.9,2-2v-3H18z M17,11l-1.41-1.41L13,12.17V4h-2v8.17L8.41,9.59L7,11l5,5 L17,11z\"/></g>";

    /// <summary>
    /// The .mud-xs-table rules turn each row into a vertical column capped at 93vw, which stacks
    /// the cells on narrow screens.
    /// </summary>
    private const string StyleMarkup = "<style>\n\n    .Padding-Modification\n    {\n        padding: 0 16px;\n    }\n\n    .text-right-align{\n        text-align: end;\n        text-wrap: pretty;\n        overflow: hidden;\n        text-overflow: ellipsis;\n    }\n\n    .mud-xs-table .mud-table-row{\n        max-width: 93vw;\n        display: flex;\n        flex-direction: column;\n    }\n\n    .mud-xs-table .mud-table-row .mud-table-cell{\n        justify-content: space-between;\n        align-items: center;\n    }\n    \n</style>";

    /// <summary>
    /// Headers and cells line up only by position, so this order must match the order of the
    /// AddCell calls in BuildRow.
    /// </summary>
    private static readonly string[] ColumnTitles = { "Document Title", "Uploaded By", "Created On", "Document Actions" };

    /// <summary>
    /// Sequence numbers are fixed literals rising through the method so the diff can match frames
    /// between renders. Each nested fragment lambda starts again at 0 because it builds its own
    /// frame list.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "associatedDocuments");
        // Error is tested before Loading, so if both flags are set only the error message shows.
        if (ErrorOccurred) {
            builder.OpenComponent<ErrorDisplay>(2);
            builder.AddAttribute(3, "ErrorMessage", LoadErrorMessage);
            builder.CloseComponent();
        } else if (Loading) {
            builder.OpenComponent<BusinesBuilderLoadingIndicator>(4);
            builder.CloseComponent();
        } else {
            // This spinner is rendered alongside the grid, not instead of it, so the list stays
            // visible during a view or download.
            if (LoadingDownload || LoadingView) {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "loading-dial");
                builder.OpenComponent<MudProgressCircular>(7);
                builder.AddAttribute(8, "Class", "ms-n1");
                builder.AddAttribute(9, "Size", Size.Large);
                builder.AddAttribute(10, "Indeterminate", true);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(11, "div");

            builder.OpenComponent<BusinessBuilderGrid<IContractRequirementDocument>>(12);
            // DefaultSort runs on every render, so the row order is recomputed each time the
            // component re-renders.
            builder.AddAttribute(13, "Items", DefaultSort(AssociatedDocuments));
            builder.AddAttribute(14, "Header", (RenderFragment)BuildHeader);
            // Adapts BuildRow to the RenderFragment<T> shape: given a document, it returns a
            // fragment that writes that document's row.
            builder.AddAttribute(15, "Rows", (RenderFragment<IContractRequirementDocument>)(document => rowBuilder => BuildRow(rowBuilder, document)));
            builder.CloseComponent();

            builder.OpenComponent<BusinessBuilderModal>(16);
            // The modal is always in the tree. Visible decides whether it shows, and DataUrl and
            // DocumentTitle fill its content.
            builder.AddAttribute(17, "IsVisible", Visible);
            builder.AddAttribute(18, "OnClosedClicked", EventCallback.Factory.Create(this, OnClosedClicked));
            builder.AddAttribute(19, "Title", (RenderFragment)(titleBuilder => {
                titleBuilder.OpenComponent<DocumentPreviewTitleContent>(0);
                titleBuilder.AddAttribute(1, "DocumentTitle", DocumentTitle);
                titleBuilder.CloseComponent();
            }));
            builder.AddAttribute(20, "Dialog", (RenderFragment)(dialogBuilder => {
                dialogBuilder.OpenComponent<DocumentPreviewDialogContent>(0);
                dialogBuilder.AddAttribute(1, "DataUrl", DataUrl);
                dialogBuilder.AddAttribute(2, "DocumentTitle", DocumentTitle);
                dialogBuilder.CloseComponent();
            }));
            builder.AddAttribute(21, "Footer", (RenderFragment)(footerBuilder => {
                footerBuilder.OpenComponent<BusinessBuilderActionButton>(0);
                footerBuilder.AddAttribute(1, "Text", "DOWNLOAD");
                footerBuilder.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, () => Download()));
                // Ties the footer button's processing state to LoadingDownload, the same flag that
                // shows the overlay spinner.
                footerBuilder.AddAttribute(3, "Processing", LoadingDownload);
                footerBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
        builder.CloseElement();
        // Added after the outer div closes, so the styles are emitted in the error, loading and
        // loaded states alike.
        builder.AddMarkupContent(22, StyleMarkup);
    }

    /// <summary>
    /// Reusing sequence numbers 0 and 1 on every loop pass is allowed because each pass comes from
    /// the same source lines. Each lambda captures its own title, since a foreach variable is new
    /// on every iteration.
    /// </summary>
    private static void BuildHeader(RenderTreeBuilder builder) {
        foreach (var title in ColumnTitles) {
            builder.OpenComponent<BusinessBuilderTh>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(0, title)));
            builder.CloseComponent();
        }
    }

    private void BuildRow(RenderTreeBuilder builder, IContractRequirementDocument document) {
        AddCell(builder, "Document Title", content => {
            content.OpenElement(0, "span");
            content.AddAttribute(1, "class", "text-right-align");
            content.AddContent(2, document.DocumentTitle);
            content.CloseElement();
        });
        AddCell(builder, "Uploaded By", content => content.AddContent(0, document.UploadedBy));
        // Month and day are not zero-padded, so month 3, day 7 prints as 3/7 followed by the
        // four-digit year. The slash is replaced by the current culture's date separator.
        AddCell(builder, "Created On", content => content.AddContent(0, document.CreatedOn.ToString("M/d/yyyy")));
        AddCell(builder, "Document Actions", content => {
            // Each lambda captures this row's document, so the buttons act only on their own row.
            AddActionButton(content, "View", "viewDocumentButton", ViewIcon, () => ViewDocument(document));
            AddActionButton(content, "Download", "downloadDocumentButton", DownloadIcon, () => DownloadDocument(document));
        });
    }

    private static void AddCell(RenderTreeBuilder builder, string columnHeader, RenderFragment content) {
        builder.OpenComponent<BusinessBuilderTd>(0);
        builder.AddAttribute(1, "ColumnHeader", columnHeader);
        builder.AddAttribute(2, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps the Func&lt;Task&gt; in an EventCallback&lt;MouseEventArgs&gt; that ignores the mouse
    /// arguments. Because this component is the receiver, it re-renders after the handler finishes,
    /// which picks up any loading flags the handler changed.
    /// </summary>
    private void AddActionButton(RenderTreeBuilder builder, string tooltip, string id, string icon, Func<Task> onClick) {
        builder.OpenComponent<MudTooltip>(0);
        builder.AddAttribute(1, "Text", tooltip);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(buttonBuilder => {
            buttonBuilder.OpenComponent<MudIconButton>(0);
            buttonBuilder.AddAttribute(1, "id", id);
            // A button is disabled when the client configuration reports a demo tenant or when
            // Disabled is true. Either condition alone is enough.
            buttonBuilder.AddAttribute(2, "Disabled", ClientConfiguration.ClientConfiguration.IsDemo() || Disabled);
            buttonBuilder.AddAttribute(3, "Icon", icon);
            buttonBuilder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            buttonBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
