using System;
using Jalbetor.UI.Plots;
using MikePhil.Charting.Components;
using MikePhil.Charting.Util;
using Android.Graphics;
using Android.Runtime;
using Utils = MikePhil.Charting.Util.Utils;

namespace Jalbetor.Classes.Plot.Renderer
{
    using System;
    using Android.Graphics;
    using MikePhil.Charting.Components;
    using MikePhil.Charting.Util;

    /// <summary>
    /// Renderer class for the XAxis in 2D charts.
    /// </summary>
    public class XAxisRenderer:MikePhil.Charting.Renderer.XAxisRenderer
    {
        /// <summary>
        /// Stored in pixels, because the TicksLength setter converts from dp before storing.
        /// </summary>
        private float _ticksLength;
        /// <summary>
        /// Reused across frames as interleaved x,y pairs and reallocated only when the entry count
        /// changes.
        /// </summary>
        private float[] _transformedPositionsBuffer = new float[2];
        private readonly RectF _ticksClippingRect = new RectF();

        /// <summary>
        /// JNI handle constructor needed by the Xamarin binding when Java creates or hands back
        /// this renderer.
        /// </summary>
        protected XAxisRenderer(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewPortHandler"></param>
        /// <param name="xAxis"></param>
        /// <param name="trans"></param>
        public XAxisRenderer(ViewPortHandler viewPortHandler, XAxis xAxis, Transformer trans)
            : base(viewPortHandler, xAxis, trans)
        {
            
            // Ticks are on by default. The setter below converts 5 dp to pixels, so on a 2x
            // density screen _ticksLength becomes 10 px.
            DrawTicksEnabled = true;
            TicksLength = 5.0f;
        }

        /// <summary>
        /// The color of the ticks.
        /// </summary>
        public int TickColor { get; set; } = (int)Color.Transparent;

        /// <summary>
        /// Indicates if ticks should be drawn/rendered next to the axis.
        /// </summary>
        public bool DrawTicksEnabled { get; set; }

        /// <summary>
        /// The length of the ticks.
        /// </summary>
        public float TicksLength
        {
            get => _ticksLength;
            // The value is converted to pixels on set while get returns pixels, so reading the
            // property and assigning it back scales it by the density twice.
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
            // The axis line is drawn here, before the enabled check, because RenderAxisLine is a
            // no-op. It is therefore drawn even when the axis is disabled.
            DrawAxisLine(c);

            if (!MXAxis.Enabled)
            {
                return;
            }

            // Nothing else to draw when both ticks and labels are off, so skip the position
            // transform.
            if (!DrawTicksEnabled && !MXAxis.IsDrawLabelsEnabled)
            {
                return;
            }

            // The same transformed buffer is shared by the tick and label passes, so neither may
            // modify it.
            var positions = GetTransformedPositions();

            if (DrawTicksEnabled)
            {
                if (MXAxis.Position == XAxis.XAxisPosition.Top)
                {
                    // Outside the top edge, ticks grow upward (negative y). Minor ticks are 70% of
                    // the major length: 10 px major gives 7 px minor.
                    DrawTicks(c, positions, MXAxis.Position, GetTicksClippingRect(MXAxis.Position),
                        MViewPortHandler.ContentTop(), MViewPortHandler.ContentTop() - _ticksLength,
                        MViewPortHandler.ContentTop() - _ticksLength * 0.7f);
                }
                else if (MXAxis.Position == XAxis.XAxisPosition.TopInside)
                {
                    // Inside ticks grow into the content area, the opposite direction from Top.
                    DrawTicks(c, positions, MXAxis.Position, GetTicksClippingRect(MXAxis.Position),
                        MViewPortHandler.ContentTop(), MViewPortHandler.ContentTop() + _ticksLength,
                        MViewPortHandler.ContentTop() + _ticksLength * 0.7f);
                }
                else if (MXAxis.Position == XAxis.XAxisPosition.Bottom)
                {
                    DrawTicks(c, positions, MXAxis.Position, GetTicksClippingRect(MXAxis.Position),
                        MViewPortHandler.ContentBottom(), MViewPortHandler.ContentBottom() + _ticksLength,
                        MViewPortHandler.ContentBottom() + _ticksLength * 0.7f);
                }
                else if (MXAxis.Position == XAxis.XAxisPosition.BottomInside)
                {
                    DrawTicks(c, positions, MXAxis.Position, GetTicksClippingRect(MXAxis.Position),
                        MViewPortHandler.ContentBottom(), MViewPortHandler.ContentBottom() - _ticksLength,
                        MViewPortHandler.ContentBottom() - _ticksLength * 0.7f);
                }
                else
                { // BOTH SIDED
                    // Any position not matched above is treated as both sides, so ticks are drawn
                    // at both the top and the bottom edge.
                    DrawTicks(c, positions, XAxis.XAxisPosition.Top, GetTicksClippingRect(XAxis.XAxisPosition.Top),
                        MViewPortHandler.ContentTop(), MViewPortHandler.ContentTop() - _ticksLength,
                        MViewPortHandler.ContentTop() - _ticksLength * 0.7f);
                    DrawTicks(c, positions, XAxis.XAxisPosition.Bottom, GetTicksClippingRect(XAxis.XAxisPosition.Bottom),
                        MViewPortHandler.ContentBottom(), MViewPortHandler.ContentBottom() + _ticksLength,
                        MViewPortHandler.ContentBottom() + _ticksLength * 0.7f);
                }
            }

            if (MXAxis.IsDrawLabelsEnabled)
            {
                // The paint is shared with DrawTicks, which changes color and stroke width, so the
                // text settings must be restored before labels are drawn.
                MAxisLabelPaint.SetTypeface(MXAxis.Typeface);
                MAxisLabelPaint.TextSize = MXAxis.TextSize;
                MAxisLabelPaint.Color = new Color(MXAxis.TextColor);

                float yoffset = MXAxis.YOffset;

                // useful for multiple lines
                var anchor = MPPointF.GetInstance(0, 0);

                if (MXAxis.Position == XAxis.XAxisPosition.Top)
                {
                    // Top
                    anchor.X = 0.5f; // center
                    // An anchor Y of 1 puts the text's bottom at the given y, so top labels sit
                    // above the content edge.
                    anchor.Y = 1f; // aligned bottom
                    DrawLabels(c, positions, MXAxis.Position, MViewPortHandler.ContentTop() - yoffset, anchor);
                }
                else if (MXAxis.Position == XAxis.XAxisPosition.TopInside)
                {
                    // Top (inside)
                    anchor.X = 0.5f; // center
                    anchor.Y = 0f; // aligned top
                    DrawLabels(c, positions, MXAxis.Position, MViewPortHandler.ContentTop() + yoffset, anchor);
                }
                else if (MXAxis.Position == XAxis.XAxisPosition.Bottom)
                {
                    // Bottom
                    anchor.X = 0.5f; // center
                    anchor.Y = 0f; // aligned top
                    DrawLabels(c, positions, MXAxis.Position, MViewPortHandler.ContentBottom() + yoffset, anchor);
                }
                else if (MXAxis.Position == XAxis.XAxisPosition.BottomInside)
                {
                    // Bottom (inside)
                    anchor.X = 0.5f; // center
                    anchor.Y = 1f; // aligned bottom
                    DrawLabels(c, positions, MXAxis.Position, MViewPortHandler.ContentBottom() - yoffset, anchor);
                }
                else
                {
                    // BOTH SIDED
                    // Top
                    anchor.X = 0.5f; // center
                    anchor.Y = 1f; // aligned bottom
                    DrawLabels(c, positions, XAxis.XAxisPosition.Top, MViewPortHandler.ContentTop() - yoffset, anchor);
                    // Bottom
                    anchor.X = 0.5f; // center
                    anchor.Y = 0f; // aligned top
                    DrawLabels(c, positions, XAxis.XAxisPosition.Bottom, MViewPortHandler.ContentBottom() + yoffset,
                        anchor);
                }

                // The anchor comes from the MPPointF pool and must be returned once, after both
                // passes of the both-sided case.
                MPPointF.RecycleInstance(anchor);
            }
        }

        /// <summary>
        /// Computes the size of the axis labels.
        /// </summary>
        protected override void ComputeSize()
        {
            // Size is measured from the label with the most characters, which is not always the
            // widest in pixels with a proportional font.
            var longest = GetLongestLabel();

            MAxisLabelPaint.SetTypeface(MXAxis.Typeface);
            MAxisLabelPaint.TextSize = MXAxis.TextSize;

            var labelSize = Utils.CalcTextSize(MAxisLabelPaint, longest);

            var labelWidth = (int) Math.Round(labelSize.Width);
            var labelHeight = (int) Math.Round(labelSize.Height);

            MXAxis.MLabelWidth = labelWidth;
            MXAxis.MLabelHeight = labelHeight;
            
            // Returns the pooled FSize from CalcTextSize. The measured values are copied into ints
            // beforehand.
            FSize.RecycleInstance(labelSize);
        }

        /// <summary>
        /// Transform axis point to pixel view.
        /// </summary>
        /// <returns>pixel positions of axis entries</returns>
        protected float[] GetTransformedPositions()
        {
            // Use the internally stored buffer to prevent re-allocation, but verify its size is correct
            if (_transformedPositionsBuffer.Length != MXAxis.MEntryCount * 2)
            {
                // Values go in the even slots. The odd y slots stay at whatever PointValuesToPixel
                // last wrote and are not read for an x-axis.
                _transformedPositionsBuffer = new float[MXAxis.MEntryCount * 2];
            }

            var positions = _transformedPositionsBuffer;
            for (var i = 0; i < positions.Length; i += 2)
            {
                // Positions are interleaved: entry k is stored at index 2k.
                positions[i] = MXAxis.MEntries[i / 2];
            }

            // Converts the values to pixels in place, so the returned array is the shared buffer
            // and is overwritten on the next call.
            MTrans.PointValuesToPixel(positions);
            return positions;
        }

        /// <summary>
        /// Calculates the rectangle extended by the axis width to clip drawing of ticks or grid lines whenever the axis is inverted.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        protected RectF GetTicksClippingRect(XAxis.XAxisPosition position)
        {

            var viewPortHandler = MViewPortHandler;

            if (position == XAxis.XAxisPosition.Top)
            {
                // The clip covers only the tick band outside the top edge, so ticks cannot spill
                // into the content area.
                _ticksClippingRect.Set(viewPortHandler.ContentLeft(), viewPortHandler.ContentTop() - _ticksLength,
                    viewPortHandler.ContentRight(), viewPortHandler.ContentTop());
            }
            else if (position == XAxis.XAxisPosition.TopInside)
            {
                _ticksClippingRect.Set(viewPortHandler.ContentLeft(), viewPortHandler.ContentTop(),
                    viewPortHandler.ContentRight(), viewPortHandler.ContentTop() + _ticksLength);
            }
            else if (position == XAxis.XAxisPosition.Bottom)
            {
                _ticksClippingRect.Set(viewPortHandler.ContentLeft(), viewPortHandler.ContentBottom(),
                    viewPortHandler.ContentRight(), viewPortHandler.ContentBottom() + _ticksLength);
            }
            else if (position == XAxis.XAxisPosition.BottomInside)
            {
                _ticksClippingRect.Set(viewPortHandler.ContentLeft(), viewPortHandler.ContentBottom() - _ticksLength,
                    viewPortHandler.ContentRight(), viewPortHandler.ContentBottom());
            }
            else
            {
                // For both-sided, the rect has zero height here. RenderAxisLabels passes explicit
                // Top and Bottom positions and never reaches this branch.
                _ticksClippingRect.Set(viewPortHandler.ContentLeft(), viewPortHandler.ContentTop(),
                    viewPortHandler.ContentRight(), viewPortHandler.ContentTop());
            }

            // A negative inset widens the rect horizontally by the axis line width, so ticks at
            // the exact left and right edges stay visible.
            _ticksClippingRect.Inset(-MXAxis.AxisLineWidth, 0);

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
        /// draws the x-axis major and minor ticks to the screen
        /// </summary>
        protected virtual void DrawTicks(Canvas c, float[] positions, XAxis.XAxisPosition position, RectF clipRect,
            float yStart, float yStop, float yMinorStop)
        {
            // The save count is kept so the clip is undone even when callers have pushed their own
            // canvas state.
            int clipRestoreCount = c.Save();
            c.ClipRect(clipRect);

            MAxisLabelPaint.Color = new Color( TickColor);
            // Clears any dash effect left on the shared paint so ticks are drawn solid.
            MAxisLabelPaint.SetPathEffect(null);

            for (int i = 0; i < MXAxis.MEntryCount; i++)
            {
                MAxisLabelPaint.StrokeWidth = MajorTicksStrokeWidth > 0
                    ? MajorTicksStrokeWidth
                    : MXAxis.AxisLineWidth;

                var x = positions[i * 2];

                c.DrawLine(x, yStart, x, yStop, MAxisLabelPaint);

                // Each minor tick sits halfway between two majors, so the last entry has none.
                // With majors at x=100 and x=140, the minor is at x=120.
                if (i < MXAxis.MEntryCount - 1)
                {
                    MAxisLabelPaint.StrokeWidth = MinorTicksStrokeWidth > 0
                        ? MinorTicksStrokeWidth
                        : MXAxis.AxisLineWidth;

                    x = (positions[i * 2] + positions[(i + 1) * 2]) * 0.5f;

                    c.DrawLine(x, yStart, x, yMinorStop, MAxisLabelPaint);
                }
            }

            c.RestoreToCount(clipRestoreCount);
        }

        /// <summary>
        /// draws the x-labels on the specified y-position
        /// </summary>
        /// <param name="pos"></param>
        protected virtual void DrawLabels(Canvas c, float[] positions, XAxis.XAxisPosition position, float pos,
            MPPointF anchor)
        {
            // Labels are centered on x, so the half-width is the margin needed to keep them off
            // the edges.
            var halfLabelWidth = MXAxis.MLabelWidth * 0.5;

            // Edge skipping applies only to the inside positions, where clipped text would overlap
            // the content area.
            var isTopOrBottomAxisLabel = position == XAxis.XAxisPosition.TopInside ||
                                         position == XAxis.XAxisPosition.BottomInside;

            var left = MViewPortHandler.ContentLeft() + halfLabelWidth;
            var right = MViewPortHandler.ContentRight() - halfLabelWidth;

            for (int i = 0; i < MXAxis.MEntryCount; i++)
            {
                var x = positions[i*2];
                var label = MXAxis.GetFormattedLabel(i);

                if (isTopOrBottomAxisLabel)
                {
                    // Skip labels that would be cut off by the edges of the axis.
                    if (x <= left || x >= right)
                    {
                        continue;
                    }
                }

                // The final 0 is the label rotation angle in degrees.
                DrawLabel(c, label, x, pos, anchor, 0);
                
            }

        }


        /// <summary>
        /// Gets the longest lnegth label.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetLongestLabel()
        {
            // If no label has text, the result is empty and the measured size is zero.
            var longest = "";

            for (int i = 0; i < MXAxis.MEntries.Count; i++)
            {
                var text = MXAxis.GetFormattedLabel(i);
                // Null labels are ignored. On equal lengths the first label found is kept.
                if (text != null && longest.Length < text.Length)
                {
                    longest = text;
                }
            }

            return longest;
        }
    }
}
