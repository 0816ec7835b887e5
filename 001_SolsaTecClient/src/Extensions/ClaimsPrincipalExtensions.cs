/*
 * Reads the user id from the first "sub" claim, or null when there is none.
 */
using System.Security.Claims;

namespace SolsaTec.Client.Extensions
{
    public static class ClaimsPrincipalExtensions
    {
        public static string GetUserId(this ClaimsPrincipal principal) => principal.FindFirst("sub")?.Value;
    }
}
