/*
 * Draws the X axis of a MapChart with a tick at every whole-unit step. Values divisible by 5 get
 * long major ticks and labels, and all others get short minor ticks. ComputeAxisValues widens the
 * visible range by one unit on each side, capped at the axis limits, and stores the tick list.
 * DrawTicks and DrawLabels then read those entries and the matching pixel positions. An "X"
 * caption is drawn at the left end of the axis, and labels that would collide with it or run past
 * the right edge are skipped.
 */
using System;
using Android.Graphics;
using CoreLibrary.Utils;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;
using Jalbetor.Classes.Plot.Renderer;
using Jalbetor.Utils;

namespace Jalbetor.Classes.Plot.Renderer
{
    /// <inheritdoc/>
    public class MapXAxisRenderer : XAxisRenderer
    {
        /// <inheritdoc/>
        public MapXAxisRenderer(MapChart chart) : base(chart.ViewPortHandler, chart.XAxis, chart.GetTransformer(YAxis.AxisDependency.Left))
        {
        }

        /// <inheritdoc/>
        protected override void ComputeAxisValues(float min, float max)
        {
            // The range is widened by one on each side so that ticks just outside the view are
            // present while panning, but never past the axis bounds. For example, min 3.4, max
            // 12.6 and axis limits 0 and 20 give a range of 2.4 to 13.6.
            MXAxis.MEntries = AxisHelper.CreateTickValues(System.Math.Max(min - 1, MXAxis.AxisMinimum), System.Math.Min(max + 1, MXAxis.AxisMaximum), 1, 100);

            MXAxis.MEntryCount = MXAxis.MEntries.Count;

            ComputeSize();
        }

        /// <inheritdoc/>
        protected override void DrawTicks(Canvas c, float[] positions, XAxis.XAxisPosition position, RectF clipRect, float yStart, float yStop, float yMinorStop)
        {
            // The canvas state is saved before clipping so that RestoreToCount can remove the clip
            // once the ticks are drawn.
            int moreWidthSize = c.Save();
            c.ClipRect(clipRect);

            // The label paint is reused for ticks, so its color and path effect are set here
            // before drawing.
            MAxisLabelPaint.Color = new Color(TickColor);
            MAxisLabelPaint.SetPathEffect(null);

            // The first and last entries are skipped, so no tick is drawn at the widened ends.
            // positions holds x,y pairs, so index 2 * i is the x pixel.
            for (int i = 1; i < MXAxis.MEntryCount - 1; i++)
            {
                float v = positions[2 * i];

                // Whole values divisible by 5 are major ticks and run to yStop; for example, 10 is
                // major and 7 is minor, ending at yMinorStop.
                if ((int)Math.Round(MXAxis.MEntries[i]) % 5 == 0)
                {
                    // Major tick
                    MAxisLabelPaint.StrokeWidth = MajorTicksStrokeWidth > 0 ? MajorTicksStrokeWidth : MXAxis.AxisLineWidth;
                    c.DrawLine(v, yStart, v, yStop, MAxisLabelPaint);
                }
                else
                {
                    // Minor tick
                    MAxisLabelPaint.StrokeWidth = MinorTicksStrokeWidth > 0 ? MinorTicksStrokeWidth : MXAxis.AxisLineWidth;
                    c.DrawLine(v, yStart, v, yMinorStop, MAxisLabelPaint);
                }
            }

            c.RestoreToCount(moreWidthSize);
        }

        /// <inheritdoc/>
        protected override void DrawLabels(Canvas c, float[] positions, XAxis.XAxisPosition position, float pos, MPPointF anchor)
        {
            double halfMaxWidth = MXAxis.MLabelWidth * 0.5;
            // The left limit is one full label width past the content's left edge, which reserves
            // room for the "X" caption. The right limit is half a label width before the right
            // edge.
            double leftContentEdge = MViewPortHandler.ContentLeft() + halfMaxWidth * 2;
            double rightContentEdge = MViewPortHandler.ContentRight() - halfMaxWidth;

            // The caption is centered half a label width from the content's left edge. For
            // example, with ContentLeft 50 and label width 40 it sits at 70 and spans 50 to 90.
            DrawLabel(c, "X", (int)(leftContentEdge - halfMaxWidth), pos, anchor, 0);

            for (int i = 0; i < MXAxis.MEntryCount; i++)
            {
                // Labels are drawn only on multiples of 5, matching the major ticks.
                if ((int)Math.Round(MXAxis.MEntries[i]) % 5 == 0)
                {
                    float xPos = positions[i * 2];
                    string label = MXAxis.GetFormattedLabel(i);

                    // Labels centered at or inside these limits are skipped. With the numbers
                    // above, any label at x ≤ 90 would overlap the caption.
                    if (xPos <= leftContentEdge || xPos >= rightContentEdge)
                        continue;

                    DrawLabel(c, label, xPos, pos, anchor, 0);
                }
            }
        }
    }
} 
