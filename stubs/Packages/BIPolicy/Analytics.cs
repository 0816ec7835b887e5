// Stands in for the BIPolicy.DTO package: the analytics answers of the policy API read by AnalyticsService and the
// dashboards.
namespace BIPolicy.DTO.Models
{
    public class UniqueProducingAgents
    {
        public int? UPACount { get; set; }
    }

    public class AverageDaysToIssue
    {
        public decimal AvgDaysToIssue { get; set; }
    }

    public class AverageCaseSize
    {
        public decimal? AvgCaseSize { get; set; }
    }

    public class TopProducts
    {
        public string ProductName { get; set; }
        public int ProductCount { get; set; }
    }

    public class TopProducers
    {
        public string ProducerName { get; set; }
        public int PolicyCount { get; set; }
    }

    public class SubmittedPremium
    {
        public string CarrierName { get; set; }
        public decimal? TotalPremium { get; set; }
    }

    public class IssuedPremium
    {
        public string CarrierName { get; set; }
        public decimal? TotalPremium { get; set; }
    }

    public class PendingPremium
    {
        public decimal? Premium { get; set; }
    }

    public class PendingCount
    {
        public int? PolicyCount { get; set; }
    }

    public class Anniversary
    {
        public int AnniversaryCount { get; set; }
    }

    public class CountByCarrier
    {
        public string CarrierName { get; set; }
        public int PolicyCount { get; set; }
        public decimal? TotalPremium { get; set; }
    }
}

namespace BIPolicy.DTO
{
    // Imported by GridRow and 002 PolicyService; nothing in it is used.
    internal static class NamespaceAnchor { }
}

namespace BIPolicy.DTO.Pagination
{
    // Imported by AnalyticsService; nothing in it is used.
    internal static class NamespaceAnchor { }
}
