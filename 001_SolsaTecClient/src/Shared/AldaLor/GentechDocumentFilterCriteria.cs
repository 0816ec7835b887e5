/*
 * Optional category, subcategory and title filters; empty fields mean no filter.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    public class GentechDocumentFilterCriteria
    {
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string DocumentTitle { get; set; }
    }
}
