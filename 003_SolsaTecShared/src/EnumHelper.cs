/*
 * Reads an enum member's DescriptionAttribute text by reflection, falling back to the member name.
 */
using System.ComponentModel;
using System.Reflection;

namespace SolsaTec.Shared
{
    public class EnumHelper : IEnumHelper
    {
        public string GetDescription(Enum en) =>
            en.GetType().GetField(en.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? en.ToString();
    }
}
