/*
 * Looks up a user's CRM contact record by username.
 */
using BICRMService.DTO;

namespace SolsaTec.Client.Services.Interfaces;

public interface ILegacyUserService
{
    Task<CRMContactOdataValueDTO> GetUserInfoAsync(string username);
}
