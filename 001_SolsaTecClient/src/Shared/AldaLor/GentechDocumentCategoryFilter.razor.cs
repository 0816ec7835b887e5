/*
 * Shows the flat list of document tree items as a single-select Telerik tree and reports the
 * chosen node to the parent as filter criteria. The tree builds its hierarchy from each item's
 * ParentId. Selecting a node sends it, together with the whole list, to
 * GentechDocumentService.GetFilterCriteria, and the result goes out through the SetFilterValues
 * callback. Expansion state lives in _expandedItems, which is seeded on initialization and
 * replaced whenever the user expands or collapses a node.
 */
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace SolsaTec.Client.Shared.AldaLor;

[Authorize]
public class GentechDocumentCategoryFilter : ComponentBase
{
    [Parameter]
    public List<GentechFormTreeItemDTO> Documents { get; set; }

    [Parameter]
    public EventCallback<GentechDocumentFilterCriteria> SetFilterValues { get; set; }

    /// <summary>
    /// Holds the currently expanded tree items; it is typed as object because the tree view reports
    /// expansion as IEnumerable&lt;object&gt;.
    /// </summary>
    private IEnumerable<object> _expandedItems = new List<GentechFormTreeItemDTO>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "gentech-document-category-filter");
        builder.AddMarkupContent(2, "<h5>Filter Results</h5>");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "gentech-document-category-filter-tree");

        builder.OpenComponent<TelerikTreeView>(5);
        builder.AddAttribute(6, "Data", (IEnumerable<object>)Documents);
        builder.AddAttribute(7, "SelectionMode", TreeViewSelectionMode.Single);
        // With single selection, the first selected entry is the clicked node, and it is cast back
        // to the DTO type before the criteria lookup.
        builder.AddAttribute(8, "SelectedItemsChanged",
            EventCallback.Factory.Create<IEnumerable<object>>(this,
                selected => SetFilter((GentechFormTreeItemDTO)selected.First())));
        builder.AddAttribute(9, "ExpandedItems", _expandedItems);
        // Writing the reported set back into _expandedItems keeps the user's expansion when the
        // component renders again, because ExpandedItems is read from this field on every render.
        builder.AddAttribute(10, "ExpandedItemsChanged",
            EventCallback.Factory.Create<IEnumerable<object>>(this,
                expanded => _expandedItems = expanded));
        // The binding nests each item under the item whose Id matches its ParentId, so Documents
        // can stay a flat list.
        builder.AddAttribute(11, "TreeViewBindings", (RenderFragment)(bindings =>
        {
            bindings.OpenComponent<TreeViewBinding>(12);
            bindings.AddAttribute(13, "ParentIdField", "ParentId");
            bindings.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(15,
            "<style>\n" +
            "    .gentech-document-category-filter{\n" +
            "        border: 1px solid;\n" +
            "        border-radius: 4px;\n" +
            "    }\n" +
            "    .gentech-document-category-filter h5 {\n" +
            "        margin-left: 10px;\n" +
            "        margin-top:  5px;\n" +
            "    }\n" +
            "    .gentech-document-category-filter-tree {\n" +
            "        margin-left: 10px;\n" +
            "    }\n" +
            "</style>");
    }

    private async Task SetFilter(string category, string subcategory, string documentTitle)
    {
        await SetFilterValues.InvokeAsync(
            new GentechDocumentFilterCriteria
            {
                Category = category,
                SubCategory = subcategory,
                DocumentTitle = documentTitle
            });
    }

    private async Task SetFilter(GentechFormTreeItemDTO item)
    {
        var criteria = GentechDocumentService.GetFilterCriteria(item, Documents);

        await SetFilterValues.InvokeAsync(criteria);
    }

    protected override async Task OnInitializedAsync()
    {
        // Opens the first two levels below the root item with Id 1, and Documents must already be
        // set when this runs. Example: a root 1, categories 2 and 3 (parent 1), subcategories 4
        // (parent 2) and 5 (parent 3), and a document 6 (parent 4) give expanded items 1, 2, 3, 4
        // and 5, so document 6 is visible under the open node 4.
        var categoryIds = Documents.Where(d => d.ParentId == 1).Select(d => d.Id).ToList();

        _expandedItems = Documents.Where(d => d.Id == 1 || d.ParentId == 1 || categoryIds.Any(id => id == d.ParentId)).ToList();
    }
}
