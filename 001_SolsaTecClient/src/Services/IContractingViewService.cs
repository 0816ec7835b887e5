/*
 * Declares contract status reads scoped to a wholesaler: lists for the wholesaler, subshop and
 * agent views, one contract's detail, and that contract's commission levels and requirement
 * documents. Every method takes a wholesaler id.
 */
using SolsaTec.Shared.Models.ContractingModels;

namespace SolsaTec.Client.Services;

public interface IContractingViewService
{
    Task<List<ContractStatus>> ListContractStatusForWholesaler(Guid wholesalerId);
    Task<List<ContractStatus>> ListContractStatusForSubshop(Guid wholesalerId);
    Task<List<ContractStatus>> ListContractStatusForAgent(Guid wholesalerId);
    Task<ContractStatus> GetContractDetail(Guid wholesalerId, Guid contractDetailId);
    Task<List<ContractCommissionLevel>> GetContractCommissionLevels(Guid wholesalerId, Guid contractDetailId);
    Task<ICollection<IContractRequirementDocument>> GetContractDocuments(Guid wholesalerId, Guid contractDetailId);
}
