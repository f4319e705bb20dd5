/*
 * Draws rectangle bars, using a separate fill and stroke for selected items. For each drawn
 * rectangle it records the screen bounds and the item index, so that tracker hit-testing can map a
 * screen point back to its item. Render rebuilds both lists on every pass. GetNearestPoint scans
 * them in draw order and returns the first rectangle that contains the point, or null before any
 * render or on a miss.
 */
using System.Collections.Generic;
using OxyPlot.Series;
using OxyPlot;
using OxyPlot.Axes;

namespace CoreLibrary.Classes.Series {
    public class RectangleSeries : RectangleBarSeries {
        public RectangleSeries() {
            SelectedItemFillColor   = OxyColors.Automatic;
            SelectedItemStrokeColor = OxyColors.White;
        }

        public OxyColor SelectedItemFillColor   { get; set; }
        public OxyColor SelectedItemStrokeColor { get; set; }

        /// <summary>
        /// Screen rectangles from the last Render, kept parallel to _actualBarItemIndices. It stays
        /// null until Render first runs.
        /// </summary>
        protected virtual IList<OxyRect> ActualBarRectangles        { get; set; }

        /// <summary>
        /// Item index of each entry in ActualBarRectangles.
        /// </summary>
        private List<int> _actualBarItemIndices = new List<int>();

        public override void Render(IRenderContext rc) {
            // Clears both lists so a hit test cannot return rectangles from an earlier render.
            if (Items.Count == 0) {
                ActualBarRectangles = new List<OxyRect>();
                _actualBarItemIndices = new List<int>();
                return;
            }
            var rect  = GetClippingRect();
            var start = 0;
            var xend  = double.MaxValue;
            ActualBarRectangles = new List<OxyRect>();
            _actualBarItemIndices = new List<int>();
            // With X values sorted, drawing starts at the first item near the visible minimum. The
            // index is cached in WindowStartIndex as the starting point for the next search.
            if (IsXMonotonic) {
                var xstart = XAxis.ActualMinimum;
                xend = XAxis.ActualMaximum;
                WindowStartIndex = UpdateWindowStartIndex(Items, item => item.X0, xstart, WindowStartIndex);
                start = WindowStartIndex;
            }
            var inside = 0;
            for (var i = start; i < Items.Count; i++) {
                var ri = Items[i];
                // Items with invalid coordinates are neither drawn nor recorded. The index list is
                // what keeps rectangles matched to their items despite these gaps.
                if (!IsValid(ri.X0) || !IsValid(ri.X1) || 
                    !IsValid(ri.Y0) || !IsValid(ri.Y1)) {
                    continue;
                }
                var p1 = Transform(ri.X0, ri.Y0);
                var p2 = Transform(ri.X1, ri.Y1);
                var isSelected = IsItemSelected(i);
                // Create builds the rectangle from the two corners in whichever order they fall on
                // screen.
                var rb = OxyRect.Create(p1.X, p1.Y, p2.X, p2.Y);
                ActualBarRectangles.Add(rb);
                _actualBarItemIndices.Add(i);
                rc.DrawClippedRectangleAsPolygon(rect, rb,
                    isSelected ? SelectedItemFillColor   : ri.Color.GetActualColor(ActualFillColor),
                    isSelected ? SelectedItemStrokeColor : StrokeColor, StrokeThickness);
                if (LabelFormatString != null) {
                    // In the format string, {0} to {3} are X0, X1, Y0 and Y1, and {4} is the item
                    // title. The label is centred in the rectangle.
                    var s = StringHelper.Format(ActualCulture, LabelFormatString, GetItem(i), ri.X0, ri.X1, ri.Y0, ri.Y1, ri.Title);
                    var lp = new ScreenPoint((rb.Left + rb.Right) / 2, (rb.Top + rb.Bottom) / 2);
                    rc.DrawClippedText(rect, lp, s, ActualTextColor, ActualFont, ActualFontSize, ActualFontWeight, 0, HorizontalAlignment.Center, VerticalAlignment.Middle);
                }
                // When X is not sorted, xend stays at MaxValue, so this never stops the loop.
                // Otherwise the loop ends right after drawing the second item that starts beyond
                // the visible maximum.
                inside += ri.X0 > xend ? 1 : 0;
                if (inside > 1) {
                    break;
                }
            }
        }
        public override TrackerHitResult GetNearestPoint(ScreenPoint point, bool interpolate) {
            if (ActualBarRectangles == null) {
                return null;
            }
            // Where rectangles overlap, the one drawn first wins.
            for (var i = 0; i < ActualBarRectangles.Count; i++) {
                var rb = ActualBarRectangles[i];
                if (!rb.Contains(point)) {
                    continue;
                }
                // Maps the rectangle index to the item index recorded when it was drawn.
                var index = _actualBarItemIndices[i];
                var ri = Items[index];
                // X is the item index, and Y is the midpoint of the bar, so Y0 2 and Y1 6 give 4.
                var dataPoint = new DataPoint(index, (ri.Y0 + ri.Y1) / 2);
                var screenPoint = point;
                var item = GetItem(index);
                // In the tracker format, {0} is the series title, {1} to {3} are the X axis title
                // (or "X"), X0 and X1, {4} to {6} are the Y axis title (or "Y"), Y0 and Y1, and
                // {7} is the item title.
                return new TrackerHitResult {
                    Series     = this,
                    DataPoint  = dataPoint,
                    Position   = screenPoint,
                    Item       = item,
                    Index      = index,
                    Text       = StringHelper.Format(ActualCulture, TrackerFormatString,
                                                            item, Title,
                                                            XAxis.Title ?? "X",
                                                            XAxis.GetValue(ri.X0),
                                                            XAxis.GetValue(ri.X1),
                                                            YAxis.Title ?? "Y",
                                                            YAxis.GetValue(ri.Y0),
                                                            YAxis.GetValue(ri.Y1), ri.Title)
                };
            }
            return null;
        }
    }
}
