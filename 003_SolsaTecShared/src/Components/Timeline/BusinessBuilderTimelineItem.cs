/*
 * Holds the layout choices and the per-step data that the timeline component reads. An item with
 * only Description set renders a medium grey empty circle with its description beside or below it.
 */
using Microsoft.AspNetCore.Components;

namespace SolsaTec.Shared.Components.Timeline
{
    public enum BusinessBuilderTimelineOrientation
    {
        Horizontal,
        Vertical
    }

    public enum BusinessBuilderTimelineIconSize
    {
        Small,
        Medium,
        Large,
        XLarge
    }

    /// <summary>One step of a timeline: its icon (SVG inner markup, or CustomIcon), badge, texts and colours.</summary>
    public class BusinessBuilderTimelineItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string StatusSubtext { get; set; }
        public string StatusBadge { get; set; }
        /// <summary>
        /// Inner SVG markup rather than a full svg element; it takes precedence over CustomIcon.
        /// </summary>
        public string StatusIcon { get; set; }
        public RenderFragment CustomIcon { get; set; }
        public BusinessBuilderTimelineIconSize StatusSize { get; set; } = BusinessBuilderTimelineIconSize.Medium;
        public string StatusBadgeColor { get; set; }
        public string StatusTextColor { get; set; }
    }
}
