/*
 * Declares getting an address for a given user account.
 */
using SolsaTec.Client.Shared.User;

namespace SolsaTec.Client.Services.Interfaces;

public interface IAnnuityRateWatchService
{
    Task<string> GetUrlAsync(UserAccount userAccount);
}
