// Stands in for the AldaLorApiGateway.DTO package, the older name of BrokersFinancialApiGateway.DTO: each record is
// the BrokersFinancial one (an AldaLor object can be used wherever the BrokersFinancial type is expected); the VEO
// records and AlertDetailBySubscriptionDTO exist only under this name.
namespace AldaLorApiGateway.DTO
{
    public class AlertSummary : BrokersFinancialApiGateway.DTO.AlertSummary { }
    public class AlertSummaryBySubscriptionDTO : BrokersFinancialApiGateway.DTO.AlertSummaryBySubscriptionDTO { }
    public class ExternalUsernameDTO : BrokersFinancialApiGateway.DTO.ExternalUsernameDTO { }
    public class FmpMarketCountdown : BrokersFinancialApiGateway.DTO.FmpMarketCountdown { }
    public class FmpQuoteFull : BrokersFinancialApiGateway.DTO.FmpQuoteFull { }
    public class GentechFormTreeItemDTO : BrokersFinancialApiGateway.DTO.GentechFormTreeItemDTO { }
    public class GentechGuidedSupportTreeItemDTO : BrokersFinancialApiGateway.DTO.GentechGuidedSupportTreeItemDTO { }
    public class GentechWorkflowClientDTO : BrokersFinancialApiGateway.DTO.GentechWorkflowClientDTO { }
    public class GentechWorkflowCreateTicketRequestV2 : BrokersFinancialApiGateway.DTO.GentechWorkflowCreateTicketRequestV2 { }
    public class GentechWorkflowCreateTicketV2DTO : BrokersFinancialApiGateway.DTO.GentechWorkflowCreateTicketV2DTO { }
    public class GentechWorkflowCustodianAccountDTO : BrokersFinancialApiGateway.DTO.GentechWorkflowCustodianAccountDTO { }
    public class GentechWorkflowRetrieveTicketDTO : BrokersFinancialApiGateway.DTO.GentechWorkflowRetrieveTicketDTO { }
    public class PartnerList : BrokersFinancialApiGateway.DTO.PartnerList { }
    public class SchwabEnrollmentDTO : BrokersFinancialApiGateway.DTO.SchwabEnrollmentDTO { }
    public class SsoResponseDTO : BrokersFinancialApiGateway.DTO.SsoResponseDTO { }
    public class UserManagementUserDTO : BrokersFinancialApiGateway.DTO.UserManagementUserDTO { }
    public class UserStatusDTO : BrokersFinancialApiGateway.DTO.UserStatusDTO { }

    public class AlertDetailBySubscriptionDTO { }

    public class VEOUser { }

    public class VEOAlertCount { }
}
