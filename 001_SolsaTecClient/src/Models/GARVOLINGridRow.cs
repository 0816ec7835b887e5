/*
 * Grid row model that extends the user-management user DTO with three per-row busy flags for edit,
 * remove and invite. It can be built by copying a fixed set of fields from an existing DTO.
 */
using System.Collections.Generic;
using BrokersFinancialApiGateway.DTO;

namespace SolsaTec.Client.Models
{
    public class GARVOLINGridRow : UserManagementUserDTO
    {
        public GARVOLINGridRow()
        {
        }

        public GARVOLINGridRow(UserManagementUserDTO dto)
        {
            UserId = dto.UserId;
            FirstName = dto.FirstName;
            LastName = dto.LastName;
            Email = dto.Email;
            Phone = dto.Phone;
            Role = dto.Role;
            // A null username list becomes an empty list, so code that reads Usernames on a row
            // need not check for null.
            Usernames = dto.Usernames ?? new List<ExternalUsernameDTO>();
            TermsAccepted = dto.TermsAccepted;
            TwoFactorEnabled = dto.TwoFactorEnabled;
        }

        public bool ProcessingEdit { get; set; }
        public bool ProcessingRemove { get; set; }
        public bool ProcessingInvite { get; set; }
    }
}
