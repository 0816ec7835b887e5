/*
 * Wraps one PendingCase and its line of business for display. Case fields are read through from
 * the wrapped case on each access, while the case's pending and fulfilled requirements are grouped
 * by type once, up front.
 */
using SolsaTec.Shared.OpenApiClients.Policies;

namespace SolsaTec.Shared
{
    /// <summary>
    /// The case a report row stands for, as the documents view and the attach/note forms show it.
    /// </summary>
    public class CaseSummaryViewModel
    {
        /// <summary>
        /// pendingCase must not be null. The grouping is built once here, so later changes to the
        /// case's requirement lists do not show up in CaseRequirementGroups.
        /// </summary>
        public CaseSummaryViewModel(PendingCase pendingCase, LineOfBusinessType lineOfBusiness)
        {
            PendingCase = pendingCase;
            LineOfBusiness = lineOfBusiness;
            // Null requirement lists count as empty, and pending requirements come before
            // fulfilled ones. GroupBy keeps first-seen order, so pending [A, B] with fulfilled [A]
            // gives group A (pending detail, then fulfilled detail) and group B (one detail).
            CaseRequirementGroups = (pendingCase.PendingRequirements ?? new List<CaseRequirement>())
                .Concat(pendingCase.FulfilledRequirements ?? new List<CaseRequirement>())
                .GroupBy(r => r.Type)
                .Select(g => new CaseRequirementGroup
                {
                    RequirementType = g.Key,
                    RequirementTypeDetails = g.Select(r => new CaseRequirementDetail { OrderedOn = r.OrderedOn, RequirementDetails = r.Details }).ToList()
                })
                .ToList();
        }

        public PendingCase PendingCase { get; }
        public LineOfBusinessType LineOfBusiness { get; }
        public Guid CaseId => PendingCase.CaseId;
        public string CarrierName => PendingCase.CarrierName;
        public string AgentName => PendingCase.FormedAgentName;
        public string ClientName => PendingCase.ClientName;
        public string PolicyNumber => PendingCase.PolicyNumber;
        public IEnumerable<CaseRequirementGroup> CaseRequirementGroups { get; }
    }
}
