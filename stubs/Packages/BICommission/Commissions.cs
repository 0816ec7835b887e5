// Stands in for the BICommission.DTO package: commission statements, carriers and revenue totals of the commissions API.
namespace BICommission.DTO
{
    public class CarrierDTO
    {
        public string Name { get; set; }
    }

    public enum CommissionStatementDateFilterType
    {
        LastPayDateRange,
        TransactionDateRange
    }

    public enum CommissionStatementPaymentFilterType
    {
        Approved,
        NotApproved,
        All
    }

    public class CommissionStatementDTO
    {
        public DateTime? TransactionDate { get; set; }
        public string CarrierName { get; set; }
        public string PolicyNumber { get; set; }
        public string ProductName { get; set; }
        public decimal Premium { get; set; }
        public string AgentNumber { get; set; }
        public string WritingAgentName { get; set; }
        public string ClientName { get; set; }
        public string LineOfBusiness { get; set; }
        public DateTime? IssueDate { get; set; }
        public string BrokerDealer { get; set; }
        public string Status { get; set; }
        public string InvoiceNumber { get; set; }
        public string MarketingAgreement { get; set; }
        public decimal TotalAllInOR { get; set; }
        public decimal? TotalAllInORRate { get; set; }
        public decimal CurrentBonus { get; set; }
        public decimal? CurrentBonusRate { get; set; }
        public decimal AppliedCarrierBonus { get; set; }
        public decimal BDFromCarrier { get; set; }
        public decimal? BDFromCarrierRate { get; set; }
        public decimal BDFromBI { get; set; }
        public decimal? BDFromBIRate { get; set; }
        public decimal TotalLeftForCalc { get; set; }
        public decimal? TotalLeftForCalcRate { get; set; }
        public decimal ORFromCarrier { get; set; }
        public decimal? ORFromCarrierRate { get; set; }
        public decimal AgreementORDue { get; set; }
        public decimal? AgreementORDueRate { get; set; }
        public decimal BonusDue { get; set; }
        public decimal? BonusDueRate { get; set; }
        public decimal TotalDue { get; set; }
        public decimal? TotalDueRate { get; set; }
        public IEnumerable<HierarchyLevelDTO> HierarchyLevels { get; set; }
    }

    public class HierarchyLevelDTO
    {
        public string AgencyName { get; set; }
        public string ContractName { get; set; }
        public string ProducerId { get; set; }
        public int Level { get; set; }
    }

    public class AnalyticsDTO
    {
        public decimal RevenueFromCarrier { get; set; }
        public decimal RevenueFromBI { get; set; }
        public decimal RevenueFromBonus { get; set; }
        public decimal TotalRevenue { get; set; }
        public decimal AnticipatedRevenue { get; set; }
    }
}
