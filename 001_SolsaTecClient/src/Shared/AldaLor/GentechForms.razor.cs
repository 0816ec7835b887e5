/*
 * Serves the /documents page, which loads the document tree once, shows the documents as a list
 * beside a category filter, and narrows the list when a filter node is chosen. OnInitializedAsync
 * fetches the flat tree items from IGentechApiService, turns them into a GentechDocumentView
 * through GentechDocumentService.ParseDocuments, and at first shows every parsed document. The
 * same raw items go to GentechDocumentCategoryFilter, whose callback runs SetFilter. Each listed
 * GentechDocument gets GetDocumentUrl so it can build its link through the API service.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace SolsaTec.Client.Shared.AldaLor;

[Authorize]
[Route("/documents")]
public class GentechForms : ComponentBase
{
    [Inject]
    private IGentechApiService GentechApiService { get; set; }

    /// <summary>
    /// Parsed view of all documents, kept so that each filter is applied to the full set rather
    /// than to the previous result.
    /// </summary>
    private GentechDocumentView DocumentView { get; set; }
    private List<GentechFormDocument> FilteredDocuments { get; set; }
    /// <summary>
    /// Set only after loading finishes; until then the authorized branch renders nothing.
    /// </summary>
    private bool _isVisible;
    private List <GentechFormTreeItemDTO> _items;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            // The guard keeps the list and the filter from rendering while FilteredDocuments and
            // _items are still null. The foreach here and the filter's own initialization both
            // enumerate these collections.
            if (_isVisible)
            {
                content.OpenElement(2, "div");
                content.AddAttribute(3, "class", "container-fluid");
                content.OpenElement(4, "div");
                content.AddAttribute(5, "class", "row");

                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", "col-sm-8");
                content.OpenComponent<MudStack>(8);
                content.AddAttribute(9, "Class", "col-sm-7");
                content.AddAttribute(10, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudText>(11);
                    stack.AddAttribute(12, "Typo", Typo.h5);
                    stack.AddAttribute(13, "Style", "font-size: 1.75rem; font-weight: bold;");
                    stack.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, "Documents")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudStack>(17);
                    stack.AddAttribute(18, "ChildContent", (RenderFragment)(list =>
                    {
                        foreach (var document in FilteredDocuments)
                        {
                            list.OpenComponent<GentechDocument>(19);
                            list.AddAttribute(20, "Item", document);
                            // Each document receives the method as a delegate, so building the URL
                            // stays with the API service.
                            list.AddAttribute(21, "GetDocumentUrlFunction", (Func<int, bool, Task<string>>)GetDocumentUrl);
                            list.AddAttribute(22, "Width", "28rem");
                            list.CloseComponent();
                        }
                    }));
                    stack.CloseComponent();
                }));
                content.CloseComponent();
                content.CloseElement();

                content.OpenElement(24, "div");
                content.AddAttribute(25, "class", "col-sm-4");
                // The filter gets the raw tree items, not the parsed documents, because it builds
                // its tree from their ParentId links.
                content.OpenComponent<GentechDocumentCategoryFilter>(26);
                content.AddAttribute(27, "Documents", _items);
                content.AddAttribute(28, "SetFilterValues",
                    EventCallback.Factory.Create<GentechDocumentFilterCriteria>(this, SetFilter));
                content.CloseComponent();
                content.CloseElement();

                content.CloseElement();
                content.CloseElement();
            }
        }));
        // Rendered instead of the page content when AuthorizeView finds the user not authorized.
        builder.AddAttribute(29, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => content =>
            content.AddMarkupContent(30, "<p>I'm sorry, I can't display anything until you log in</p>")));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        _items = await GentechApiService.RetrieveForm();

        DocumentView = GentechDocumentService.ParseDocuments(_items);
        FilteredDocuments = DocumentView.Documents;

        _isVisible = true;
    }

    /// <summary>
    /// Filters from DocumentView.Documents every time, so choosing a new node replaces the previous
    /// filter instead of narrowing it further. It then re-renders to show the new list.
    /// </summary>
    private void SetFilter(GentechDocumentFilterCriteria criteria)
    {
        FilteredDocuments = GentechDocumentService.FilterDocuments(criteria, DocumentView.Documents);

        StateHasChanged();
    }

    /// <summary>
    /// Passes the document id and the download flag straight to BuildDocumentUrl and returns its
    /// task unchanged.
    /// </summary>
    private Task<string> GetDocumentUrl(int documentId, bool download)
    {
        return GentechApiService.BuildDocumentUrl(documentId, download);
    }
}
