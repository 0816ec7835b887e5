// Stands in for the BIApiGateway.DTO package: the wholesaler user-management, tenant and material records of the
// BusinessBuilder API gateway.
namespace BIApiGateway.DTO
{
    public class UserManagementUserDTO
    {
        public string UserId { get; set; }
        public Guid ContactId { get; set; }
        public Guid AccountId { get; set; }
        public string ContactNumber { get; set; }
        public string ContactType { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PrimaryEmail { get; set; }
        public string UserName { get; set; }
        public IEnumerable<string> Roles { get; set; }
        public bool TermsAccepted { get; set; }
        public bool? IsPasswordSet { get; set; }
        public string SupportedUser_UserId { get; set; }
        public string SupportedUser_FullName { get; set; }
        public Dictionary<string, string> AssociateUsers { get; set; }
        public UserInviteStatusDTO UserInviteStatus { get; set; }
    }

    public class UserInviteStatusDTO
    {
        public bool IsInvited { get; set; }
        public bool IsEmailSent { get; set; }
        public bool IsEmailDelivered { get; set; }
        public bool IsEmailOpened { get; set; }
        public bool IsEmailLinkClicked { get; set; }
        public bool IsWsSiteVisited { get; set; }
        public bool Completed { get; set; }
        public DateTime? EmailSentTimestamp { get; set; }
        public DateTime? EmailDeliveredTimestamp { get; set; }
        public DateTime? EmailOpenedTimestamp { get; set; }
        public DateTime? EmailLinkClickedTimestamp { get; set; }
        public DateTime? WsSiteVisitedTimestamp { get; set; }
        public DateTime? CompletedTime { get; set; }
        public List<PreviousInviteDTO> PreviousInvites { get; set; } = new();
    }

    public class PreviousInviteDTO
    {
        public string InviterName { get; set; }
        public DateTime InvitedDateTime { get; set; }
    }

    public class UserInvitationDTO
    {
        public Guid ContactId { get; set; }
        public string Email { get; set; }
    }

    public class BusinessBuilderTenant
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Host { get; set; }
    }

    public class MarketingMaterialDTO
    {
        public string FileName { get; set; }
        public string BlobName { get; set; }
        public string ThumbnailBlob { get; set; }
        public string DisplayName { get; set; }
    }

    public class BlobFileInformationDTO
    {
        public string FileName { get; set; }
        public string BlobName { get; set; }
        public string ThumbnailBlob { get; set; }
        public string DisplayName { get; set; }
    }
}

namespace BIApiGateway.DTO.UserManagement
{
    public class GlobalUserManagementUserDto
    {
        public string UserId { get; set; }
        public Guid? ContactId { get; set; }
        public string UserName { get; set; }
        public string PrimaryEmail { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? BBLastLogin { get; set; }
        public string AssociateOf { get; set; }
        public List<string> Associates { get; set; }
        public List<UserTenantDto> Tenants { get; set; }
    }

    public class UserTenantDto
    {
        public string TenantId { get; set; }
        public bool TermsAccepted { get; set; }
        public bool IsUserOnTenant { get; set; }
        public List<string> BBRoles { get; set; }
    }
}

namespace BIApiGateway.DTO.SalesTools
{
    public class FexCarrierLinkDto
    {
        public string Label { get; set; }
        public string Url { get; set; }
        public string ImageUrl { get; set; }
    }
}

namespace BIApiGateway.DTO.Version2
{
    public class Contract
    {
        public Guid? AgentId { get; set; }
        public Guid? ContractId { get; set; }
        public Guid? WholesalerId { get; set; }
        public string AgentName { get; set; }
        public string AgentNumber { get; set; }
        public string CarrierName { get; set; }
        public string InsuranceLine { get; set; }
        public string ContractType { get; set; }
        public string Level { get; set; }
        public string ImmediateUpline { get; set; }
        public string ContractStatus { get; set; }
        public DateTime? LastChangeDate { get; set; }
        public IEnumerable<Requirement> Requirements { get; set; }
    }

    public class Requirement
    {
        public string Type { get; set; }
        public IEnumerable<string> Items { get; set; }
    }
}
