/*
 * One document entry, flattened with its category and subcategory titles and a file name built
 * from title and icon.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    public class GentechFormDocument
    {
        public int DocumentId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; } 
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string DocumentName { get; set; }
    }
}
