/*
 * Builds a date-stamped file name and an Excel stream from in-progress, active and inactive
 * contract lists, with an agent flag.
 */
using SolsaTec.Shared.Models.ContractingModels;

namespace SolsaTec.Client.Shared.Exports
{
    public interface IContractingListExport
    {
        string DateStampedFileName();
        Task<MemoryStream> CreateExcelFileAsync(List<ContractStatus> contractListInProgress, List<ContractStatus> contractListActive, List<ContractStatus> contractListInactive, bool isForAgent);
    }
}
