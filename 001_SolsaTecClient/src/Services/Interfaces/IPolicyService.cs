/*
 * The same attachment calls as IContractService, keyed by case id: list, page preview, download
 * with a progress callback, and upload address.
 */
using SolsaTec.Shared;

namespace SolsaTec.Client.Services.Interfaces;

public interface IPolicyService
{
    Task<IReadOnlyList<AttachmentInfo>> ListAttachments(Guid caseId);
    Task<DocumentFileInfo> GetAttachmentPagePreview(Guid caseId, int documentId, int pageNumber);
    Task<DocumentFileInfo> DownloadAttachment(Guid caseId, int documentId, Func<int, Task> progressCallback);
    string GetAttachmentUploadUrl(Guid caseId);
}
