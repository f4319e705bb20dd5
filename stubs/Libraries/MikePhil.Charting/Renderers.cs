// Stands in for the chart library's renderers: the line data renderer and the X and Y axis renderers.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Runtime;
using MikePhil.Charting.Animation;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Dataprovider;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Util;

namespace MikePhil.Charting.Renderer
{
    /// <summary>
    /// Draws the data of a chart.
    /// </summary>
    public abstract class DataRenderer
    {
        protected ViewPortHandler MViewPortHandler;
        protected ChartAnimator MAnimator;
        protected Paint MRenderPaint = new Paint(PaintFlags.AntiAlias);

        protected DataRenderer(ChartAnimator animator, ViewPortHandler viewPortHandler)
        {
            MAnimator = animator;
            MViewPortHandler = viewPortHandler;
            MRenderPaint.SetStyle(Paint.Style.Stroke);
        }

        protected DataRenderer(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public abstract void DrawData(Canvas c);

        public virtual void DrawValues(Canvas c)
        {
        }

        public virtual void DrawExtras(Canvas c)
        {
        }

        public virtual void DrawHighlighted(Canvas c, Highlight.Highlight[] indices)
        {
        }
    }

    /// <summary>
    /// Draws each visible line data set of a line chart.
    /// </summary>
    public class LineChartRenderer : DataRenderer
    {
        protected ILineDataProvider MChart;
        protected Path MGenerateFilledPathBuffer = new Path();

        public LineChartRenderer(ILineDataProvider chart, ChartAnimator animator, ViewPortHandler viewPortHandler)
            : base(animator, viewPortHandler)
        {
            MChart = chart;
        }

        protected LineChartRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void DrawData(Canvas c)
        {
            var data = MChart.LineData;
            if (data == null)
                return;
            foreach (var set in data.DataSets)
            {
                if (set.Visible)
                    DrawDataSet(c, set);
            }
        }

        /// <summary>
        /// Draws the entries joined by straight lines.
        /// </summary>
        protected virtual void DrawDataSet(Canvas c, ILineDataSet dataSet)
        {
            // Only LineDataSet entries are drawn, as straight segments with one color and width.
            // The library's renderer also honours cubic and stepped modes, circles, fills and the
            // animator's phase, and this stub draws none of these.
            if (!(dataSet is LineDataSet set) || set.EntryCount < 1)
                return;
            var path = MGenerateFilledPathBuffer;
            path.Reset();
            for (var i = 0; i < set.EntryCount; i++)
            {
                var e = (Entry)set.GetEntryForIndex(i);
                if (i == 0)
                    path.MoveTo(e.GetX(), e.GetY());
                else
                    path.LineTo(e.GetX(), e.GetY());
            }
            MChart.GetTransformer(set.AxisDependency).PathValueToPixel(path);
            MRenderPaint.Color = new Color(set.Color);
            MRenderPaint.StrokeWidth = set.LineWidth;
            c.DrawPath(path, MRenderPaint);
        }
    }

    /// <summary>
    /// Computes the tick values of an axis and draws its line, grid and labels.
    /// </summary>
    public abstract class AxisRenderer
    {
        protected ViewPortHandler MViewPortHandler;
        protected Transformer MTrans;
        protected AxisBase MAxis;
        protected Paint MAxisLabelPaint = new Paint(PaintFlags.AntiAlias);
        protected Paint MGridPaint = new Paint();
        protected Paint MAxisLinePaint = new Paint(PaintFlags.AntiAlias);

        protected AxisRenderer(ViewPortHandler viewPortHandler, Transformer trans, AxisBase axis)
        {
            MViewPortHandler = viewPortHandler;
            MTrans = trans;
            MAxis = axis;
            MGridPaint.SetStyle(Paint.Style.Stroke);
            MAxisLinePaint.SetStyle(Paint.Style.Stroke);
        }

        protected AxisRenderer(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Computes the tick values for the range [min, max] narrowed to what the content shows.
        /// </summary>
        public abstract void ComputeAxis(float min, float max, bool inverted);

        /// <summary>
        /// Sets the axis entries to round steps giving about six ticks over [min, max].
        /// </summary>
        protected virtual void ComputeAxisValues(float min, float max)
        {
            var entries = new List<float>();
            var range = Math.Abs(max - min);
            if (range > 0 && !float.IsInfinity(range) && !float.IsNaN(range))
            {
                // The fixed divisor 6 is used where the library takes the axis label count, and
                // granularity, forced label counts and label decimals are not applied here.
                var raw = range / 6.0;
                var magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
                var normal = raw / magnitude;
                var step = (normal > 5 ? 10 : normal > 2 ? 5 : normal > 1 ? 2 : 1) * magnitude;
                var low = Math.Min(min, max);
                var high = Math.Max(min, max);
                for (var v = Math.Ceiling(low / step) * step; v <= high + step * 1e-6; v += step)
                    entries.Add((float)v);
            }
            MAxis.MEntries = entries;
            MAxis.MEntryCount = entries.Count;
        }

        public abstract void RenderAxisLabels(Canvas c);
        public abstract void RenderGridLines(Canvas c);
        public abstract void RenderAxisLine(Canvas c);

        /// <summary>
        /// Prepares the grid paint from the axis settings.
        /// </summary>
        protected void SetupGridPaint()
        {
            MGridPaint.Color = new Color(MAxis.GridColor);
            MGridPaint.StrokeWidth = MAxis.GridLineWidth;
            MGridPaint.SetPathEffect(MAxis.GridDashPathEffect);
        }

        /// <summary>
        /// Prepares the axis line paint from the axis settings.
        /// </summary>
        protected void SetupAxisLinePaint()
        {
            MAxisLinePaint.Color = new Color(MAxis.AxisLineColor);
            MAxisLinePaint.StrokeWidth = MAxis.AxisLineWidth;
        }

        /// <summary>
        /// Prepares the label paint from the axis settings.
        /// </summary>
        protected void SetupLabelPaint()
        {
            MAxisLabelPaint.SetTypeface(MAxis.Typeface);
            MAxisLabelPaint.TextSize = MAxis.TextSize;
            MAxisLabelPaint.Color = new Color(MAxis.TextColor);
        }
    }

    /// <summary>
    /// Renderer of the horizontal axis.
    /// </summary>
    public class XAxisRenderer : AxisRenderer
    {
        protected XAxis MXAxis;

        public XAxisRenderer(ViewPortHandler viewPortHandler, XAxis xAxis, Transformer trans)
            : base(viewPortHandler, trans, xAxis)
        {
            MXAxis = xAxis;
        }

        protected XAxisRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void ComputeAxis(float min, float max, bool inverted)
        {
            // The library also skips the narrowing when the view is fully zoomed out on X, but
            // this stub narrows whenever the content is wider than 10.
            if (MViewPortHandler.ContentWidth() > 10)
            {
                var left = MTrans.GetValuesByTouchPoint(MViewPortHandler.ContentLeft(), MViewPortHandler.ContentTop());
                var right = MTrans.GetValuesByTouchPoint(MViewPortHandler.ContentRight(), MViewPortHandler.ContentTop());
                min = (float)(inverted ? right.X : left.X);
                max = (float)(inverted ? left.X : right.X);
            }
            ComputeAxisValues(min, max);
        }

        protected override void ComputeAxisValues(float min, float max)
        {
            base.ComputeAxisValues(min, max);
            ComputeSize();
        }

        /// <summary>
        /// Measures the longest label into MLabelWidth and MLabelHeight.
        /// </summary>
        protected virtual void ComputeSize()
        {
            var longest = "";
            for (var i = 0; i < MXAxis.MEntryCount; i++)
            {
                var text = MXAxis.GetFormattedLabel(i);
                if (text.Length > longest.Length)
                    longest = text;
            }
            SetupLabelPaint();
            var size = Utils.CalcTextSize(MAxisLabelPaint, longest);
            MXAxis.MLabelWidth = (int)Math.Round(size.Width);
            MXAxis.MLabelHeight = (int)Math.Round(size.Height);
        }

        private float[] EntryPixels()
        {
            var pts = new float[MXAxis.MEntryCount * 2];
            for (var i = 0; i < MXAxis.MEntryCount; i++)
                pts[i * 2] = MXAxis.MEntries[i];
            MTrans.PointValuesToPixel(pts);
            return pts;
        }

        public override void RenderAxisLabels(Canvas c)
        {
            if (!MXAxis.Enabled || !MXAxis.IsDrawLabelsEnabled)
                return;
            SetupLabelPaint();
            var position = MXAxis.Position;
            // BothSided falls through to the bottom case and draws one row of labels, whereas the
            // library draws labels on both sides for it.
            var top = position == XAxis.XAxisPosition.Top || position == XAxis.XAxisPosition.BottomInside;
            var y = position == XAxis.XAxisPosition.Top || position == XAxis.XAxisPosition.TopInside
                ? MViewPortHandler.ContentTop() + (position == XAxis.XAxisPosition.Top ? -MXAxis.YOffset : MXAxis.YOffset)
                : MViewPortHandler.ContentBottom() + (position == XAxis.XAxisPosition.BottomInside ? -MXAxis.YOffset : MXAxis.YOffset);
            var anchor = MPPointF.GetInstance(0.5f, top ? 1f : 0f);
            var pts = EntryPixels();
            for (var i = 0; i < MXAxis.MEntryCount; i++)
                DrawLabel(c, MXAxis.GetFormattedLabel(i), pts[i * 2], y, anchor, 0f);
        }

        /// <summary>
        /// Draws a label so that the anchor (fractions of its width and height) lies on x, y.
        /// </summary>
        protected void DrawLabel(Canvas c, string formattedLabel, float x, float y, MPPointF anchor, float angleDegrees)
        {
            var size = Utils.CalcTextSize(MAxisLabelPaint, formattedLabel);
            // angleDegrees is ignored, so labels are never rotated, unlike the library's label
            // rotation.
            c.DrawText(formattedLabel, x - size.Width * anchor.X, y + size.Height * (1f - anchor.Y), MAxisLabelPaint);
        }

        public override void RenderGridLines(Canvas c)
        {
            if (!MXAxis.Enabled || !MXAxis.IsDrawGridLinesEnabled)
                return;
            SetupGridPaint();
            var pts = EntryPixels();
            for (var i = 0; i < MXAxis.MEntryCount; i++)
                c.DrawLine(pts[i * 2], MViewPortHandler.ContentTop(), pts[i * 2], MViewPortHandler.ContentBottom(), MGridPaint);
        }

        public override void RenderAxisLine(Canvas c)
        {
            if (!MXAxis.Enabled || !MXAxis.IsDrawAxisLineEnabled)
                return;
            SetupAxisLinePaint();
            var position = MXAxis.Position;
            if (position != XAxis.XAxisPosition.Bottom && position != XAxis.XAxisPosition.BottomInside)
                c.DrawLine(MViewPortHandler.ContentLeft(), MViewPortHandler.ContentTop(), MViewPortHandler.ContentRight(), MViewPortHandler.ContentTop(), MAxisLinePaint);
            if (position != XAxis.XAxisPosition.Top && position != XAxis.XAxisPosition.TopInside)
                c.DrawLine(MViewPortHandler.ContentLeft(), MViewPortHandler.ContentBottom(), MViewPortHandler.ContentRight(), MViewPortHandler.ContentBottom(), MAxisLinePaint);
        }
    }

    /// <summary>
    /// Renderer of a vertical axis, on the left or right side.
    /// </summary>
    public class YAxisRenderer : AxisRenderer
    {
        protected YAxis MYAxis;

        public YAxisRenderer(ViewPortHandler viewPortHandler, YAxis yAxis, Transformer trans)
            : base(viewPortHandler, trans, yAxis)
        {
            MYAxis = yAxis;
        }

        protected YAxisRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void ComputeAxis(float min, float max, bool inverted)
        {
            // As with X, the library's fully-zoomed-out check, here on Y, is left out of this
            // stub.
            if (MViewPortHandler.ContentHeight() > 10)
            {
                var top = MTrans.GetValuesByTouchPoint(MViewPortHandler.ContentLeft(), MViewPortHandler.ContentTop());
                var bottom = MTrans.GetValuesByTouchPoint(MViewPortHandler.ContentLeft(), MViewPortHandler.ContentBottom());
                min = (float)(inverted ? top.Y : bottom.Y);
                max = (float)(inverted ? bottom.Y : top.Y);
            }
            ComputeAxisValues(min, max);
        }

        /// <summary>
        /// Pixel positions of the entries as x,y pairs; only the y values are meaningful.
        /// </summary>
        protected virtual float[] GetTransformedPositions()
        {
            var pts = new float[MYAxis.MEntryCount * 2];
            for (var i = 0; i < MYAxis.MEntryCount; i++)
                pts[i * 2 + 1] = MYAxis.MEntries[i];
            MTrans.PointValuesToPixel(pts);
            return pts;
        }

        private float AxisX => MYAxis.GetAxisDependency() == YAxis.AxisDependency.Left
            ? MViewPortHandler.ContentLeft()
            : MViewPortHandler.ContentRight();

        public override void RenderAxisLabels(Canvas c)
        {
            if (!MYAxis.Enabled || !MYAxis.IsDrawLabelsEnabled)
                return;
            SetupLabelPaint();
            var left = MYAxis.GetAxisDependency() == YAxis.AxisDependency.Left;
            var inside = MYAxis.LabelPosition == YAxis.YAxisLabelPosition.InsideChart;
            // Labels sit toward the content when inside, away from it when outside.
            var towardContent = left == inside;
            MAxisLabelPaint.TextAlign = towardContent ? Paint.Align.Left : Paint.Align.Right;
            var x = AxisX + (towardContent ? MYAxis.XOffset : -MYAxis.XOffset);
            var offset = Utils.CalcTextHeight(MAxisLabelPaint, "A") / 2.5f + MYAxis.YOffset;
            var pts = GetTransformedPositions();
            for (var i = 0; i < MYAxis.MEntryCount; i++)
                c.DrawText(MYAxis.GetFormattedLabel(i), x, pts[i * 2 + 1] + offset, MAxisLabelPaint);
        }

        public override void RenderGridLines(Canvas c)
        {
            if (!MYAxis.Enabled || !MYAxis.IsDrawGridLinesEnabled)
                return;
            SetupGridPaint();
            var pts = GetTransformedPositions();
            for (var i = 0; i < MYAxis.MEntryCount; i++)
                c.DrawLine(MViewPortHandler.ContentLeft(), pts[i * 2 + 1], MViewPortHandler.ContentRight(), pts[i * 2 + 1], MGridPaint);
        }

        public override void RenderAxisLine(Canvas c)
        {
            if (!MYAxis.Enabled || !MYAxis.IsDrawAxisLineEnabled)
                return;
            SetupAxisLinePaint();
            c.DrawLine(AxisX, MViewPortHandler.ContentTop(), AxisX, MViewPortHandler.ContentBottom(), MAxisLinePaint);
        }
    }
}
