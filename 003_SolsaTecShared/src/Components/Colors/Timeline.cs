/*
 * Hex colour strings for timeline markup. Success and failure each use one value for both the icon
 * background and the text.
 */
namespace SolsaTec.Shared.Components.Colors
{
    /// <summary>Colours of timeline steps.</summary>
    public static class Timeline
    {
        public const string SuccessIconBackground = "#2E7D32";
        public const string FailureIconBackground = "#C62828";
        public const string InProgressIconBackground = "#14375E";
        public const string SuccessText = "#2E7D32";
        public const string FailureText = "#C62828";
    }
}
