using System;
using System.Collections.Generic;
using OxyPlot.Series;
using OxyPlot;

namespace CoreLibrary.Classes.Series {
    /// <summary>
    /// Line series that draws text labels at its points; the line itself is transparent and has no
    /// markers by default.
    /// </summary>
    public class LabelSeries : LineSeries {
        public LabelSeries() {
            LabelFormatString        = "";
            MarkerType               = MarkerType.None;
            Color                    = OxyColors.Transparent;
            LabelMarginVertical      = 3;
            LabelMarginHorizontal    = 3;
            LabelAlignmentHorizontal = HorizontalAlignment.Center;
            LabelAlignmentVertical   = VerticalAlignment.Bottom;
        }

        /// <summary>
        /// Marked obsolete as an error, so any use fails to compile; use the vertical and
        /// horizontal margins instead.
        /// </summary>
        [Obsolete("This property has been deprecated and should no longer be used.", true)]
        public double    LabelMargin              { get; set; }
        public double    LabelMarginVertical      { get; set; }
        public double    LabelMarginHorizontal    { get; set; }
        public HorizontalAlignment LabelAlignmentHorizontal { get; set; }
        public VerticalAlignment   LabelAlignmentVertical   { get; set; }

        public override void Render(IRenderContext rc) {
            var pts = ActualPoints;
            if (pts == null || pts.Count == 0) {
                return;
            }
            // Axes are checked only after the empty case returns, so a series with no points never
            // needs its axes.
            VerifyAxes();
            var rect = GetClippingRect();
            // Set the clip rectangle to avoid rendering outside the plot area
            rc.SetClip(rect);
            RenderPoints(rc, rect, pts);
            // If there are labels to draw
            if (LabelFormatString != null) {
                RenderLabels(rc, rect);
            }
            // Reset all clipping
            rc.ResetClip();
        }
        protected virtual void RenderLabels(IRenderContext rc, OxyRect clippingRect) {
            var i = -1;
            foreach (var point in ActualPoints) {
                // The index is advanced before the validity check so it still matches the item
                // index when NaN points are skipped.
                i++;
                // Check that the point is valid - NaN values are skipped
                if (!this.IsValidPoint(point)) {
                    continue;
                }
                // Calculate the position of the label in screen coordinates
                var pt = Transform(point) + new ScreenVector(LabelMarginHorizontal, -LabelMarginVertical);
                // Do not render the label if it is outside the plot area
                if (!clippingRect.Contains(pt)) {
                    continue;
                }
                var item = GetItem(i);
                // Get the text to display
                var st = StringHelper.Format(ActualCulture, LabelFormatString, item, point.X, point.Y, i + 1);
                // Render the text
                rc.DrawClippedText(clippingRect, pt, st, ActualTextColor, ActualFont, ActualFontSize, ActualFontWeight, 0, LabelAlignmentHorizontal, LabelAlignmentVertical);
            }
        }
        protected virtual void RenderPoints(IRenderContext rc, OxyRect clippingRect, IList<DataPoint> points) {
            var pts = new List<ScreenPoint>();
            foreach (var p in points) {
                if (!this.IsValidPoint(p)) {
                    continue;
                }
                var pt = Transform(p);
                pts.Add(pt);
            }
            RenderLineAndMarkers(rc, clippingRect, pts);
        }
    }
}
