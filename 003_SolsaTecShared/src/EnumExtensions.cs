/*
 * Reads an enum member's DisplayAttribute by reflection; a value with no matching field, such as a
 * combination of flags, falls back to ToString.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace SolsaTec.Shared
{
    public static class EnumExtensions
    {
        /// <summary>The member's [Display(Name)], else its name.</summary>
        public static string GetDisplayName(this Enum value) =>
            value.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();
    }
}
