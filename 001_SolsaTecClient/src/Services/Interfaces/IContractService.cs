/*
 * Contract attachment calls keyed by contract id: list attachments, preview one page, download
 * with a progress callback, and build the upload address.
 */
using SolsaTec.Shared;

namespace SolsaTec.Client.Services.Interfaces;

public interface IContractService
{
    Task<IReadOnlyList<AttachmentInfo>> ListAttachments(Guid contractId);
    Task<DocumentFileInfo> GetAttachmentPagePreview(Guid contractId, int documentId, int pageNumber);
    Task<DocumentFileInfo> DownloadAttachment(Guid contractId, int documentId, Func<int, Task> progressCallback);
    string GetAttachmentUploadUrl(Guid contractId);
}
