/*
 * Draws the horizontal amplitude profile of a B-scan for the row under the view's cursor. Each
 * visible column's raw amplitude is scaled by the colour gain, converted to percent and traced as
 * a closed path from the chart's baseline. XBounds turns the visible X range back into column
 * indexes, GeneratePath builds the path in chart values, and DrawDataSet moves it to pixels, fills
 * it and strokes it. When the chart's markers are on, a vertical cursor line is added. The view is
 * held weakly and read through View on each draw.
 */
using Android.Graphics;
using MikePhil.Charting.Animation;
using CoreLibrary;
using System;
using CoreLibrary.Utils;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Interfaces.Dataprovider;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;
using MikePhil.Charting.Charts;
using Java.Lang;
using MikePhil.Charting.Components;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot.Renderer
{
    public class BscanHAscanDataRenderer : LineChartRenderer
    {
        /// <summary>
        /// Visible column range, recomputed by Set in each DrawDataSet call before the path is
        /// built.
        /// </summary>
        protected class XBounds
        {
            public int Min;
            public int Max;
            public int Range;

            /// <summary>
            /// Reused point buffers that receive transformer results, so no point is allocated per
            /// draw.
            /// </summary>
            private readonly MPPointD _lowestVisibleX = MPPointD.GetInstance(0, 0);
            private readonly MPPointD _highestVisibleX = MPPointD.GetInstance(0, 0);

            protected float GetLowestVisibleX(IBarLineScatterCandleBubbleDataProvider chart,
                YAxis.AxisDependency dependency)
            {
                var pos = chart.ContentRect;
                chart.GetTransformer(dependency).GetValuesByTouchPoint(pos.Left, pos.Top, _lowestVisibleX);
                // Clamped to XChartMin so the range never starts before the chart's minimum X.
                return (float) System.Math.Max(chart.XChartMin, _lowestVisibleX.X);
            }

            protected float GetHighestVisibleX(IBarLineScatterCandleBubbleDataProvider chart,
                YAxis.AxisDependency dependency)
            {
                var pos = chart.ContentRect;
                chart.GetTransformer(dependency).GetValuesByTouchPoint(pos.Right, pos.Top, _highestVisibleX);
                return (float) System.Math.Min(chart.XChartMax, _highestVisibleX.X);
            }

            public void Set(BscanView view, IBarLineScatterCandleBubbleDataProvider chart, YAxis.AxisDependency dependency)
            {
                var unit = view.Unit;
                var gMin = MathHelper.ToMeasureValueRevert(GetLowestVisibleX(chart, dependency), unit);
                var gMax = MathHelper.ToMeasureValueRevert(GetHighestVisibleX(chart, dependency), unit);

                var config = view.Config;
                // Chart values go back to millimetres and then to pixel columns; flooring the
                // start and ceiling the end keeps partly visible columns in range.
                Min = (int) System.Math.Floor(config.MmToPx(gMin, false)) - 1;
                Max = (int) System.Math.Ceiling(config.MmToPx(gMax, false)) - 1;
                Range = (Max - Min);
            }
        }

        private readonly Java.Lang.Ref.WeakReference _weakView;

        protected BscanHAscanDataRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public BscanHAscanDataRenderer(BscanView view, BscanAscanChart chart) : base(chart, chart.Animator, chart.ViewPortHandler)
        {
            _weakView = new Java.Lang.Ref.WeakReference(view);
            _markerPaint = new Paint(PaintFlags.AntiAlias);
            _markerPaint.SetStyle(Paint.Style.Stroke);
            _markerPaint.SetPathEffect(null);
            MarkerColor = Color.Blue;
            MarkerWidth = 1f;
        }

        private readonly Paint _markerPaint;

        private readonly XBounds _xBounds = new XBounds();

        /// <summary>
        /// Width in dp, converted to pixels on the paint when set.
        /// </summary>
        public float MarkerWidth
        {
            set => _markerPaint.StrokeWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(value);
        }

        public Color MarkerColor
        {
            set => _markerPaint.Color = value;
        }

        /// <summary>
        /// When true, the curve is mirrored against the chart's maximum Y and closes to the top
        /// instead of the bottom.
        /// </summary>
        public bool Inverted { get; set; }

        protected BscanView View => (BscanView) _weakView?.Get();

        protected override void DrawDataSet(Canvas c, ILineDataSet dataSet)
        {
            var view = View;
            if (view.Data != null)
            {
                MRenderPaint.StrokeWidth = dataSet.LineWidth;
                MRenderPaint.SetPathEffect(dataSet.DashPathEffect);

                _xBounds.Set(view, MChart, dataSet.AxisDependency);

                var filled = MGenerateFilledPathBuffer;
                // One extra column on each side lets the curve run past the visible edges;
                // GeneratePath clamps both ends to existing columns.
                GeneratePath(_xBounds.Min - 1, _xBounds.Max + 1, filled);
                var trans = MChart.GetTransformer(dataSet.AxisDependency);
                // The path is built in chart values and converted to pixels in place.
                trans.PathValueToPixel(filled);

                if (dataSet.IsDrawFilledEnabled)
                {
                    // FillAlpha goes into the top byte over the fill colour's RGB: alpha 0x40 with
                    // colour 0xFF00FF00 gives 0x4000FF00.
                    var fillColor = dataSet.FillAlpha << 24 | (dataSet.FillColor & 0xFFFFFF);
                    MRenderPaint.SetStyle(Paint.Style.Fill);
                    MRenderPaint.Color = new Color(fillColor);
                    c.DrawPath(filled, MRenderPaint);
                }

                MRenderPaint.SetStyle(Paint.Style.Stroke);
                MRenderPaint.Color = new Color(dataSet.Color);
                // Stroking the same closed path also draws its vertical edges down to the
                // baseline.
                c.DrawPath(filled, MRenderPaint);
                MRenderPaint.SetPathEffect(null);
            }

            // The marker is a vertical line at the cursor's X position that spans the content
            // height. It is drawn whether or not the view has data.
            if (((LineChart) MChart).IsDrawMarkersEnabled)
            {
                var value = (float) MathHelper.ToMeasureValue(view.RealCursorXUnit, view.Unit);
                var y = view.GetAmplitudePercent(view.RealCursorX, view.RealCursorY);
                var p = MChart.GetTransformer(dataSet.AxisDependency).GetPixelForValues(value, y);
                var x = (float) p.X;
                c.DrawLine(x, MChart.ContentRect.Top, x, MChart.ContentRect.Bottom, _markerPaint);
            }
        }

        private void GeneratePath(int startIndex, int endIndex, Path outputPath)
        {
            var view = View;
            var config = view.Config;
            var gain = (float) MathHelper.GetCalculatedGain(config.ColorGain);
            var unit = view.Unit;

            var maxArea = view.MaxArea.Width();
            var cursorY = view.RealCursorY;

            var minY = MChart.YChartMin;
            var maxY = MChart.YChartMax;
            // Baseline the path closes to: the bottom of the Y range normally, the top when
            // Inverted.
            var level = Inverted ? maxY : minY;

            startIndex = System.Math.Max(startIndex, 0);
            // Clamped to existing columns. If start ends up past end, the loop is skipped and the
            // path is just two vertical segments at the start column.
            endIndex = System.Math.Min(endIndex, maxArea - 1);

            float xPos;
            float yPos;
            GetLinePoints(startIndex, out xPos, out yPos);

            outputPath.Reset();

            outputPath.MoveTo(xPos, level);
            // Inverted plots maxY - yPos, so with maxY 100 an amplitude of 30 lands at 70.
            outputPath.LineTo(xPos, Inverted ? ((maxY - yPos)) : yPos);

            for (var x = (startIndex + 1); x <= endIndex; x++)
            {
                GetLinePoints(x, out xPos, out yPos);
                outputPath.LineTo(xPos, Inverted ? ((maxY - yPos)) : yPos);
            }

            outputPath.LineTo(xPos, level);

            void GetLinePoints(int index, out float xPos, out float yPos)
            {
                // Column index + 1 is converted to millimetres and then to the view's unit, so
                // column 0 sits at the position of pixel 1.
                xPos = (float) MathHelper.ToMeasureValue(config.PxToMm(index + 1, false), unit);
                yPos = Jalbetor.Utils.MathHelper.AmplitudeToPercent(view.GetRawAmplitude(index, cursorY) * gain);
            }
        }
    }
}
