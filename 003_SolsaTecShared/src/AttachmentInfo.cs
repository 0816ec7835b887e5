namespace SolsaTec.Shared
{
    /// <summary>
    /// A document attached to a case or contract, as the policy and contract APIs list it.
    /// </summary>
    public class AttachmentInfo
    {
        public int DocumentId { get; set; }
        public string Title { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public int TotalPages { get; set; }
    }

    /// <summary>
    /// The bytes of a downloaded document or page preview with their MIME type and file name.
    /// </summary>
    public class DocumentFileInfo(byte[] bytes, string contentType, string fileName)
    {
        public byte[] Data { get; } = bytes;
        public string MimeType { get; } = contentType;
        public string FileName { get; } = fileName;
    }
}
