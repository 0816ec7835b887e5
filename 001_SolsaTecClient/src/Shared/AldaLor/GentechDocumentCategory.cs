/*
 * Node of the category tree: a title plus nested subcategories.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    public class GentechDocumentCategory
    {
        public string Title { get; set; }
        public List<GentechDocumentCategory> SubCategories { get; set; } = new();
    }
}
