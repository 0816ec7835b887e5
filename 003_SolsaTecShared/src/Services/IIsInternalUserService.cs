/*
 * Decides from a claims identity whether the user counts as internal.
 */
using System.Security.Claims;

namespace SolsaTec.Shared.Services
{
    public interface IIsInternalUserService
    {
        bool IsInternalUser(ClaimsIdentity identity);
    }
}
