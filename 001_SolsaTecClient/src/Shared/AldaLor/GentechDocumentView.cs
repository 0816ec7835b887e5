/*
 * Bundles the category tree and document list that ParseDocuments produces.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    public class GentechDocumentView
    {
        public List<GentechDocumentCategory> Categories { get; set; } = new();
        public List<GentechFormDocument> Documents { get; set; } = new();
    }
}
