namespace SolsaTec.Shared;

// Attachment records of the policy and contract APIs (PolicyService, ContractService); their users import SolsaTec.Shared.
public class AttachmentInfo
{
    public int DocumentId { get; set; }
    public string Title { get; set; }
    public string CreatedBy { get; set; }
    public DateTime CreatedOn { get; set; }
    public int TotalPages { get; set; }
}

public class DocumentFileInfo
{
    public DocumentFileInfo(byte[] bytes, string contentType, string fileName)
    {
        Data = bytes;
        MimeType = contentType;
        FileName = fileName;
    }

    public byte[] Data { get; }
    public string MimeType { get; }
    public string FileName { get; }
}
