// Stand-in for Telerik UI for Blazor (not served here): TelerikChart and its configuration children. Each series is
// drawn as plain HTML/SVG: a line as an SVG polyline, bars as a table of proportional bars, pie/donut as a table of
// shares in percent.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.DataSource;

namespace Telerik.Blazor.Components
{
    public class TelerikChart : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string Height { get; set; }
        /// <summary>
        /// Transitions and RenderAs are accepted but ignored by this stub, while Telerik uses them
        /// to turn animations on or off and to draw the chart as SVG or Canvas.
        /// </summary>
        [Parameter] public bool Transitions { get; set; }
        [Parameter] public RenderingMode RenderAs { get; set; }

        internal readonly List<ChartSeries> Series = new();
        internal string Title;

        public void Refresh() => InvokeAsync(StateHasChanged);
        internal void Changed() => StateHasChanged();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-chart");
            b.AddAttribute(2, "style", (Width == null ? "" : $"width:{Width};") + (Height == null ? "" : $"height:{Height};"));
            b.OpenComponent<CascadingValue<TelerikChart>>(3);
            b.AddAttribute(4, "Value", this);
            b.AddAttribute(5, "IsFixed", true);
            b.AddAttribute(6, "ChildContent", ChildContent);
            b.CloseComponent();
            if (Title != null) b.AddMarkupContent(7, $"<div class=\"k-chart-title\" style=\"text-align:center;font-weight:bold\">{System.Net.WebUtility.HtmlEncode(Title)}</div>");
            foreach (var series in Series)
            {
                b.OpenRegion(8);
                RenderSeries(b, series);
                b.CloseRegion();
            }
            b.CloseElement();
        }

        static void RenderSeries(RenderTreeBuilder b, ChartSeries s)
        {
            var points = s.Points;
            var color = s.Color ?? "#0d6efd";
            if (s.Type == ChartSeriesType.Line)
            {
                var (min, max) = points.Count == 0 ? (0, 0) : (points.Min(p => p.Value), points.Max(p => p.Value));
                var line = string.Join(" ", points.Select((p, i) => string.Create(CultureInfo.InvariantCulture,
                    $"{(points.Count == 1 ? 50 : 100.0 * i / (points.Count - 1)):0.##},{(max == min ? 50 : 100 - 100 * (p.Value - min) / (max - min)):0.##}")));
                b.AddMarkupContent(0, "<svg viewBox=\"0 0 100 100\" preserveAspectRatio=\"none\" style=\"width:100%;height:100%\">"
                    + $"<polyline fill=\"none\" stroke=\"{color}\" stroke-width=\"2\" vector-effect=\"non-scaling-stroke\" points=\"{line}\" /></svg>");
                return;
            }
            var share = s.Type is ChartSeriesType.Pie or ChartSeriesType.Donut;
            var whole = share ? points.Sum(p => p.Value) : points.Select(p => p.Value).DefaultIfEmpty(0).Max();
            b.OpenElement(1, "table");
            b.AddAttribute(2, "class", "k-chart-series");
            b.AddAttribute(3, "style", "width:100%");
            foreach (var (category, value) in points)
            {
                var fraction = whole == 0 ? 0 : value / whole;
                b.OpenElement(4, "tr");
                b.AddMarkupContent(5, $"<td>{System.Net.WebUtility.HtmlEncode(category)}</td>");
                b.AddMarkupContent(6, string.Create(CultureInfo.InvariantCulture,
                    $"<td style=\"width:60%\"><div style=\"background:{color};height:1em;width:{100 * fraction:0.##}%\"></div></td>"));
                // A label shows unless a ChartSeriesLabels child sets Visible to false, so a
                // series with no labels child still gets them; Telerik shows series labels only
                // when Visible is true.
                if (s.Labels?.Visible != false)
                    b.AddMarkupContent(7, $"<td>{(share ? fraction.ToString("P0", CultureInfo.CurrentCulture) : value.ToString("N0", CultureInfo.CurrentCulture))}</td>");
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>Configuration children with nothing to draw; they only hold their content.</summary>
    public abstract class ChartPart : ComponentBase
    {
        [Parameter] public bool? Visible { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        /// <summary>
        /// Visible is ignored and only the content is drawn, so ChartLegend and the axis and
        /// grid-line parts draw nothing in this stub, while Telerik draws a legend, axes and grid
        /// lines.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    public class ChartSeriesItems : ChartPart { }
    public class ChartCategoryAxes : ChartPart { }
    public class ChartCategoryAxis : ChartPart { }
    public class ChartCategoryAxisMajorGridLines : ChartPart { }
    public class ChartValueAxes : ChartPart { }
    public class ChartValueAxis : ChartPart { }
    public class ChartValueAxisMajorGridLines : ChartPart { }
    public class ChartSeriesMarkers : ChartPart { }
    public class ChartLegend : ChartPart { }

    public class ChartTitle : ChartPart
    {
        [CascadingParameter] TelerikChart Chart { get; set; }
        [Parameter] public string Text { get; set; }

        protected override void OnParametersSet()
        {
            var title = Visible == false ? null : Text;
            if (title == Chart.Title) return;
            Chart.Title = title;
            Chart.Changed();
        }
    }

    public class ChartSeries : ComponentBase, IDisposable
    {
        [CascadingParameter] TelerikChart Chart { get; set; }
        [Parameter] public ChartSeriesType? Type { get; set; }
        [Parameter] public IEnumerable<object> Data { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public string CategoryField { get; set; }
        [Parameter] public string Name { get; set; }
        [Parameter] public string Color { get; set; }
        /// <summary>
        /// Name, Gap and HoleSize are ignored here; Telerik shows Name in the legend and tooltip,
        /// uses Gap for the space between bar groups and HoleSize for the donut hole.
        /// </summary>
        [Parameter] public double? Gap { get; set; }
        [Parameter] public double? HoleSize { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal ChartSeriesLabels Labels;
        internal List<(string Category, double Value)> Points = new();

        /// <summary>Redraws the chart when the series is new or its points changed.</summary>
        protected override void OnParametersSet()
        {
            var points = (Data ?? Enumerable.Empty<object>()).Select((item, i) => (
                Category: CategoryField == null ? (i + 1).ToString(CultureInfo.CurrentCulture) : MemberAccess.Get(item, CategoryField)?.ToString(),
                Value: Convert.ToDouble(Field == null ? item : MemberAccess.Get(item, Field) ?? 0, CultureInfo.InvariantCulture))).ToList();
            if (Chart.Series.Contains(this) && points.SequenceEqual(Points)) return;
            if (!Chart.Series.Contains(this)) Chart.Series.Add(this);
            Points = points;
            Chart.Changed();
        }

        internal void Changed() => Chart.Changed();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<CascadingValue<ChartSeries>>(0);
            b.AddAttribute(1, "Value", this);
            b.AddAttribute(2, "IsFixed", true);
            b.AddAttribute(3, "ChildContent", ChildContent);
            b.CloseComponent();
        }

        public void Dispose() => Chart.Series.Remove(this);
    }

    public class ChartSeriesLabels : ComponentBase
    {
        [CascadingParameter] ChartSeries Series { get; set; }
        [Parameter] public bool? Visible { get; set; }
        /// <summary>
        /// Only Visible is read here, by RenderSeries; Background, Color, Position and Template are
        /// ignored, while Telerik uses them to style, place and format the labels.
        /// </summary>
        [Parameter] public string Background { get; set; }
        [Parameter] public string Color { get; set; }
        [Parameter] public ChartSeriesLabelsPosition? Position { get; set; }
        [Parameter] public string Template { get; set; }

        protected override void OnInitialized()
        {
            Series.Labels = this;
            Series.Changed();
        }
    }
}
