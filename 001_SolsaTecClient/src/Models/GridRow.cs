/*
 * Grid row model for the user list: the user-management DTO plus per-row processing flags and a
 * primary role that the caller passes in separately. Rows are built by copying DTO fields one by
 * one, and Clone gives a shallow copy.
 */
using BIApiGateway.DTO;
using BIPolicy.DTO;

namespace SolsaTec.Client.Models
{
    public class GridRow : UserManagementUserDTO
    {
        public bool ProcessingInvitation { get; set; } 
        public bool ProcessingAddAssocateUser { get; set; }
        public bool ProcessingRemove { get; set; }
        
        public string PrimaryRole { get; set; }
        
        public GridRow(){}

        /// <summary>
        /// MemberwiseClone copies field values only, so any reference-typed member ends up shared
        /// between the clone and the original row.
        /// </summary>
        public GridRow Clone() => (GridRow)MemberwiseClone();

        public GridRow(UserManagementUserDTO dto, string primaryRole)
        {
            UserId = dto.UserId;
            ContactId = dto.ContactId;
            AccountId = dto.AccountId;
            ContactNumber = dto.ContactNumber;
            FirstName = dto.FirstName;
            LastName = dto.LastName;
            PrimaryEmail = dto.PrimaryEmail;
            UserName = dto.UserName;
            ContactType = dto.ContactType;
            Roles = dto.Roles;
            TermsAccepted = dto.TermsAccepted;
            SupportedUser_UserId = dto.SupportedUser_UserId;
            SupportedUser_FullName = dto.SupportedUser_FullName;
            AssociateUsers = dto.AssociateUsers;
            UserInviteStatus = dto.UserInviteStatus;
            // The primary role comes from the caller rather than the DTO, so two rows built from
            // one DTO can carry different primary roles.
            PrimaryRole = primaryRole;
            IsPasswordSet = dto.IsPasswordSet;
        }
    }
}
