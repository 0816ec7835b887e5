/*
 * Declares adding requirement comments, changing a requirement's SureLc, upline and commission
 * level, and downloading a contracting document by id and file id type.
 */
using SolsaTec.Shared.Enums.ContractingEnums;
using SolsaTec.Shared.Models.ContractingModels;

namespace SolsaTec.Client.Services;

public interface IContractingService
{
    Task<ContractRequirementComment> AddRequirementCommentAsync(Guid contractId, ContractRequirementComment comment);
    Task UpdateRequirementSureLcAsync(Guid contractId, Guid requirementId);
    Task UpdateRequirementUplineAsync(Guid contractId, Guid requirementId, string upline);
    Task UpdateRequirementLevelAsync(Guid contractId, Guid requirementId, Guid contractDetailId, Guid levelId, string levelName);
    Task<ContractingDocument> GetDocumentAsync(Guid id, FileIdType type);
}
