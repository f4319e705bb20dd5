using System;
using Android.Graphics;
using MikePhil.Charting.Util;

namespace Jalbetor.Classes.Plot.Renderer
{
    /// <summary>
    /// Render the values in the Absolute volume
    /// </summary>
    public class MapYAxisRenderer : YAxisRenderer
    {
        /// <summary>
        /// Always bound to the left axis and its transformer.
        /// </summary>
        public  MapYAxisRenderer(MapChart chart) : base(chart.ViewPortHandler,chart.AxisLeft,chart.GetTransformer(MikePhil.Charting.Components.YAxis.AxisDependency.Left))
        {
        }

        /// <summary>
        /// Expands the range by one unit on each side, limited to the axis bounds, so edge ticks
        /// exist when the view is scrolled. For min 2.3 and max 7.8 on a 0..10 axis, the range
        /// becomes 1.3..8.8.
        /// </summary>
        protected override void ComputeAxisValues(float min, float max)
        {
            //Select the appropriate number of values per axis or calculate optimal values.
            // Note that we are also doing a bit of overfloat in the algorithm but that's ok since we are clipping the visible region
            MYAxis.MEntries =
                AxisHelper.CreateTickValues(Math.Max(min - 1f, MYAxis.AxisMinimum), Math.Min(max + 1f, MYAxis.AxisMaximum),1f,100);

            // set the number of used axis values 
            MYAxis.MEntryCount = MYAxis.MEntries.Count;
        }

        protected override void DrawTicks(Canvas c, float[] positions, MikePhil.Charting.Components.YAxis.YAxisLabelPosition position, RectF clipRect, float xStart, float xStop, float xMinorStop)
        {
            int clipRestoreCount = c.Save();
            c.ClipRect(clipRect);

            MAxisLabelPaint.Color = new Color(TickColor);
            MAxisLabelPaint.SetPathEffect(null);


            // The first and last entries are skipped because they lie in the padding range added
            // above.
            for (int i = 1; i < MYAxis.MEntryCount-1; i++)
            {
                var y = positions[i * 2 + 1];
                
                // Values are rounded before the modulo, so 9.9999 counts as 10 and gets a
                // full-length major tick.
                if ((int)Math.Round (MYAxis.MEntries[i])% 5 == 0)
                {
                    MAxisLabelPaint.StrokeWidth = MajorTicksStrokeWidth > 0
                        ? MajorTicksStrokeWidth
                        : MYAxis.AxisLineWidth;

                    c.DrawLine(xStart, y, xStop, y, MAxisLabelPaint);
                    continue;
                }
                    
                    MAxisLabelPaint.StrokeWidth = MinorTicksStrokeWidth > 0
                        ? MinorTicksStrokeWidth
                        : MYAxis.AxisLineWidth;

                    c.DrawLine(xStart, y, xMinorStop, y, MAxisLabelPaint);
                
            }

            c.RestoreToCount(clipRestoreCount);
        }

        protected override void DrawLabels(Canvas c, float[] positions, MikePhil.Charting.Components.YAxis.YAxisLabelPosition position, float fixedPosition, float offset)
        {
            // Half the text size stands in for the label height, which is not measured.
            double height = MYAxis.TextSize * 0.5;

            var top = MViewPortHandler.ContentTop() + 2 * height;   // 2*height is just a safe measure value because label height isn't computed
            var bottom = MViewPortHandler.ContentBottom() - height;
            
            // A fixed "Y" caption is drawn above the highest allowed label row, using the paint's
            // current alignment.
            c.DrawText("Y", fixedPosition, (int)(top-height), MAxisLabelPaint);
            
            for (int i = 0; i < MYAxis.MEntryCount; i++)
            {
                
                // Only multiples of five get labels, matching the major ticks.
                if ((int)Math.Round (MYAxis.MEntries[i])% 5 == 0)
                {
                    var y = positions[i * 2 + 1];
                    
                
                    var label = MYAxis.GetFormattedLabel(i);

                    // Skip labels that would be cut off by the edges of the axis.
                    if (y <= top || y >= bottom)
                    {
                        continue;
                    }

                    c.DrawText(label, fixedPosition, y + offset, MAxisLabelPaint);
                }
                
                
            }
        }
    }
}
