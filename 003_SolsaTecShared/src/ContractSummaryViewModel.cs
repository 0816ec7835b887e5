/*
 * Groups the identifiers, carrier and agent names, line of business and contract type together
 * with the contract's requirements.
 */
using BICRMService.DTO.Cases_Requirements;
using SolsaTec.Shared.OpenApiClients.Policies;

namespace SolsaTec.Shared
{
    /// <summary>
    /// The contract a document upload or documents view is about.
    /// </summary>
    public class ContractSummaryViewModel
    {
        public Guid ContactId { get; set; }
        public Guid ContractId { get; set; }
        public Guid WholesalerId { get; set; }
        public string CarrierName { get; set; }
        public string AgentName { get; set; }
        public string AgentNumber { get; set; }
        public CaseType LineOfBusiness { get; set; }
        public ContractType ContractType { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can enumerate or add to it without a null check
        /// unless they assign null.
        /// </summary>
        public ICollection<ContractRequirement> Requirements { get; set; } = new List<ContractRequirement>();
    }
}
