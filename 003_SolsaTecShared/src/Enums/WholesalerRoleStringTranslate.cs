/*
 * Converts in both directions through the DisplayAttribute Name on WholesalerRole members. An
 * unmatched input comes back unchanged, and a null input yields null. The reverse lookup ignores
 * case, and members without the attribute match on their own name.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace SolsaTec.Shared.Enums
{
    /// <summary>Between a WholesalerRole member's name ("AGENT") and its display name ("Agent").</summary>
    public static class WholesalerRoleStringTranslate
    {
        public static string ConvertEnumNameToDisplayName(string enumName) =>
            typeof(WholesalerRole).GetField(enumName ?? string.Empty)?.GetCustomAttribute<DisplayAttribute>()?.Name ?? enumName;

        public static string ConvertDisplayNameToEnumName(string displayName) =>
            Enum.GetNames<WholesalerRole>().FirstOrDefault(name => string.Equals(ConvertEnumNameToDisplayName(name), displayName, StringComparison.OrdinalIgnoreCase))
            ?? displayName;
    }
}
