/*
 * Decides whether a claims identity belongs to an internal user from its role claims. Each claim
 * value is read as a JSON array of role names, or as one role when parsing fails, and any role in
 * the fixed set, ignoring case, makes the user internal.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace SolsaTec.Shared.Services
{
    public class IsInternalUserService : IIsInternalUserService
    {
        public bool IsInternalUser(ClaimsIdentity identity)
        {
            var roleClaims = identity.Claims.Where(c => c.Type == ClaimTypes.Role || c.Type == "role").ToList();

            if (roleClaims.Count == 0)
            {
                return false;
            }

            // For example, ["bb_superadmin"] parses to one matching role, while plain
            // ALL-Associates fails to parse and is kept whole.
            var roles = roleClaims.SelectMany(roleClaim => ToJson(roleClaim.Value) ?? new List<string> { roleClaim.Value });

            var internalRoles = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "ALL-Associates",
                "BB_SUPERADMIN",
            };

            return roles.Any(r => internalRoles.Contains(r));
        }

        private List<string> ToJson(string roles)
        {
            try
            {
                var json = JArray.Parse(roles).ToObject<List<string>>();

                return json;
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }
    }
}
