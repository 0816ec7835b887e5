/*
 * Gateway calls for partner status, user status and alerts; each alert call takes a company name
 * and a restrictByDate flag. The calls by subscription also take an array of subscription names,
 * and the detail calls come in one variant per partner (Schwab, Docupace, Pershing), each with its
 * own DTO.
 */
using BrokersFinancialApiGateway.DTO;

namespace SolsaTec.Client.Services.Interfaces;

public interface IGarvolinGatewayService
{
    Task<PartnerList> PartnerStatus();
    Task<AlertSummary> RetrieveAlertSummary(string company, bool restrictByDate);
    Task<AlertSummaryBySubscriptionDTO> RetrieveAlertSummaryBySubscription(string company, string[] alertSubscription, bool restrictByDate);
    Task<UserStatusDTO> RetrieveUserStatus(string company, string otpCode = null);
    Task<SchwabAlertDetailBySubscriptionDto> RetrieveSchwabAlertDetailBySubscription(string company, string[] alertSubscription, bool restrictByDate);
    Task<DocupaceAlertDetailBySubscriptionDto> RetrieveDocupaceAlertDetailBySubscription(string company, string[] alertSubscription, bool restrictByDate);
    Task<PershingAlertDetailBySubscriptionDto> RetrievePershingAlertDetailBySubscription(string company, string[] alertSubscription, bool restrictByDate);
}
