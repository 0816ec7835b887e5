using System.Text.RegularExpressions;

namespace SolsaTec.Client.Extensions
{
    /// <summary>
    /// "ImportantUpdates" -> "Important Updates": a space before each capital that follows a lower-case letter or digit,
    /// and before the last capital of a run that starts a new word ("SMSEnabled" -> "SMS Enabled").
    /// </summary>
    public static class SplitCamelCaseExtensions
    {
        public static string ToSplitCamelCaseString(this string value) =>
            value is null ? null : Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");

        public static string ToSplitCamelCaseString(this Enum value) => value?.ToString().ToSplitCamelCaseString();
    }
}
