/*
 * Turns a flat list of tree items, linked by ParentId, into document lists and filters. The tree
 * has a root with Id 1, categories directly under it, subcategories under those and documents as
 * the third level, and nothing deeper is read as a document. ParseDocuments builds the whole view,
 * GetFilterCriteria maps a selected tree item to criteria for its level, and FilterDocuments
 * applies those criteria to the parsed documents, while GetDocumentsByCategory fetches one
 * subcategory's documents directly. The methods keep no state and work only on the lists passed
 * in.
 */
using System.Text.RegularExpressions;
using BrokersFinancialApiGateway.DTO;

namespace SolsaTec.Client.Shared.AldaLor
{
    public static class GentechDocumentService
    {
        public static List<GentechFormDocument> GetDocumentsByCategory(List<GentechFormTreeItemDTO> items, string category, string subcategory)
        {
            var documents = new List<GentechFormDocument>();
            // SingleOrDefault throws if two matching items share this text under the same parent,
            // and a missing category or subcategory yields an empty list rather than an error.
            var categoryItem = items.SingleOrDefault(i => i.ParentId == 1 && i.Text == category);
            if (categoryItem == null) return documents;

            var subCategoryItem = items.SingleOrDefault(i => i.ParentId == categoryItem.Id && i.Text == subcategory);
            if (subCategoryItem == null) return documents;
            // Only direct children of the subcategory become documents, kept in input order;
            // DocumentName drops every character outside A-Z, a-z and 0-9 and appends the
            // lowercased icon, so "Change of Address (v2)" with icon "PDF" becomes
            // "ChangeofAddressv2.pdf".
            documents.AddRange(items.Where(i => i.ParentId == subCategoryItem.Id).Select(document => new GentechFormDocument
            {
                DocumentId = document.GentechId,
                Category = category,
                SubCategory = subcategory,
                Title = document.Text,
                Description = document.Description, 
                DocumentName = Regex.Replace(document.Text, "[^a-zA-Z0-9]", string.Empty) + "." + document.Icon.ToLowerInvariant()
            }));

            return documents;
        }

        public static GentechDocumentFilterCriteria GetFilterCriteria(GentechFormTreeItemDTO item, List<GentechFormTreeItemDTO> items)
        {
            // The root maps to empty criteria, which FilterDocuments treats as no filter.
            if (item.Id == 1) return new GentechDocumentFilterCriteria();
            // Walks each category, then its subcategories, then their documents, returning at the
            // first Id match with the fields for that depth filled in.
            foreach (var cat in items.Where(i => i.ParentId == 1))
            {
                if (item.Id == cat.Id)
                {
                    return new GentechDocumentFilterCriteria { Category = cat.Text };
                }

                foreach (var subCat in items.Where(i => i.ParentId == cat.Id))
                {
                    if (item.Id == subCat.Id)
                    {
                        return new GentechDocumentFilterCriteria { Category = cat.Text, SubCategory = subCat.Text };
                    }

                    foreach (var child in items.Where(i => i.ParentId == subCat.Id))
                    {
                        if (child.Id == item.Id)
                        {
                            return new GentechDocumentFilterCriteria { DocumentTitle = child.Text, Category = cat.Text, SubCategory = subCat.Text };
                        }

                    }

                }
            }
            // Reached when the item is neither the root nor within three levels below it.
            throw new Exception("Unknown Document");
        }

        public static GentechDocumentView ParseDocuments(List<GentechFormTreeItemDTO> items)
        {
            var documents = new List<GentechFormDocument>();
            var categories = new List<GentechDocumentCategory>();

            // Documents from every subcategory are gathered into one flat list in the same pass
            // that builds the category titles.
            foreach (var item in items.Where(i => i.ParentId == 1))
            {
                var category = new GentechDocumentCategory { Title = item.Text };
                var subcategories = new List<GentechDocumentCategory>();

                foreach (var subCategory in items.Where(i => i.ParentId == item.Id))
                {
                    documents.AddRange(items.Where(i => i.ParentId == subCategory.Id).Select(d => new GentechFormDocument
                    {
                        DocumentId = d.GentechId,
                        Category = category.Title,
                        SubCategory = subCategory.Text,
                        Title = d.Text,
                        Description =  d.Description,
                        DocumentName = Regex.Replace(d.Text, "[^a-zA-Z0-9]", string.Empty) + "." + d.Icon.ToLowerInvariant()
                    }).ToList());
                    // Subcategory entries carry only a title; their own SubCategories list stays
                    // empty.
                    subcategories.Add(new GentechDocumentCategory { Title = subCategory.Text });
                }
                category.SubCategories = subcategories;
                categories.Add(category);
            }

            // Documents and top-level categories are sorted by title, but subcategories keep input
            // order.
            return new GentechDocumentView
            {
                Documents = documents.OrderBy(d => d.Title).ToList(),
                Categories = categories.OrderBy(c => c.Title).ToList()
            };
        }

        public static List<GentechFormDocument> FilterDocuments(GentechDocumentFilterCriteria criteria, List<GentechFormDocument> documents)
        {
            // IsNullOrEmpty makes both null and empty string count as no filter for each field.
            var noCategory = string.IsNullOrEmpty(criteria.Category);
            var noSubCategory = string.IsNullOrEmpty(criteria.SubCategory);
            var noDocumentTitle = string.IsNullOrEmpty(criteria.DocumentTitle);

            // With no filter set, every document comes back as a new list sorted by title.
            if (noCategory && noSubCategory && noDocumentTitle) return documents.OrderBy(d => d.Title).ToList();

            var results = documents.AsEnumerable();
            // Each set field narrows the results further, so fields combine as AND; matching is
            // exact and case-sensitive.
            if (!noCategory) results = results.Where(d => d.Category == criteria.Category);
            if (!noSubCategory) results = results.Where(d => d.SubCategory == criteria.SubCategory);
            if (!noDocumentTitle) results = results.Where(d => d.Title == criteria.DocumentTitle);

            return results.OrderBy(d => d.Title).ToList();
        }
    }
}
