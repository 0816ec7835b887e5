/*
 * Declares looking up a user's invite status by email address.
 */
using BIApiGateway.DTO;

namespace SolsaTec.Client.Services;

public interface IUserInviteStatusService
{
    Task<UserInviteStatusDTO> GetUserInviteStatus(string email);
}
