/*
 * Draws a y axis with a major tick at each axis entry and a shorter minor tick halfway between
 * neighbouring entries. It also draws labels, which can be dropped near the content edges.
 * RenderAxisLabels drives the whole process: it draws the base axis line and gets the entry
 * positions as interleaved x,y pixel pairs. It then picks the edge, tick direction and clip band
 * for DrawTicks, and the text alignment and x for DrawLabels, from the axis dependency and label
 * position. Ticks and labels share the inherited label paint, so ticks run first and labels re-set
 * typeface, size and color afterwards.
 */
using System;
using Android.Graphics;
using Android.Runtime;
using MikePhil.Charting.Components;
using MikePhil.Charting.Util;
using Utils = MikePhil.Charting.Util.Utils;

namespace Jalbetor.Classes.Plot.Renderer
{
    using System;
    using Android.Graphics;
    using MikePhil.Charting.Components;
    using MikePhil.Charting.Util;

    /// <summary>
    /// Renderer class for the YAxis in 2D charts.
    /// </summary>
    public class YAxisRenderer : MikePhil.Charting.Renderer.YAxisRenderer
    {
        /// <summary>
        /// Held in pixels; the TicksLength setter converts from dp.
        /// </summary>
        private float _ticksLength;
        private readonly RectF _ticksClippingRect = new RectF();

        /// <summary>
        /// Indicates if ticks should be drawn/rendered next to the axis.
        /// </summary>
        public bool DrawTicksEnabled { get; set; } = true;

        /// <summary>
        /// Defaults to transparent, so ticks are drawn but invisible until a color is set.
        /// </summary>
        public int TickColor { get; set; } = (int)Color.Transparent;


        /// <summary>
        /// JNI handle constructor, used when an existing Java object is wrapped. It skips the setup
        /// below, so the tick length stays 0.
        /// </summary>
        protected YAxisRenderer(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public YAxisRenderer(ViewPortHandler viewPortHandler, YAxis yAxis, Transformer trans)
            : base(viewPortHandler, yAxis, trans)
        {
            TicksLength = 5.0f;
            // Used later as the horizontal gap between the content edge and the label text.
            yAxis.XOffset = 6.0f;
        }

        /// <summary>
        /// The length of the ticks. 
        /// </summary>
        public float TicksLength
        {
            // Returns pixels. After setting 5, reading gives the pixel equivalent, which differs
            // from 5 on screens that are not at baseline density.
            get => _ticksLength;
            set => _ticksLength = Utils.ConvertDpToPixel(value);
        }

        /// <summary>
        /// Only use for minor ticks. 
        /// Set to 0 (default) to use the axis line width.
        /// </summary>
        public float MinorTicksStrokeWidth { get; set; }

        /// <summary>
        /// Only use for major ticks.
        /// Set to 0 (default) to use the axis line width.
        /// </summary>
        public float MajorTicksStrokeWidth { get; set; }

        /// <summary>
        /// Does not render the axis line here.
        /// </summary>
        /// <param name="c"></param>
        public override void RenderAxisLine(Android.Graphics.Canvas c)
        {
            // Do nothing as the axis line is drawn with the labels. 
        }

        /// <summary>
        /// Renders the axis labels. Some modifications wre done so that ticks could be drawn.
        /// </summary>
        /// <param name="c"></param>
        public override void RenderAxisLabels(Android.Graphics.Canvas c)
        {
            // RenderAxisLine is overridden to do nothing, so the base axis line is drawn from here
            // instead. This call comes before the Enabled check, which only governs the ticks and
            // labels below.
            DrawAxisLine(c);

            if (!MYAxis.Enabled)
            {
                return;
            }

            if (!DrawTicksEnabled && !MYAxis.IsDrawLabelsEnabled)
            {
                return;
            }

            var dependency = MYAxis.GetAxisDependency();
            // Holds x,y pairs per entry, with the y pixel at odd indexes. Only the y values are
            // read by the tick and label code.
            float[] positions = GetTransformedPositions();

            // Adding drawing of ticks

            if (DrawTicksEnabled)
            {
                // A left axis starts its ticks at the content left edge. InsideChart points them
                // right, into the plot; otherwise they point left. With a 10 px tick length, major
                // ticks end at left+10 or left−10, and minor ticks end at 7 px.
                if (dependency == YAxis.AxisDependency.Left)
                {
                    if (MYAxis.LabelPosition == YAxis.YAxisLabelPosition.InsideChart)
                    {
                        DrawTicks(c, positions, MYAxis.LabelPosition, GetTicksClippingRect(MYAxis.LabelPosition),
                            MViewPortHandler.ContentLeft(), MViewPortHandler.ContentLeft() + _ticksLength,
                            MViewPortHandler.ContentLeft() + _ticksLength * 0.7f);
                    }
                    else
                    {
                        DrawTicks(c, positions, MYAxis.LabelPosition, GetTicksClippingRect(MYAxis.LabelPosition),
                            MViewPortHandler.ContentLeft(),
                            MViewPortHandler.ContentLeft() - _ticksLength,
                            MViewPortHandler.ContentLeft() - _ticksLength * 0.7f);
                    }
                }
                else
                {
                    // A right axis mirrors the left case: inside ticks point left from the content
                    // right edge, and outside ticks point right.
                    if (MYAxis.LabelPosition == YAxis.YAxisLabelPosition.InsideChart)
                    {
                        DrawTicks(c, positions, MYAxis.LabelPosition, GetTicksClippingRect(MYAxis.LabelPosition),
                            MViewPortHandler.ContentRight(), MViewPortHandler.ContentRight() - _ticksLength,
                            MViewPortHandler.ContentRight() - _ticksLength * 0.7f);
                    }
                    else
                    {
                        DrawTicks(c, positions, MYAxis.LabelPosition, GetTicksClippingRect(MYAxis.LabelPosition),
                            MViewPortHandler.ContentRight(),
                            MViewPortHandler.ContentRight() + _ticksLength,
                            MViewPortHandler.ContentRight() + _ticksLength * 0.7f);
                    }
                }
            }

            // Draw the labels

            if (MYAxis.IsDrawLabelsEnabled)
            {
                MAxisLabelPaint.SetTypeface(MYAxis.Typeface);
                MAxisLabelPaint.TextSize = MYAxis.TextSize;
                MAxisLabelPaint.Color = new Color(MYAxis.TextColor);

                float xoffset = MYAxis.XOffset;
                // Lowers the baseline by the height of "A" divided by 2.5, plus YOffset, so the
                // text sits roughly centred on its tick line. For example, a 25 px height gives 10
                // px plus YOffset.
                float yoffset = Utils.CalcTextHeight(MAxisLabelPaint, "A") / 2.5f + MYAxis.YOffset;

                if (dependency == YAxis.AxisDependency.Left)
                {
                    if (MYAxis.LabelPosition == YAxis.YAxisLabelPosition.InsideChart)
                    {
                        // The alignment makes text grow away from the anchor x. Inside-left labels
                        // start xoffset to the right of the left edge. Outside-left labels end
                        // xoffset to the left of it.
                        MAxisLabelPaint.TextAlign = Paint.Align.Left;
                        var x = MViewPortHandler.OffsetLeft() + xoffset;
                        DrawLabels(c, positions, MYAxis.LabelPosition, x, yoffset);
                    }
                    else
                    {
                        MAxisLabelPaint.TextAlign = Paint.Align.Right;
                        var x = MViewPortHandler.OffsetLeft() - xoffset;
                        DrawLabels(c, positions, MYAxis.LabelPosition, x, yoffset);
                    }
                }
                else
                {
                    if (MYAxis.LabelPosition == YAxis.YAxisLabelPosition.InsideChart)
                    {
                        // On the right axis the alignment is reversed: inside labels end xoffset
                        // before the right edge, and outside labels start xoffset after it.
                        MAxisLabelPaint.TextAlign = Paint.Align.Right;
                        var x = MViewPortHandler.ContentRight() - xoffset;
                        DrawLabels(c, positions, MYAxis.LabelPosition, x, yoffset);
                    }
                    else
                    {
                        MAxisLabelPaint.TextAlign = Paint.Align.Left;
                        var x = MViewPortHandler.ContentRight() + xoffset;
                        DrawLabels(c, positions, MYAxis.LabelPosition, x, yoffset);
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the rectangle extended by the axis width to clip drawing of ticks or grid lines whenever the axis is inverted.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        protected RectF GetTicksClippingRect(YAxis.YAxisLabelPosition position)
        {
            var viewPortHandler = MViewPortHandler;

            // The clip band is one tick length wide and spans content top to bottom, on the side
            // the ticks point to. This matches the directions chosen in RenderAxisLabels.
            if (MYAxis.GetAxisDependency() == YAxis.AxisDependency.Left)
            {
                if (position == YAxis.YAxisLabelPosition.InsideChart)
                {
                    _ticksClippingRect.Set(viewPortHandler.ContentLeft(), viewPortHandler.ContentTop(),
                        viewPortHandler.ContentLeft() + _ticksLength, viewPortHandler.ContentBottom());
                }
                else
                {
                    _ticksClippingRect.Set(viewPortHandler.ContentLeft() - _ticksLength, viewPortHandler.ContentTop(),
                        viewPortHandler.ContentLeft(), viewPortHandler.ContentBottom());
                }
            }
            else
            {
                if (position == YAxis.YAxisLabelPosition.InsideChart)
                {
                    _ticksClippingRect.Set(viewPortHandler.ContentRight() - _ticksLength, viewPortHandler.ContentTop(),
                        viewPortHandler.ContentRight(),
                        viewPortHandler.ContentBottom());
                }
                else
                {
                    _ticksClippingRect.Set(viewPortHandler.ContentRight(), viewPortHandler.ContentTop(),
                        viewPortHandler.ContentRight() + _ticksLength,
                        viewPortHandler.ContentBottom());
                }
            }

            // A negative inset grows the band by AxisLineWidth above and below. Ticks lying
            // exactly on the content top or bottom are then not cut through their stroke. With a
            // width of 1, the band reaches 1 px past each edge.
            _ticksClippingRect.Inset(0, -MYAxis.AxisLineWidth);

            return _ticksClippingRect;
        }

        /// <summary>
        /// draws the axis line
        /// </summary>
        /// <param name="c"></param>
        protected virtual void DrawAxisLine(Android.Graphics.Canvas c)
        {
            base.RenderAxisLine(c);
        }

        /// <summary>
        /// draws the y-axis major and minor ticks to the screen
        /// </summary>
        protected virtual void DrawTicks(Canvas c, float[] positions, YAxis.YAxisLabelPosition position, RectF clipRect,
            float xStart, float xStop, float xMinorStop)
        {
            // Save and RestoreToCount bracket the clip, so it limits only these ticks and not the
            // labels drawn later.
            int clipRestoreCount = c.Save();
            c.ClipRect(clipRect);

            MAxisLabelPaint.Color = new Color(TickColor);
            MAxisLabelPaint.SetPathEffect(null);

            for (int i = 0; i < MYAxis.MEntryCount; i++)
            {
                MAxisLabelPaint.StrokeWidth = MajorTicksStrokeWidth > 0
                    ? MajorTicksStrokeWidth
                    : MYAxis.AxisLineWidth;

                // Each entry gets a major tick, whatever its value.
                var y = positions[i * 2 + 1];

                c.DrawLine(xStart, y, xStop, y, MAxisLabelPaint);

                // No minor tick follows the last entry, so n entries give n major and n−1 minor
                // ticks.
                if (i < MYAxis.MEntryCount - 1)
                {
                    MAxisLabelPaint.StrokeWidth = MinorTicksStrokeWidth > 0
                        ? MinorTicksStrokeWidth
                        : MYAxis.AxisLineWidth;

                    // The minor tick sits midway between this entry's y and the next. For example,
                    // y values of 100 and 140 put it at 120.
                    y = (positions[i * 2 + 1] + positions[i * 2 + 3]) * 0.5f;

                    c.DrawLine(xStart, y, xMinorStop, y, MAxisLabelPaint);
                }
            }

            c.RestoreToCount(clipRestoreCount);
        }

        /// <summary>
        /// draws the y-labels on the specified x-position
        /// </summary>
        /// <param name="fixedPosition"></param>
        protected virtual void DrawLabels(Canvas c, float[] positions, YAxis.YAxisLabelPosition position,
            float fixedPosition, float offset)
        {
            // Half the text size serves as a rough label half-height. This margin keeps inside
            // labels from being cut at the content top or bottom.
            double lineHeight = MYAxis.TextSize * 0.5;

            var isInside = position == YAxis.YAxisLabelPosition.InsideChart;

            // With a TextSize of 20 and a content top of 50, inside labels at y ≤ 60 are skipped.
            var top = MViewPortHandler.ContentTop() + lineHeight; // underestimated height
            var bottom = MViewPortHandler.ContentBottom() -
                         lineHeight; // underestimated height
            
            
            // The bottom and top entries are dropped unless their flags are on. For example, with
            // 6 entries and both flags off, only indexes 1 to 4 are drawn.
            var firstIndex = MYAxis.IsDrawBottomYLabelEntryEnabled ? 0 : 1;
            var lastIndex = MYAxis.IsDrawTopYLabelEntryEnabled
                ? MYAxis.MEntryCount
                : (MYAxis.MEntryCount - 1);

            for (int i = firstIndex; i < lastIndex; i++)
            {
                var y = positions[i * 2 + 1];

                var label = MYAxis.GetFormattedLabel(i);

                // Skip labels that would be cut off by the edges of the axis.
                if (isInside)
                {
                    // Only inside labels are trimmed at the edges; labels outside the chart are
                    // always drawn.
                    if (y <= top || y >= bottom)
                    {
                        continue;
                    }
                }

                // The baseline is set at the tick y plus the offset computed in RenderAxisLabels.
                // The text alignment set there decides which side of fixedPosition the text
                // extends to.
                c.DrawText(label, fixedPosition, y + offset, MAxisLabelPaint);
            }
        }
    }
}
