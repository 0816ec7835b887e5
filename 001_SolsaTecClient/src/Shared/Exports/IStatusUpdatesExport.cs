using SolsaTec.Shared.OpenApiClients.Policies;

namespace SolsaTec.Client.Shared.Exports;

/// <summary>
/// Excel export of a pending-case status report, one implementation per line of business.
/// </summary>
public interface IStatusUpdatesExport
{
    string DateStampedFileName();
    MemoryStream CreateExcelFile(IReadOnlyList<PendingCase> caseReqList, bool isForAgent);
}
