/*
 * Draws the vertical amplitude trace of the BscanView at its cursor column, with depth on the Y
 * axis and amplitude percent on the X axis. For each data set, YBounds first converts the visible
 * Y range into pixel rows. GeneratePath then samples raw amplitudes for those rows, applies the
 * configured gain and builds a closed path. The path is filled and outlined, and an optional
 * horizontal marker is drawn at the cursor depth. The base class's values, highlights and extras
 * are suppressed by empty overrides.
 */
using System;
using Android.Graphics;
using Java.Lang.Ref;
using CoreLibrary;
using CoreLibrary.Utils;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Interfaces.Dataprovider;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;
using Jalbetor.Classes.Plot;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot.Renderer
{
    /// <summary>
    /// Draws a BscanVAScan view.
    /// </summary>
    public class BscanVAscanDataRenderer : LineChartRenderer
    {
        /// <summary>
        /// The view is held weakly, so the renderer does not keep it alive; View can therefore
        /// return null once it has been collected.
        /// </summary>
        private readonly Java.Lang.Ref.WeakReference _weakView;

        /// <summary>
        /// A separate paint keeps the marker's style from being changed by the per-data-set edits
        /// made to MRenderPaint.
        /// </summary>
        private readonly Paint _markerPaint;

        /// <summary>
        /// Reused on every draw so that no bounds object is allocated per frame; it is overwritten
        /// by Set each time.
        /// </summary>
        private readonly YBounds _yBounds = new YBounds();

        /// <summary>
        /// Gets or sets a value indicating whether the data should be drawn inverted.
        /// </summary>
        public bool Inverted { get; set; }

        protected BscanVAscanDataRenderer(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public BscanVAscanDataRenderer(BscanView view, BscanAscanChart chart) : base(chart, chart.Animator, chart.ViewPortHandler)
        {
            _weakView = new Java.Lang.Ref.WeakReference(view);

            // Create marker paint
            _markerPaint = new Paint(PaintFlags.AntiAlias);
            _markerPaint.SetStyle(Paint.Style.Stroke);
            _markerPaint.SetPathEffect(null);

            // These go through the property setters below, so the width is converted from dp like
            // any later assignment.
            MarkerColor = Color.Blue;
            MarkerWidth = 1;
        }

        /// <summary>
        /// Gets or sets the width of the marker.
        /// </summary>
        public float MarkerWidth
        {
            set
            {
                // The value is taken in dp and stored in pixels; for example, 1 dp becomes 3 px on
                // a display with a density of 3.
                _markerPaint.StrokeWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the marker.
        /// </summary>
        public Color MarkerColor
        {
            set
            {
                _markerPaint.Color = value;
            }
        }

        /// <summary>
        /// Gets the BscanVAscanView
        /// </summary>
        protected BscanView View
        {
            get { return (BscanView)_weakView?.Get(); }
        }

        /// <inheritdoc/>
        public override void DrawExtras(Canvas c)
        {
        }

        /// <inheritdoc/>
        public override void DrawHighlighted(Canvas c, MikePhil.Charting.Highlight.Highlight[] indices)
        {
        }

        /// <summary>
        /// Left empty so that no per-point value labels are drawn over the trace.
        /// </summary>
        public override void DrawValues(Canvas c)
        {
        }

        /// <inheritdoc/>
        protected override void DrawDataSet(Canvas c, ILineDataSet dataSet)
        {
            var data = View;
            if (data.Data != null)
            {
                // The line width and dash effect are copied from the data set onto the shared
                // render paint, so both must be reset or overwritten before the paint is used for
                // anything else.
                MRenderPaint.StrokeWidth = dataSet.LineWidth;
                MRenderPaint.SetPathEffect(dataSet.DashPathEffect);

                // get the visible data y-bounds
                _yBounds.Set(data, MChart, dataSet.AxisDependency);

                // Fill path
                Path path = MGenerateFilledPathBuffer;
                // The visible rows are widened by one row on each side so that the trace reaches
                // the content edges. GeneratePath clamps the result to the rows that exist.
                GeneratePath(_yBounds.Min - 1, _yBounds.Max + 1, path);
                // The path is built in chart values (amplitude percent, depth) and converted to
                // pixels in place.
                MChart.GetTransformer(dataSet.AxisDependency).PathValueToPixel(path);

                if (dataSet.IsDrawFilledEnabled)
                {
                    // The alpha byte comes from FillAlpha and the RGB comes from FillColor. For
                    // example, FillAlpha 128 and FillColor 0xFF336699 give 0x80336699.
                    int color = dataSet.FillAlpha << 24 | dataSet.FillColor & 0x00FFFFFF;
                    MRenderPaint.SetStyle(Paint.Style.Fill);
                    MRenderPaint.Color = new Color(color);
                    c.DrawPath(path, MRenderPaint);
                }

                // The outline is drawn after the fill so that it stays visible on top of it.
                MRenderPaint.SetStyle(Paint.Style.Stroke);
                MRenderPaint.Color = new Color(dataSet.Color);
                c.DrawPath(path, MRenderPaint);
                // The dash effect is cleared so that later drawing with the shared paint is not
                // dashed.
                MRenderPaint.SetPathEffect(null);
            }

            bool drawMarkers = ((LineChart)MChart).IsDrawMarkersEnabled;
            if (drawMarkers)
            {
                var plot = View;

                float yValue = (float)CoreLibrary.Utils.MathHelper.ToMeasureValue(plot.RealCursorYUnit, plot.Unit);
                // Only the Y pixel of this point is used. The X value is computed solely to form
                // the pair that GetPixelForValues needs.
                float xValue = plot.GetAmplitudePercent(plot.RealCursorX, plot.RealCursorY);

                var transformer = MChart.GetTransformer(dataSet.AxisDependency);
                var values = transformer.GetPixelForValues(xValue, yValue);

                float yPos = (float)values.Y;

                // The marker is a horizontal line spanning the full content width at the cursor
                // depth.
                c.DrawLine(MChart.ContentRect.Left, yPos, MChart.ContentRect.Right, yPos, _markerPaint);
            }
        }

        /// <summary>
        /// Generates the path that is used for data filling.
        /// </summary>
        /// <param name="startIndex">The starting point of the dataset.</param>
        /// <param name="endIndex">The ending point of the dataset.</param>
        /// <param name="outputPath">The output path.</param>
        private void GeneratePath(int startIndex, int endIndex, Path outputPath)
        {
            var view = View;
            var config = view.Config;
            float gain = (float)CoreLibrary.Utils.MathHelper.GetCalculatedGain(config.ColorGain);
            var unit = view.Unit;

            // The number of rows is the height of MaxArea, so valid sample indices run from 0 to
            // count - 1.
            int count = view.MaxArea.Height();

            int cursorX = view.RealCursorX;

            float xChartMin = MChart.XChartMin;
            float xChartMax = MChart.XChartMax;

            // This is the zero-amplitude baseline: the left edge normally, or the right edge when
            // Inverted.
            float x = Inverted ? xChartMax : xChartMin;

            // The requested range is clamped to the existing rows. For example, -2 to 600 with 480
            // rows becomes 0 to 479.
            startIndex = Math.Max(startIndex, 0);
            endIndex = Math.Min(endIndex, count - 1);

            CoordTransform(startIndex, out float vx, out float vy);

            outputPath.Reset();
            outputPath.MoveTo(x, vy);
            // The path starts on the baseline at the first row's depth and then steps out to that
            // row's amplitude. In inverted mode amplitudes are mirrored, so with xChartMax 100 a
            // value of 30 is placed at 70.
            outputPath.LineTo(Inverted ? xChartMax - vx : vx, vy);

            // create a new path
            for (int i = startIndex + 1; i <= endIndex; i++)
            {
                CoordTransform(i, out vx, out vy);

                outputPath.LineTo(Inverted ? xChartMax - vx : vx, vy);
            }

            // The path returns to the baseline at the last row's depth, which closes the area
            // under the trace so that it can be filled.
            outputPath.LineTo(x, vy);

            void CoordTransform(int index, out float xPos, out float yPos)
            {
                // The raw amplitude at the cursor column is multiplied by the gain before it is
                // converted to a percent.
                xPos = Jalbetor.Utils.MathHelper.AmplitudeToPercent(view.GetRawAmplitude(cursorX, index) * gain);
                // The depth uses index + 1, so row 0 is plotted at the depth of the first pixel
                // rather than at zero.
                yPos = (float)CoreLibrary.Utils.MathHelper.ToMeasureValue(config.PxToMm(index + 1, true), unit);
            }
        }


        /// <summary>
        /// Converts the chart's visible Y range into a range of pixel rows of the view's data. The
        /// two MPPointD instances are reused as output buffers for every lookup.
        /// </summary>
        protected class YBounds
        {
            private readonly MPPointD _lowestVisibleY = MPPointD.GetInstance(0.0, 0.0);
            private readonly MPPointD _highestVisibleY = MPPointD.GetInstance(0.0, 0.0);

            /// <summary>
            /// Min and Max are row indices and can fall outside the data, for example below zero;
            /// callers clamp them.
            /// </summary>
            public int Min;
            public int Max;
            public int Range;

            protected float GetLowestVisibleY(IBarLineScatterCandleBubbleDataProvider chart, YAxis.AxisDependency dependency)
            {
                RectF contentRect = chart.ContentRect;
                bool inverted = chart.IsInverted(dependency);
                // The value under the bottom edge of the content is read, or under the top edge
                // when the axis is inverted, which is where the lowest Y value is drawn.
                chart.GetTransformer(dependency).GetValuesByTouchPoint(contentRect.Left, inverted ? contentRect.Top : contentRect.Bottom, _lowestVisibleY);
                // The result is limited to the chart's minimum Y, so zooming or panning can never
                // report a value below the data.
                return (float)Math.Max(chart.YChartMin, _lowestVisibleY.Y);
            }

            protected float GetHighestVisibleY(IBarLineScatterCandleBubbleDataProvider chart, YAxis.AxisDependency dependency)
            {
                RectF contentRect = chart.ContentRect;
                bool inverted = chart.IsInverted(dependency);
                // This mirrors GetLowestVisibleY, using the opposite edge and capping the result
                // at the chart's maximum Y.
                chart.GetTransformer(dependency).GetValuesByTouchPoint(contentRect.Left, inverted ? contentRect.Bottom : contentRect.Top, _highestVisibleY);

                return (float)Math.Min(chart.YChartMax, _highestVisibleY.Y);
            }

            public void Set(BscanView view, IBarLineScatterCandleBubbleDataProvider chart, YAxis.AxisDependency dependency)
            {
                var unit = view.Unit;

                // Both visible values are converted from the display unit back to millimetres
                // before being converted to pixels.
                double minMeasure = CoreLibrary.Utils.MathHelper.ToMeasureValueRevert(GetLowestVisibleY(chart, dependency), unit);
                double maxMeasure = CoreLibrary.Utils.MathHelper.ToMeasureValueRevert(GetHighestVisibleY(chart, dependency), unit);

                var config = view.Config;
                // convert to pixel
                Min = (int)Math.Floor(config.MmToPx(minMeasure, true)) - 1;
                Max = (int)Math.Ceiling(config.MmToPx(maxMeasure, true)) - 1;

                Range = Max - Min;
            }
        }
    }
}
