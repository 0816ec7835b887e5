/*
 * Checks whether a string is an absolute http or https address after trimming spaces; null gives
 * false.
 */
namespace SolsaTec.Client.Extensions
{
    public static class UrlExtensions
    {
        /// <summary>True for an absolute http(s) address.</summary>
        public static bool IsUrl(this string value) =>
            Uri.TryCreate(value?.Trim(), UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }
}
