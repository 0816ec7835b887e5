/*
 * Renders timeline items as flex boxes. Horizontal puts the items in a row with each circle above
 * its text. Vertical stacks the items in a column with each circle left of its text. Each circle
 * takes its size from StatusSize, its fill from StatusBadgeColor, and its content from StatusIcon
 * or else CustomIcon. A red badge and the title, status and description lines appear depending on
 * which fields are set.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Shared.Components.Timeline
{
    /// <summary>Steps in a row (Horizontal) or a column (Vertical), each a coloured circle with its texts beside it.</summary>
    public class BusinessBuilderTimeline : ComponentBase
    {
        [Parameter] public List<BusinessBuilderTimelineItem> Items { get; set; } = new();
        [Parameter] public BusinessBuilderTimelineOrientation Orientation { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Orientation flips both levels at once: the outer container runs one way and each
            // item runs the opposite way.
            var horizontal = Orientation == BusinessBuilderTimelineOrientation.Horizontal;
            builder.OpenElement(0, "div");
            // The class suffix is the lower-cased member name, giving bb-timeline-horizontal or
            // bb-timeline-vertical.
            builder.AddAttribute(1, "class", $"bb-timeline bb-timeline-{Orientation.ToString().ToLower()}");
            builder.AddAttribute(2, "style", $"display:flex; flex-direction:{(horizontal ? "row" : "column")}; gap:{(horizontal ? 4 : 12)}px");
            // A null Items renders an empty container.
            foreach (var item in Items ?? new())
            {
                // Gives the circle's diameter in pixels: Small 20, Large 32, XLarge 40. Medium and
                // any other value fall to the default arm, 24.
                var size = item.StatusSize switch
                {
                    BusinessBuilderTimelineIconSize.Small => 20, BusinessBuilderTimelineIconSize.Large => 32,
                    BusinessBuilderTimelineIconSize.XLarge => 40, _ => 24
                };
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "bb-timeline-item");
                builder.AddAttribute(5, "style", $"display:flex; flex-direction:{(horizontal ? "column" : "row")}; align-items:center; gap:8px; position:relative");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "bb-timeline-icon");
                builder.AddAttribute(8, "title", item.Description);
                // With no StatusBadgeColor the circle is light grey with dark text; with one, the
                // circle is filled with that colour and the text is white. Description also serves
                // as the circle's hover title.
                builder.AddAttribute(9, "style", $"width:{size}px; height:{size}px; min-width:{size}px; border-radius:50%; display:flex; align-items:center; justify-content:center; font-size:12px; color:{(item.StatusBadgeColor == null ? "#555" : "#fff")}; background:{item.StatusBadgeColor ?? "#E0E0E0"}");
                if (item.StatusIcon != null)
                {
                    // StatusIcon is inserted as raw markup inside a 24 by 24 viewBox, so it must
                    // be SVG child markup such as path elements. Integer division sizes it at two
                    // thirds: 24 gives 16, 20 gives 13, 32 gives 21, 40 gives 26.
                    builder.AddMarkupContent(10, $"<svg viewBox=\"0 0 24 24\" width=\"{size * 2 / 3}\" height=\"{size * 2 / 3}\" fill=\"currentColor\">{item.StatusIcon}</svg>");
                }
                else
                {
                    // Used only when StatusIcon is null; with both null the circle stays empty.
                    builder.AddContent(11, item.CustomIcon);
                }
                // An empty badge string is treated like null and renders no badge.
                if (!string.IsNullOrEmpty(item.StatusBadge))
                {
                    builder.OpenElement(12, "span");
                    builder.AddAttribute(13, "class", "bb-timeline-badge");
                    // Placed absolutely against the item box, which is position:relative, so the
                    // badge overlaps the top of the item without shifting the layout.
                    builder.AddAttribute(14, "style", "position:absolute; top:-6px; margin-left:28px; background:#C62828; color:#fff; border-radius:8px; padding:0 5px; font-size:10px");
                    builder.AddContent(15, item.StatusBadge);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "bb-timeline-text");
                // A null style makes Blazor omit the attribute, so vertical text keeps its
                // inherited size.
                builder.AddAttribute(18, "style", horizontal ? "font-size:10px; text-align:center" : null);
                if (item.Title != null)
                {
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "bb-timeline-title mud-typography-subtitle2");
                    builder.AddContent(21, item.Title);
                    builder.CloseElement();
                }
                if (item.Status != null || item.StatusSubtext != null)
                {
                    builder.OpenElement(22, "div");
                    builder.AddAttribute(23, "class", "bb-timeline-status");
                    builder.AddAttribute(24, "style", item.StatusTextColor == null ? null : $"color:{item.StatusTextColor}");
                    builder.AddContent(25, item.Status);
                    // Appends the subtext after a middle dot: Status "Approved" with StatusSubtext
                    // "2 days" gives "Approved · 2 days". With Status null, the line starts with
                    // the dot.
                    if (item.StatusSubtext != null) builder.AddContent(26, $" · {item.StatusSubtext}");
                    builder.CloseElement();
                }
                // Vertical items always show the description; horizontal items show it only when
                // Title is null, though it stays available as the circle's tooltip.
                if (!horizontal || item.Title == null)
                {
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "bb-timeline-description");
                    builder.AddContent(29, item.Description);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
