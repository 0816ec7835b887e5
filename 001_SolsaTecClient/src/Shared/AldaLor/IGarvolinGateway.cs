/*
 * The gateway as used by the alert components: the calls of IGarvolinGatewayService without
 * restrictByDate. Each call takes a company name, the calls by subscription take an array of
 * subscription names, and each partner's detail call returns its own DTO.
 */
using BrokersFinancialApiGateway.DTO;

namespace SolsaTec.Client.Shared.AldaLor
{
    public interface IGarvolinGateway
    {
        Task<PartnerList> PartnerStatus();
        Task<AlertSummary> RetrieveAlertSummary(string company);
        Task<AlertSummaryBySubscriptionDTO> RetrieveAlertSummaryBySubscription(string company, string[] alertSubscription);
        Task<SchwabAlertDetailBySubscriptionDto> RetrieveSchwabAlertDetailBySubscription(string company, string[] alertSubscription);
        Task<DocupaceAlertDetailBySubscriptionDto> RetrieveDocupaceAlertDetailBySubscription(string company, string[] alertSubscription);
        Task<PershingAlertDetailBySubscriptionDto> RetrievePershingAlertDetailBySubscription(string company, string[] alertSubscription);
        Task<UserStatusDTO> RetrieveUserStatus(string company, string otpCode = null);
    }
}
