/*
 * Declares analytics queries. Each one is filtered by a list of lines of business and, except for
 * the agent pending policy count, by a start and end date. The methods without the Agent prefix
 * cover producing agents, days to issue, case size, top products and producers, submitted, issued
 * and pending premium, and revenue totals. The Agent-prefixed methods cover anniversaries, days to
 * issue, submitted and issued case size, policy counts by carrier, and premium.
 */
using BICommission.DTO;
using BIPolicy.DTO.Models;

namespace SolsaTec.Client.Services.Interfaces;

public interface IAnalyticsService
{
    Task<UniqueProducingAgents> GetUniqueProducingAgentCount(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<AverageDaysToIssue> GetAverageDaysToIssue(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<AverageCaseSize> GetAverageCaseSize(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<List<TopProducts>> GetTopProducts(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<List<TopProducers>> GetTopProducers(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<List<SubmittedPremium>> GetSubmittedPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<List<IssuedPremium>> GetIssuedPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<PendingPremium> GetPendingPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    /// <summary>
    /// Revenue totals come back as an AnalyticsDTO rather than a type of their own.
    /// </summary>
    Task<AnalyticsDTO> GetRevenueTotals(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<List<Anniversary>> GetAgentAnniversaryCount(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<AverageDaysToIssue> GetAgentAverageDaysToIssue(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<AverageCaseSize> GetAgentAverageSubmittedCaseSize(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<AverageCaseSize> GetAgentAverageIssuedCaseSize(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<List<CountByCarrier>> GetAgentIssuedPolicyCount(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<List<CountByCarrier>> GetAgentSubmittedPolicyCount(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<List<SubmittedPremium>> GetAgentSubmittedPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    Task<List<IssuedPremium>> GetAgentIssuedPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
    /// <summary>
    /// Takes no dates, unlike every other query here.
    /// </summary>
    Task<PendingCount> GetAgentPendingPolicyCount(List<string> linesOfBusiness);
    Task<PendingPremium> GetAgentPendingPremium(DateTime startDate, DateTime endDate, List<string> linesOfBusiness);
}
