using SolsaTec.Shared.Enums;

namespace SolsaTec.Shared.Services
{
    public interface IGetPrimaryRoleService
    {
        string GetPrimaryRole(string wholesalerId, IEnumerable<string> roleIds);
    }

    /// <summary>
    /// Picks the highest wholesaler role among a user's roles (ids may carry the wholesaler id as a prefix)
    /// and gives its display name.
    /// </summary>
    public class GetPrimaryRoleService : IGetPrimaryRoleService
    {
        public string GetPrimaryRole(string wholesalerId, IEnumerable<string> roleIds)
        {
            var names = roleIds.Select(id => id.StartsWith(wholesalerId, StringComparison.OrdinalIgnoreCase) ? id[wholesalerId.Length..].TrimStart('-', '_', ':') : id)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            var role = Enum.GetValues<WholesalerRole>().Cast<WholesalerRole?>().FirstOrDefault(r => names.Contains(r.ToString()));

            return role?.GetDisplayName();
        }
    }
}
