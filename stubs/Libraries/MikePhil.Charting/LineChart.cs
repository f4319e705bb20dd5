// Stands in for the chart library's chart views; nothing is shown on a screen, but sizes, axis ranges and the value-to-pixel mapping are real.
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using MikePhil.Charting.Animation;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Dataprovider;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;

namespace MikePhil.Charting.Charts
{
    /// <summary>
    /// A chart view: its viewport, components, data and data renderer.
    /// </summary>
    public abstract class Chart : Android.Views.ViewGroup
    {
        protected ViewPortHandler MViewPortHandler = new ViewPortHandler();
        private LineData _data;
        private float _extraLeft, _extraTop;

        protected Chart(Context context) : base(context)
        {
        }

        protected Chart(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewPortHandler ViewPortHandler => MViewPortHandler;
        public ChartAnimator Animator { get; } = new ChartAnimator();
        public Description Description { get; } = new Description();
        public Legend Legend { get; } = new Legend();
        public XAxis XAxis { get; } = new XAxis();
        public DataRenderer Renderer { get; set; }

        /// <summary>
        /// The area the data is drawn in.
        /// </summary>
        public RectF ContentRect
        {
            get
            {
                UpdateChartSize();
                return MViewPortHandler.ContentRect;
            }
        }

        /// <summary>
        /// Extra space around the content in pixels; set in dp.
        /// </summary>
        public float ExtraLeftOffset { get => _extraLeft; set => _extraLeft = Utils.ConvertDpToPixel(value); }
        public float ExtraTopOffset { get => _extraTop; set => _extraTop = Utils.ConvertDpToPixel(value); }

        public bool IsDrawMarkersEnabled { get; private set; } = true;
        public void SetDrawMarkers(bool enabled) => IsDrawMarkersEnabled = enabled;

        private bool _touchEnabled = true;
        public void SetTouchEnabled(bool enabled) => _touchEnabled = enabled;

        /// <summary>
        /// The chart data; setting it recomputes ranges and offsets.
        /// </summary>
        public LineData Data
        {
            get => _data;
            set { _data = value; NotifyDataSetChanged(); }
        }

        /// <summary>
        /// Recomputes axis ranges, tick values and offsets after the data or axes changed.
        /// </summary>
        public abstract void NotifyDataSetChanged();

        /// <summary>
        /// Recomputes the space around the content and the value-to-pixel mapping.
        /// </summary>
        public abstract void CalculateOffsets();

        /// <summary>
        /// Takes the view size as the chart size when it changed.
        /// </summary>
        protected bool UpdateChartSize()
        {
            if (Width <= 0 || Height <= 0 || (Width == MViewPortHandler.ChartWidth && Height == MViewPortHandler.ChartHeight))
                return false;
            MViewPortHandler.SetChartDimens(Width, Height);
            NotifyDataSetChanged();
            return true;
        }

        protected virtual void DrawDescription(Canvas c)
        {
            if (Description.Enabled && !string.IsNullOrEmpty(Description.Text))
                c.DrawText(Description.Text, MViewPortHandler.ContentRight() - Description.XOffset,
                    MViewPortHandler.ContentBottom() - Description.YOffset, new Paint());
        }

        /// <summary>
        /// Markers are drawn at highlighted values; nothing is highlighted here.
        /// </summary>
        protected virtual void DrawMarkers(Canvas canvas)
        {
        }
    }

    /// <summary>
    /// A chart with an X axis and a left and right Y axis, each with its own transformer.
    /// </summary>
    public class LineChart : Chart, ILineDataProvider
    {
        private XAxisRenderer _xAxisRenderer;
        private readonly Paint _measurePaint = new Paint();
        private bool _customViewPort;
        private float _minOffset = 15f;

        protected Transformer MLeftAxisTransformer;
        protected Transformer MRightAxisTransformer;
        protected bool MDrawGridBackground;
        protected bool MDrawBorders;
        protected Paint MGridBackgroundPaint = new Paint();
        protected Paint MBorderPaint = new Paint();

        public LineChart(Context context) : base(context)
        {
            Init();
        }

        public LineChart(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        private void Init()
        {
            MLeftAxisTransformer = new Transformer(MViewPortHandler);
            MRightAxisTransformer = new Transformer(MViewPortHandler);
            RendererLeftYAxis = new YAxisRenderer(MViewPortHandler, AxisLeft, MLeftAxisTransformer);
            RendererRightYAxis = new YAxisRenderer(MViewPortHandler, AxisRight, MRightAxisTransformer);
            _xAxisRenderer = new XAxisRenderer(MViewPortHandler, XAxis, MLeftAxisTransformer);
            Renderer = new LineChartRenderer(this, Animator, MViewPortHandler);
            MGridBackgroundPaint.SetStyle(Paint.Style.Fill);
            MGridBackgroundPaint.Color = new Color(240, 240, 240);
            MBorderPaint.SetStyle(Paint.Style.Stroke);
            MBorderPaint.Color = Color.Black;
            MBorderPaint.StrokeWidth = Utils.ConvertDpToPixel(1f);
        }

        public YAxis AxisLeft { get; } = new YAxis(YAxis.AxisDependency.Left);
        public YAxis AxisRight { get; } = new YAxis(YAxis.AxisDependency.Right);
        public YAxisRenderer RendererLeftYAxis { get; set; }
        public YAxisRenderer RendererRightYAxis { get; set; }
        public void SetXAxisRenderer(XAxisRenderer renderer) => _xAxisRenderer = renderer;

        public LineData LineData => Data;

        /// <summary>
        /// Least space around the content in dp.
        /// </summary>
        public float MinOffset { get => _minOffset; set => _minOffset = value; }

        public bool AutoScaleMinMaxEnabled { get; set; }
        public bool DragXEnabled { get; set; } = true;
        public bool DragYEnabled { get; set; } = true;
        public bool DragEnabled { get => DragXEnabled || DragYEnabled; set => DragXEnabled = DragYEnabled = value; }
        public bool ScaleXEnabled { get; set; } = true;
        public bool ScaleYEnabled { get; set; } = true;
        public void SetScaleEnabled(bool enabled) => ScaleXEnabled = ScaleYEnabled = enabled;
        private bool _pinchZoom;
        public void SetPinchZoom(bool enabled) => _pinchZoom = enabled;

        public void SetDrawGridBackground(bool enabled) => MDrawGridBackground = enabled;
        public void SetDrawBorders(bool enabled) => MDrawBorders = enabled;
        public void SetBorderColor(int color) => MBorderPaint.Color = new Color(color);
        public void SetBorderWidth(float width) => MBorderPaint.StrokeWidth = Utils.ConvertDpToPixel(width);

        public float XChartMin => XAxis.AxisMinimum;
        public float XChartMax => XAxis.AxisMaximum;
        public float YChartMin => Math.Min(AxisLeft.AxisMinimum, AxisRight.AxisMinimum);
        public float YChartMax => Math.Max(AxisLeft.AxisMaximum, AxisRight.AxisMaximum);

        private YAxis GetAxis(YAxis.AxisDependency axis) => axis == YAxis.AxisDependency.Left ? AxisLeft : AxisRight;

        public bool IsInverted(YAxis.AxisDependency axis) => GetAxis(axis).Inverted;

        public Transformer GetTransformer(YAxis.AxisDependency axis)
        {
            UpdateChartSize();
            return axis == YAxis.AxisDependency.Left ? MLeftAxisTransformer : MRightAxisTransformer;
        }

        /// <summary>
        /// The pixel of the given values on the given axis.
        /// </summary>
        public MPPointD GetPixelForValues(float x, float y, YAxis.AxisDependency axis) =>
            GetTransformer(axis).GetPixelForValues(x, y);

        /// <summary>
        /// The values on the given axis under the given pixel.
        /// </summary>
        public MPPointD GetValuesByTouchPoint(float x, float y, YAxis.AxisDependency axis) =>
            GetTransformer(axis).GetValuesByTouchPoint(x, y);

        public bool IsFullyZoomedOut => MViewPortHandler.IsFullyZoomedOut;
        public bool HasNoDragOffset => MViewPortHandler.HasNoDragOffset;

        /// <summary>
        /// Keeps the parent from taking over the current gesture.
        /// </summary>
        public void DisableScroll() => Parent?.RequestDisallowInterceptTouchEvent(true);

        public void EnableScroll() => Parent?.RequestDisallowInterceptTouchEvent(false);

        /// <summary>
        /// Fixes the space around the content in pixels instead of computing it.
        /// </summary>
        public void SetViewPortOffsets(float left, float top, float right, float bottom)
        {
            _customViewPort = true;
            MViewPortHandler.RestrainViewPort(left, top, right, bottom);
            PrepareTransformers();
        }

        public override void NotifyDataSetChanged()
        {
            if (Data == null)
                return;
            var hasX = Data.GetXRange(out var xMin, out var xMax);
            XAxis.Calculate(hasX ? xMin : 0f, hasX ? xMax : 1f);

            // An axis without data sets of its own takes the range of the other one.
            var hasLeft = Data.GetYRange(YAxis.AxisDependency.Left, out var leftMin, out var leftMax);
            var hasRight = Data.GetYRange(YAxis.AxisDependency.Right, out var rightMin, out var rightMax);
            if (!hasLeft && hasRight) { leftMin = rightMin; leftMax = rightMax; hasLeft = true; }
            if (!hasRight && hasLeft) { rightMin = leftMin; rightMax = leftMax; hasRight = true; }
            AxisLeft.Calculate(hasLeft ? leftMin : 0f, hasLeft ? leftMax : 1f);
            AxisRight.Calculate(hasRight ? rightMin : 0f, hasRight ? rightMax : 1f);

            // The axes read their visible range through the transformers, so these follow the new
            // ranges first.
            PrepareTransformers();
            RendererLeftYAxis?.ComputeAxis(AxisLeft.AxisMinimum, AxisLeft.AxisMaximum, AxisLeft.Inverted);
            RendererRightYAxis?.ComputeAxis(AxisRight.AxisMinimum, AxisRight.AxisMaximum, AxisRight.Inverted);
            _xAxisRenderer?.ComputeAxis(XAxis.AxisMinimum, XAxis.AxisMaximum, false);
            CalculateOffsets();
        }

        public override void CalculateOffsets()
        {
            if (!_customViewPort)
            {
                float left = ExtraLeftOffset, top = ExtraTopOffset, right = 0f, bottom = 0f;
                if (AxisLeft.NeedsOffset)
                    left += RequiredWidth(AxisLeft);
                if (AxisRight.NeedsOffset)
                    right += RequiredWidth(AxisRight);
                if (XAxis.Enabled && XAxis.IsDrawLabelsEnabled)
                {
                    var height = XAxis.MLabelHeight + XAxis.YOffset;
                    if (XAxis.Position == XAxis.XAxisPosition.Bottom || XAxis.Position == XAxis.XAxisPosition.BothSided)
                        bottom += height;
                    if (XAxis.Position == XAxis.XAxisPosition.Top || XAxis.Position == XAxis.XAxisPosition.BothSided)
                        top += height;
                }
                var min = Utils.ConvertDpToPixel(MinOffset);
                MViewPortHandler.RestrainViewPort(Math.Max(min, left), Math.Max(min, top), Math.Max(min, right), Math.Max(min, bottom));
            }
            PrepareTransformers();
        }

        /// <summary>
        /// Width taken by the labels of an axis drawn outside the content.
        /// </summary>
        private float RequiredWidth(YAxis axis)
        {
            _measurePaint.TextSize = axis.TextSize;
            var width = 0;
            for (var i = 0; i < axis.MEntryCount; i++)
                width = Math.Max(width, Utils.CalcTextWidth(_measurePaint, axis.GetFormattedLabel(i)));
            return width + axis.XOffset * 2f;
        }

        private void PrepareTransformers()
        {
            MLeftAxisTransformer.PrepareMatrixOffset(AxisLeft.Inverted);
            MRightAxisTransformer.PrepareMatrixOffset(AxisRight.Inverted);
            MLeftAxisTransformer.PrepareMatrixValuePx(XAxis.AxisMinimum, XAxis.AxisRange, AxisLeft.AxisRange, AxisLeft.AxisMinimum);
            MRightAxisTransformer.PrepareMatrixValuePx(XAxis.AxisMinimum, XAxis.AxisRange, AxisRight.AxisRange, AxisRight.AxisMinimum);
        }

        /// <summary>
        /// Draws background, axes, data, labels, description and markers in that order.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            UpdateChartSize();
            if (Data == null)
                return;

            DrawGridBackground(canvas);
            if (AxisLeft.Enabled)
                RendererLeftYAxis.ComputeAxis(AxisLeft.AxisMinimum, AxisLeft.AxisMaximum, AxisLeft.Inverted);
            if (AxisRight.Enabled)
                RendererRightYAxis.ComputeAxis(AxisRight.AxisMinimum, AxisRight.AxisMaximum, AxisRight.Inverted);
            if (XAxis.Enabled)
                _xAxisRenderer.ComputeAxis(XAxis.AxisMinimum, XAxis.AxisMaximum, false);

            _xAxisRenderer.RenderAxisLine(canvas);
            RendererLeftYAxis.RenderAxisLine(canvas);
            RendererRightYAxis.RenderAxisLine(canvas);
            _xAxisRenderer.RenderGridLines(canvas);
            RendererLeftYAxis.RenderGridLines(canvas);
            RendererRightYAxis.RenderGridLines(canvas);

            Renderer.DrawData(canvas);
            Renderer.DrawExtras(canvas);
            Renderer.DrawValues(canvas);

            _xAxisRenderer.RenderAxisLabels(canvas);
            RendererLeftYAxis.RenderAxisLabels(canvas);
            RendererRightYAxis.RenderAxisLabels(canvas);

            DrawDescription(canvas);
            DrawMarkers(canvas);
        }

        /// <summary>
        /// Fills the content background and draws its border when enabled.
        /// </summary>
        protected virtual void DrawGridBackground(Canvas c)
        {
            if (MDrawGridBackground)
                c.DrawRect(MViewPortHandler.ContentRect, MGridBackgroundPaint);
            if (MDrawBorders)
                c.DrawRect(MViewPortHandler.ContentRect, MBorderPaint);
        }
    }
}
