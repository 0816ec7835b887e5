using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Shared
{
    /// <summary>
    /// Turns the HTML of contracting texts into markup whose links open in a new tab, or into plain text.
    /// </summary>
    public static class MarkupHelper
    {
        private static readonly Regex Tag = new("<[^>]*>", RegexOptions.Compiled);
        private static readonly Regex Anchor = new(@"<a\b(?![^>]*\btarget=)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public static MarkupString LinksToNewTabs(string html) =>
            new(Anchor.Replace(html ?? string.Empty, "<a target=\"_blank\" rel=\"noopener noreferrer\""));

        /// <summary>The text without tags; no '<' or '>' is left, so it is safe inside markup.</summary>
        public static string PlainText(string html) =>
            WebUtility.HtmlDecode(Tag.Replace(html ?? string.Empty, " ")).Replace("<", "").Replace(">", "").Trim();
    }
}
