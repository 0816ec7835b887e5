// DTOs of the Policy API (NSwag-generated in the original); members are those the callers use.
// The KPI result types are this client's own copies; the dashboards use BIPolicy.DTO.Models instead.
namespace SolsaTec.Shared.OpenApiClients.Policies
{
    /// <summary>
    /// This primary-constructor subclass passes the message, status code and response body straight
    /// to ApiException. Callers can catch Policy API failures by this type and still read the base
    /// members.
    /// </summary>
    public class PolicyApiException(string message, int statusCode, string response) : ApiException(message, statusCode, response);

    public class PolicyInputFilterDTO { }
    public class ActiveContract { }
    public class UniqueProducingAgents { }
    public class AverageDaysToIssue { }
    public class AverageCaseSize { }
    public class TopProducts { }
    public class TopProducers { }
    public class SubmittedPremium { }
    public class IssuedPremium { }
    public class PendingPremium { }
    public class PendingCount { }
    public class Anniversary { }
    public class CountByCarrier { }

    /// <summary>
    /// The money and date fields are nullable and may be null. The two requirement collections
    /// start as empty lists on a new object.
    /// </summary>
    public class PendingCase
    {
        public Guid CaseId { get; set; }
        public string FormedAgentName { get; set; }
        public string ClientName { get; set; }
        public string CarrierName { get; set; }
        public string Product { get; set; }
        public string ProductType { get; set; }
        public string PolicyNumber { get; set; }
        public string PremiumMode { get; set; }
        public string StageName { get; set; }
        public string Split { get; set; }
        public decimal? Premium { get; set; }
        public decimal? PremiumTarget { get; set; }
        public decimal? FaceAmount { get; set; }
        public DateTime? ReceivedDate { get; set; }
        public DateTime? SignedDate { get; set; }
        public DateTime? CaseLastModifiedOn { get; set; }
        public bool IsAlerted { get; set; }
        public ICollection<CaseRequirement> PendingRequirements { get; set; } = new List<CaseRequirement>();
        public ICollection<CaseRequirement> FulfilledRequirements { get; set; } = new List<CaseRequirement>();
    }

    public class CaseRequirement
    {
        public string Type { get; set; }
        public string Details { get; set; }
        public DateTime OrderedOn { get; set; }
        /// <summary>
        /// OrderedOn is a plain DateTime and is DateTime.MinValue when unset, while FulfilledOn is
        /// nullable.
        /// </summary>
        public DateTime? FulfilledOn { get; set; }
    }

    /// <summary>A case's pending requirements of one type.</summary>
    public class CaseRequirementGroup
    {
        /// <summary>
        /// RequirementTypeDetails is an IEnumerable with no initializer, so it is null until
        /// assigned.
        /// </summary>
        public string RequirementType { get; set; }
        public IEnumerable<CaseRequirementDetail> RequirementTypeDetails { get; set; }
    }

    public class CaseRequirementDetail
    {
        /// <summary>
        /// This date is nullable, unlike CaseRequirement.OrderedOn. Assigning that value here
        /// converts implicitly, but the reverse needs a null check.
        /// </summary>
        public DateTime? OrderedOn { get; set; }
        public string RequirementDetails { get; set; }
    }

    /// <summary>
    /// This type has the case fields of PendingCase without the id, stage, alert flag or
    /// requirement lists, and its amounts and dates may be null.
    /// </summary>
    public class InforceCase
    {
        public string FormedAgentName { get; set; }
        public string ClientName { get; set; }
        public string CarrierName { get; set; }
        public string PolicyNumber { get; set; }
        public string Product { get; set; }
        public string ProductType { get; set; }
        public string PremiumMode { get; set; }
        public decimal? Premium { get; set; }
        public decimal? PremiumTarget { get; set; }
        public decimal? FaceAmount { get; set; }
        public DateTime? InForceDate { get; set; }
        public DateTime? ReceivedDate { get; set; }
    }

    /// <summary>
    /// This type has the same fields as BIApiGateway.DTO.Version2.Contract, with AgentContactId in
    /// place of AgentId, plus Npn and RequirementAlert. Its agent and contract Guids are
    /// non-nullable, so copying from a Contract needs a fallback for null ids; only WholesalerId
    /// stays nullable.
    /// </summary>
    public class PendingContract
    {
        public Guid AgentContactId { get; set; }
        public Guid ContractId { get; set; }
        public Guid? WholesalerId { get; set; }
        public string AgentName { get; set; }
        public string AgentNumber { get; set; }
        public string CarrierName { get; set; }
        public string InsuranceLine { get; set; }
        public string ContractType { get; set; }
        public string Npn { get; set; }
        public string Level { get; set; }
        public string ImmediateUpline { get; set; }
        public string ContractStatus { get; set; }
        public DateTime? LastChangeDate { get; set; }
        public bool RequirementAlert { get; set; }
        public ICollection<ContractRequirement> Requirements { get; set; } = new List<ContractRequirement>();
    }

    /// <summary>
    /// Items starts as an empty list. BIApiGateway.DTO.Version2.Requirement has the same shape but
    /// leaves Items null until set.
    /// </summary>
    public class ContractRequirement
    {
        public string Type { get; set; }
        public ICollection<string> Items { get; set; } = new List<string>();
    }
}
