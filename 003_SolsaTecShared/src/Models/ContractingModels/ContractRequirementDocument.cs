using System.Text.Json.Serialization;

namespace SolsaTec.Shared.Models.ContractingModels
{
    /// <summary>A document of the contract in the document store.</summary>
    public class ContractRequirementDocument : IContractRequirementDocument
    {
        public ContractRequirementDocument()
        {
        }

        public ContractRequirementDocument(string documentTitle, string uploadedBy, string contentType, int documentId, int pageCount, int fileSize, DateTime createdOn)
        {
            DocumentTitle = documentTitle;
            UploadedBy = uploadedBy;
            ContentType = contentType;
            DocumentId = documentId;
            PageCount = pageCount;
            FileSize = fileSize;
            CreatedOn = createdOn;
        }

        public int DocumentId { get; set; }
        public string DocumentTitle { get; set; }
        public string UploadedBy { get; set; }
        public string ContentType { get; set; }
        public int PageCount { get; set; }
        public int FileSize { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    /// <summary>A document uploaded on the portal that the document store has not taken in yet.</summary>
    public class ContractRequirementDocumentCache : IContractRequirementDocument
    {
        public Guid DocumentId { get; set; }
        public string DocumentTitle { get; set; }
        public string UploadedBy { get; set; }
        public string ContentType { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    /// <summary>Both kinds of documents of a contract; the stored ones are read as their interface so the two can be joined.</summary>
    public class GetContractDocumentEndpointResult
    {
        [JsonIgnore]
        public IEnumerable<IContractRequirementDocument> ContractRequirementDocuments => Documents;

        [JsonPropertyName("contractRequirementDocuments")]
        public List<ContractRequirementDocument> Documents { get; set; } = new();

        public List<ContractRequirementDocumentCache> ContractRequirementDocumentCache { get; set; } = new();
    }
}
