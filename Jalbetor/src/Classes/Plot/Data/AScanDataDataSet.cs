/*
 * Draws an A-scan trace as one stroked polyline on a chart canvas. Draw asks the nested XBounds
 * helper for the whole-number X window visible in the chart's content rectangle and widens it by
 * one sample on each side. It then passes that window to GeneratePath, which builds the polyline
 * in data units with one vertex per sample index. The chart's transformer maps the path to pixels,
 * and it is stroked with a private Paint whose width and colour the LineWidth and SetColor
 * overrides keep in step. The Path and XBounds instances live in fields and are reused on every
 * call.
 */
using Android.Graphics;
using CoreLibrary.Utils;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Dataprovider;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;
using System;

namespace Jalbetor.Classes.Plot.Data
{
    public sealed class AscanDataDataSet : LineDataSet, IAscanDrawableDataSet
    {
        private readonly Paint _paint;
        private readonly Path _pathBuffer = new Path();
        /// <summary>
        /// Reused on every Draw; it holds the visible X window from the last Set call only.
        /// </summary>
        private readonly XBounds _xBounds = new XBounds();

        #region XBounds

        internal class XBounds
        {
            public int Min;
            public int Max;
            public int Range;

            /// <summary>
            /// Output buffers for GetValuesByTouchPoint, so each Set call writes into the same
            /// point objects instead of creating new ones.
            /// </summary>
            private readonly MikePhil.Charting.Util.MPPointD _lowestVisibleX = MikePhil.Charting.Util.MPPointD.GetInstance(0, 0);
            private readonly MikePhil.Charting.Util.MPPointD _highestVisibleX = MikePhil.Charting.Util.MPPointD.GetInstance(0, 0);

            private float GetLowestVisibleX(IBarLineScatterCandleBubbleDataProvider chart, YAxis.AxisDependency dependency)
            {
                RectF r = chart.ContentRect;
                // Converts the top-left pixel of the content rectangle back to data coordinates;
                // only the X part is used.
                chart.GetTransformer(dependency).GetValuesByTouchPoint(r.Left, r.Top, _lowestVisibleX);
                // Clamps to the chart's minimum X, so a view panned past the start of the data
                // never reports a lower bound below it.
                return (float)Math.Max(chart.XChartMin, _lowestVisibleX.X);
            }

            private float GetHighestVisibleX(IBarLineScatterCandleBubbleDataProvider chart, YAxis.AxisDependency dependency)
            {
                RectF r = chart.ContentRect;
                chart.GetTransformer(dependency).GetValuesByTouchPoint(r.Right, r.Top, _highestVisibleX);
                // Clamps to the chart's maximum X, mirroring the lower bound.
                return (float)Math.Min(chart.XChartMax, _highestVisibleX.X);
            }

            /// <summary>Calculates the minimum and maximum X values as well as the range between them.</summary>
            /// <param name="view">The view we are drawing data for.</param>
            /// <param name="chart">The chart associated with the entity.</param>
            /// <param name="dependency">The axis dependency to use.</param>
            public void Set(AscanView view, IBarLineScatterCandleBubbleDataProvider chart, YAxis.AxisDependency dependency)
            {
                float low = GetLowestVisibleX(chart, dependency);
                float high = GetHighestVisibleX(chart, dependency);
                // Floor and ceiling round outward so partly visible samples at both edges are
                // kept, e.g. low 10.4 and high 99.2 give Min 10, Max 100, Range 90.
                Min = (int)Math.Floor(low);
                Max = (int)Math.Ceiling(high);
                Range = Max - Min;
            }
        }

        #endregion

        #region Construction

        /// <summary>One dimensional data set.</summary>
        /// <param name="label">Label of the data set.</param>
        public AscanDataDataSet(string label) : base(null, label)
        {
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.SetPathEffect(null);
        }

        #endregion

        #region Properties

        public override float LineWidth
        {
            get => base.LineWidth;
            set
            {
                base.LineWidth = value;
                // Reads back through the getter, so the paint gets the value as the base class
                // stores it.
                _paint.StrokeWidth = LineWidth;
            }
        }

        #endregion

        #region Functions

        public override void SetColor(int color, int alpha)
        {
            base.SetColor(color, alpha);
            // Copies the base class colour into the private paint, because Draw strokes with
            // _paint and not through the base class rendering.
            _paint.Color = new Color(Color);
        }

        public void Draw(Canvas c, AscanView view)
        {
            // Without sample data, returns before the bounds or the path are touched.
            if (view.Data == null) return;
            AscanChart plot = view.Plot;
            _xBounds.Set(view, plot, AxisDependency);

            Path p = _pathBuffer;
            // One extra sample on each side lets the line reach the edges of the content area
            // instead of stopping at the last whole index inside it; GeneratePath clamps this
            // widened range to the valid indices.
            GeneratePath(view, _xBounds.Min - 1, _xBounds.Max + 1, p);
            // The path is built in data units (x = sample index, y = scaled percent) and converted
            // to screen pixels only here.
            plot.GetTransformer(AxisDependency).PathValueToPixel(p);

            c.DrawPath(p, _paint);
        }

        private void GeneratePath(AscanView view, int startIndex, int endIndex, Path outputPath)
        {
            AscanConfig config = view.Config;
            // The sample count is taken from the width of MaxArea and sets the upper index clamp,
            // e.g. width 512 limits endIndex to 511.
            int noOfPixels = view.MaxArea.Width();
            startIndex = Math.Max(startIndex, 0);
            endIndex = Math.Min(endIndex, noOfPixels - 1);
            // Gain is computed once per path from the configured software gain and multiplies
            // every Y value.
            float gain = (float)CoreLibrary.Utils.MathHelper.GetCalculatedGain(config.SoftwareGain);

            CalculateValue(startIndex, out float xPos, out float yPos);
            // Reset drops the previous frame's path before the new first point is set.
            outputPath.Reset();
            outputPath.MoveTo(xPos, yPos);

            // If the clamped startIndex is not below endIndex, the loop does not run and the path
            // holds only the start point.
            for (int index = startIndex + 1; index <= endIndex; index++)
            {
                CalculateValue(index, out xPos, out yPos);
                outputPath.LineTo(xPos, yPos);
            }

            void CalculateValue(int index, out float xPos, out float yPos)
            {
                xPos = index;
                // In Abs representation, negative samples are mirrored; the raw amplitude is
                // turned into a percent and then scaled, e.g. gain 2 doubles every plotted height.
                yPos = Jalbetor.Utils.MathHelper.RawAmplitudeToPercent((config.Representation == ConfigAscanRepresentation.Abs) ? Math.Abs(view.Data[index]) : view.Data[index]) * gain;
            }
        }

        #endregion
    }
}
