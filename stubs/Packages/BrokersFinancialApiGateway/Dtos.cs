// Stands in for the BrokersFinancialApiGateway.DTO package: the records of the GARVOLIN (AldaLor) API gateway -
// partners, alerts, market data, Schwab enrollment, SSO, GARVOLIN users and Gentech workflow. AldaLorApiGateway.DTO,
// the package's older name, holds thin subclasses of these.
using System.ComponentModel.DataAnnotations;

namespace BrokersFinancialApiGateway.DTO
{
    public class PartnerList
    {
        public IEnumerable<Partner> Partners { get; set; } = new List<Partner>();
    }

    public class Partner
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ssoAuthUrl { get; set; }
    }

    public class UserStatusDTO
    {
        public string ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
    }

    public class AlertSummary
    {
        public int NumAlertsToday { get; set; }
        public int NumAlerts { get; set; }
        public string ErrorCode { get; set; }
    }

    public class AlertSummaryBySubscriptionDTO
    {
        public IEnumerable<AlertSummaryBySubscriptionItem> AlertSummaryBySubscriptionItems { get; set; }
    }

    // One subscription's alert counts, shown by AlertTickerItem; AlertSubscription is the key its click passes on.
    public class AlertSummaryBySubscriptionItem
    {
        public string AlertSubscription { get; set; }
        public int NumAlertsToday { get; set; }
        public int NumAlerts { get; set; }
    }

    public class SchwabAlertDetailBySubscriptionDto
    {
        public IEnumerable<SchwabAlertDetailDto> AlertDetailBySubscriptionItems { get; set; }
    }

    public class SchwabAlertDetailDto
    {
        public long AlertId { get; set; }
        public string Priority { get; set; }
        public string Subject { get; set; }
        public string Status { get; set; }
        public string Account { get; set; }
        public string AccountDescription { get; set; }
        public DateTime Received { get; set; }
        public long MasterAccount { get; set; }
    }

    public class PershingAlertDetailBySubscriptionDto
    {
        public IEnumerable<PershingAlertDetailDto> AlertDetailBySubscriptionItems { get; set; }
    }

    public class PershingAlertDetailDto
    {
        public string AlertId { get; set; }
        public DateTime Timestamp { get; set; }
        public string AccountId { get; set; }
        public string Description { get; set; }
        public string InvestmentProId { get; set; }
    }

    public class DocupaceAlertDetailBySubscriptionDto
    {
        public IEnumerable<DocupaceAlertDetailDto> AlertDetailBySubscriptionItems { get; set; }
    }

    public class DocupaceAlertDetailDto
    {
        public string AlertId { get; set; }
        public string AlertSubscription { get; set; }
        public string Subject { get; set; }
        public string ClientName { get; set; }
        public DateTime Received { get; set; }
    }

    // Docupace alert subscriptions; only "All" is named by the portal.
    public sealed class DocupaceAlertSubscription
    {
        public static readonly DocupaceAlertSubscription All = new("All");

        private DocupaceAlertSubscription(string prettyName) => PrettyName = prettyName;

        public string PrettyName { get; }
    }

    public class FmpMarketCountdown
    {
        public DateTime NextMarketEvent { get; set; }
        public bool IsMarketOpen { get; set; }
    }

    public class FmpQuoteFull
    {
        public string name { get; set; }
        public double price { get; set; }
        public double change { get; set; }
        public double changesPercentage { get; set; }
    }

    public class SchwabEnrollmentDTO
    {
        public string UserId { get; set; }
        public string EnrollmentUrl { get; set; }
        public string SourceDataRaw { get; set; }
        public string SourceDataEncoded { get; set; }
        public string DigitalSignatureRaw { get; set; }
        public string DigitalSignatureEncoded { get; set; }
    }

    public class SchwabSsoDTO
    {
    }

    public class SsoResponseDTO
    {
        public string EndpointUrl { get; set; }
        public string EncodedRawAssertion { get; set; }
        public Dictionary<string, string> InputParameters { get; set; }
    }

    // The role a GARVOLIN user is given in user management (a drop-down and a grid filter list every member).
    public enum GARVOLINRole
    {
        [Display(Name = "Advisor")]
        Advisor,
        [Display(Name = "IAS Advisor")]
        IASAdvisor,
        [Display(Name = "Administrator")]
        Administrator
    }

    public class UserManagementUserDTO
    {
        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public GARVOLINRole? Role { get; set; }
        public List<ExternalUsernameDTO> Usernames { get; set; }
        public bool TermsAccepted { get; set; }
        public bool TwoFactorEnabled { get; set; }
    }

    public class ExternalUsernameDTO
    {
        public string Username { get; set; }
        public string ClientIpAddress { get; set; }
        public string SSOType { get; set; }
        public List<string> RepCodes { get; set; }
    }

    public class GentechFormTreeItemDTO
    {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public int GentechId { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
    }

    public class GentechGuidedSupportTreeItemDTO
    {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public int GentechGroupId { get; set; }
        public int GentechTypeId { get; set; }
        public string GentechGroupName { get; set; }
        public string GentechTypeName { get; set; }
        public string ButtonCaption { get; set; }
        public string ButtonDescription { get; set; }
        public string Instructions { get; set; }
        public string SelectClient { get; set; }
        public string SelectAccount { get; set; }
        public string UploadDocument { get; set; }
    }

    public class GentechWorkflowClientDTO
    {
        public int nexus_account_id { get; set; }
        public string full_name { get; set; }
    }

    public class GentechWorkflowCustodianAccountDTO
    {
        public int custodian_account_id { get; set; }
        public string full_name { get; set; }
    }

    public class GentechWorkflowRetrieveTicketDTO
    {
        public int id { get; set; }
        public string workgroup { get; set; }
        public string tickettype { get; set; }
        public DateTime opened { get; set; }
        public DateTime? closed { get; set; }
        public string custodianAccount { get; set; }
        public IEnumerable<GentechWorkflowCustodianAccountDTO> custodianaccountDto { get; set; }
        public string priority { get; set; }
        public string phone { get; set; }
        public string ext { get; set; }
        public string email { get; set; }
        public string details { get; set; }
    }

    public class GentechWorkflowCreateTicketRequestV2
    {
        public string workgroup { get; set; }
        public string ticket_type { get; set; }
        public string details { get; set; }
        public string phone { get; set; }
        public string ext { get; set; }
        public string email { get; set; }
        public int account_id { get; set; }
        public int custodian_account_id { get; set; }
    }

    public class GentechWorkflowCreateTicketV2DTO
    {
        public bool success { get; set; }
        public string message { get; set; }
        public string ticket_id { get; set; }
    }
}
