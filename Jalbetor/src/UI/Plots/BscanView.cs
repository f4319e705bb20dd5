/*
 * Hosts the B-scan display: a chart that draws axes, cursors and strobes over an image surface,
 * two A-scan side charts that follow the chart's zoom, and a range seekbar. Geometry is kept in
 * image pixels (`_maxRect`, `_visRect`, the cursor fields), converted to millimetres through
 * `Config`, and shown in the display `Unit`. `ShotOnBscan`, `ShotOnMap` and `LoadMapShots` queue
 * reconstruction to the surface and block on `_sync`, reset the viewport, then signal
 * `UpdateSlice`. A background loop wakes on that signal, reads a slice or range into `Data` and
 * raises `DataReady`. `Create` must run first; the two worker loops start on the surface's
 * `Loaded` event and are cancelled on `Unloaded`.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using CoreLibrary;
using CoreLibrary.Utils;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;
using Jalbetor.Classes;
using Jalbetor.Classes.Plot;
using Jalbetor.Classes.Plot.Components;
using Jalbetor.Classes.Plot.Data;
using Jalbetor.Classes.Plot.Renderer;
using Jalbetor.Ogl;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute;
using Jalbetor.Utils;
using XamarinControls;
using AppSettings = Jalbetor.Utils.AppSettings;
using Chart = MikePhil.Charting.Charts.Chart;
using Color = Android.Graphics.Color;
using MathHelper = CoreLibrary.Utils.MathHelper;
using Path = System.IO.Path;
using Rect = Android.Graphics.Rect;
using Size = System.Drawing.Size;

namespace Jalbetor.UI.Plots
{
    /// <summary>
    /// Layout whose children come from an inflated resource in `Create`; every other member assumes
    /// those views, the A-scan models and the worker objects already exist.
    /// </summary>
    public class BscanView : RelativeLayout
    {
        #region Ascan utils

        /// <summary>
        /// Wraps one A-scan side chart. Subclasses decide which axis is shared with the main plot
        /// and how the chart is placed next to the cursor; `Enabled` ties each model to the view's
        /// current `AscanOrientation`.
        /// </summary>
        internal abstract class AscanModel
        {
            /// <summary>
            /// Scratch matrix reused by `Resize` on every viewport change, so no matrix is
            /// allocated per gesture event.
            /// </summary>
            protected readonly Matrix Matrix = new Matrix();
            protected BscanAscanChart Chart;
            protected BscanView View;

            protected AscanModel(BscanView view, BscanAscanChart chart)
            {
                View = view;
                Chart = chart;
            }

            public abstract bool Enabled { get; }

            /// <summary>
            /// Hidden charts use `Gone`, not `Invisible`, so they take no room in the relative
            /// layout and the plot can use the freed space.
            /// </summary>
            public bool Visible
            {
                get => Chart.Visibility == ViewStates.Visible;
                set => Chart.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }

            /// <summary>
            /// Invalidates only when the orientation includes this chart; a disabled chart is not
            /// redrawn even if it is still visible.
            /// </summary>
            public void Refresh()
            {
                if (Enabled) Chart.Invalidate();
            }

            public abstract void Init();
            public abstract void SetLimits(double bound1, double bound2);
            public abstract void UpdateArea();
            public abstract void Resize(float scale, float delta);

            /// <summary>
            /// Static A-scans sit beside the plot and get markers and dashed grids; Dynamic ones
            /// float over the image at the cursor, so markers and grids are turned off. `Off`
            /// matches no case and leaves the decoration as it was.
            /// </summary>
            public virtual void DecorateByType(AscanTypeOption type)
            {
                switch (type)
                {
                    case AscanTypeOption.Static:
                        Chart.SetDrawMarkers(true);
                        Chart.AxisLeft.SetDrawGridLines(true);
                        Chart.XAxis.SetDrawGridLines(true);
                        break;
                    case AscanTypeOption.Dynamic:
                        Chart.SetDrawMarkers(false);
                        Chart.AxisLeft.SetDrawGridLines(false);
                        Chart.XAxis.SetDrawGridLines(false);
                        break;
                }
            }

            /// <summary>
            /// Requires `Init` to have set `Chart.Data` with a `LineDataSet` at index 0;
            /// `InitAscan` runs `Init` before `EnsureAscanType` reaches this.
            /// </summary>
            public void SetDrawFilled(bool filled)
            {
                ((LineDataSet) Chart.Data.GetDataSetByIndex(0)).SetDrawFilled(filled);
            }
        }

        /// <summary>
        /// Vertical A-scan: its left axis is the depth axis and mirrors the main plot's Y axis,
        /// while X holds the amplitude.
        /// </summary>
        internal class VerticalAscanModel : AscanModel
        {
            public VerticalAscanModel(BscanView view, BscanAscanChart chart) : base(view, chart)
            {
            }

            /// <summary>
            /// True for `Vertical` and `Both`, so with `Both` each of the two models is enabled.
            /// </summary>
            public override bool Enabled => (View.AscanOrientation == AscanOrientationOption.Vertical)
                                            || (View.AscanOrientation == AscanOrientationOption.Both);

            /// <summary>
            /// Bounds arrive already converted to the display unit; `NotifyDataSetChanged` makes
            /// the chart recompute with the new axis range.
            /// </summary>
            public override void SetLimits(double bound1, double bound2)
            {
                Chart.AxisLeft.AxisMinimum = (float) bound1;
                Chart.AxisLeft.AxisMaximum = (float) bound2;
                Chart.NotifyDataSetChanged();
            }

            /// <summary>
            /// Builds renderers, axes and an empty data set. Reads `View.Colors` by key, so
            /// `Create` fills `Colors` before calling `InitAscan`.
            /// </summary>
            public override void Init()
            {
                var borderColor = View.Colors["axis"];
                var gridColor = View.Colors["grid"];
                var seriesColor = View.Colors["series"];
                var axisColor = View.Colors["cursor"];
                var unit = View.Unit;
                // Maximum area in millimetres; converted to the display unit below so both charts
                // use the same numbers.
                var bounds = View.MaxAreaUnit;

                // Sizes are given in dp and converted to pixels, so lines keep the same physical
                // width on any screen density.
                var gridDashLength = MikePhil.Charting.Util.Utils.ConvertDpToPixel(2f);
                var borderWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(1f);
                var gridWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(0.5f);

                Chart.SetDrawBorders(false);

                Chart.SetDrawMarkers(true);
                Chart.Renderer = new BscanVAscanDataRenderer(View, Chart)
                {
                    MarkerWidth = gridWidth,
                    MarkerColor = axisColor,
                    Inverted = false
                };

                // Left slider setup
                var leftAxis = Chart.AxisLeft;
                // The depth axis spans the full image height (top to bottom of the maximum area),
                // matching the main plot's left axis before any zoom.
                leftAxis.AxisMinimum = (float) MathHelper.ToMeasureValue(bounds.Top, unit);
                leftAxis.AxisMaximum = (float) MathHelper.ToMeasureValue(bounds.Bottom, unit);
                leftAxis.SetDrawAxisLine(false);
                leftAxis.SetDrawGridLines(true);
                leftAxis.SetDrawZeroLine(false);
                leftAxis.GridColor = gridColor;
                leftAxis.GridLineWidth = gridWidth;
                // Inverted like the main plot's left axis so depth grows downward in both charts
                // and `Resize` can copy the Y transform directly.
                leftAxis.Inverted = true;
                leftAxis.SetPosition(YAxis.YAxisLabelPosition.InsideChart);
                leftAxis.EnableGridDashedLine(gridDashLength, gridDashLength, 0f);

                Chart.RendererLeftYAxis =
                    new BscanVAscanYAxisRenderer(Chart);

                // Bottom slider setup
                var bottomAxis = Chart.XAxis;
                bottomAxis.Position = XAxis.XAxisPosition.Top;
                // Amplitude axis has a fixed 0 to 100 range; `SetLimits` never changes it.
                bottomAxis.AxisMinimum = 0f;
                bottomAxis.AxisMaximum = 100f;
                bottomAxis.SetDrawGridLines(true);
                bottomAxis.GridColor = gridColor;
                bottomAxis.GridLineWidth = gridWidth;
                bottomAxis.SetDrawAxisLine(true);
                bottomAxis.AxisLineColor = borderColor;
                bottomAxis.AxisLineWidth = borderWidth;
                // This later position setting replaces the `Top` set above, so the labels are
                // drawn inside the chart.
                bottomAxis.Position = XAxis.XAxisPosition.TopInside;
                bottomAxis.EnableGridDashedLine(gridDashLength, gridDashLength, 0f);

                Chart.SetXAxisRenderer(new BscanVAscanXAxisRenderer(Chart));

                // Data initialization
                var dataSet = new LineDataSet(new List<Entry>(), "Data")
                {
                    AxisDependency = YAxis.AxisDependency.Left,
                    LineWidth = gridWidth,
                    FillColor = seriesColor,
                    FillAlpha = 128
                };

                // Line drawn fully opaque; the fill below uses alpha 128, about half transparent.
                dataSet.SetColor(seriesColor, 255);

                // Starts with one empty data set at index 0, which `SetDrawFilled` relies on.
                Chart.Data = new LineData(dataSet);
            }

            /// <summary>
            /// In Dynamic mode the chart is moved to the column of the real cursor: the cursor's
            /// millimetre X is converted to a plot pixel and used as the left margin. If the chart
            /// would overflow the content's right edge it is placed to the left of the cursor and
            /// the renderer is inverted. Example: content right 800, chart width 100, cursor at
            /// pixel 750 gives 50 &lt; 100, so the margin becomes 650 and `Inverted` is true. In
            /// Static mode the renderer is never inverted.
            /// </summary>
            public override void UpdateArea()
            {
                if (!Enabled) return;
                
                var useLeft = true;
                if (View.AscanType == AscanTypeOption.Dynamic)
                {
                    var contentRect = View.Plot.ContentRect;
                    var value = (float) MathHelper.ToMeasureValue(View.RealCursorXUnit, View.Unit);
                    var point = View.Plot.GetPixelForValues(value, 0, YAxis.AxisDependency.Left);

                    // A cursor scrolled outside the visible content hides the floating chart
                    // instead of placing it off screen.
                    if ((point.X < contentRect.Left) || (point.X > contentRect.Right))
                    {
                        if (Visible) Visible = false;
                    }
                    else
                    {
                        if (!Visible) Visible = true;
                        var shift = (int) point.X;
                        // Room to the right of the cursor must be at least the chart width for the
                        // chart to sit on that side.
                        useLeft = (contentRect.Right - shift) >= Chart.LayoutParameters.Width;
                        if (!useLeft) shift -= Chart.LayoutParameters.Width;
                        ((MarginLayoutParams) Chart.LayoutParameters).LeftMargin = shift;
                        Chart.RequestLayout();
                    }

                    // Returns the pooled point to the chart library's pool; it is not used after
                    // this.
                    MPPointD.RecycleInstance(point);
                }

                // The renderer is told which side the chart is on so the trace grows away from the
                // cursor.
                var renderer = Chart.Renderer as BscanVAscanDataRenderer;
                if (renderer != null) renderer.Inverted = !useLeft;
            }

            /// <summary>
            /// Copies only the main plot's Y scale and Y translation. The scale is applied and
            /// refreshed first, then the refreshed touch matrix is translated and refreshed again,
            /// so the translation is added on top of the scale as the viewport handler accepted it.
            /// Example: main plot zoomed 2x with TransY -300 gives this chart a Y scale of 2
            /// shifted by -300 pixels.
            /// </summary>
            public override void Resize(float scale, float delta)
            {
                if (!Enabled) return;
                Matrix.Reset();
                Matrix.SetScale(1, scale);

                Chart.ViewPortHandler.Refresh(Matrix, Chart, false);
                Matrix.Set(Chart.ViewPortHandler.MatrixTouch);
                Matrix.PostTranslate(0, delta);
                Chart.ViewPortHandler.Refresh(Matrix, Chart, false);

                Refresh();
            }

            /// <summary>
            /// Adds the amplitude axis line to the base decoration: shown when docked, hidden when
            /// floating over the image.
            /// </summary>
            public override void DecorateByType(AscanTypeOption type)
            {
                base.DecorateByType(type);

                switch (type)
                {
                    case AscanTypeOption.Static:
                        Chart.XAxis.SetDrawAxisLine(true);
                        break;
                    case AscanTypeOption.Dynamic:
                        Chart.XAxis.SetDrawAxisLine(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Horizontal A-scan: its X axis is the lateral axis and mirrors the main plot's X axis,
        /// while the left axis holds the amplitude.
        /// </summary>
        internal class HorizontalAscanModel : AscanModel
        {
            public HorizontalAscanModel(BscanView view, BscanAscanChart chart) : base(view, chart)
            {
            }

            /// <summary>
            /// True for `Horizontal` and `Both`.
            /// </summary>
            public override bool Enabled => (View.AscanOrientation == AscanOrientationOption.Horizontal)
                                            || (View.AscanOrientation == AscanOrientationOption.Both);

            /// <summary>
            /// Limits in the display unit go on the shared X axis; the amplitude axis keeps its 0
            /// to 100 range.
            /// </summary>
            public override void SetLimits(double bound1, double bound2)
            {
                Chart.XAxis.AxisMinimum = (float) bound1;
                Chart.XAxis.AxisMaximum = (float) bound2;
                Chart.NotifyDataSetChanged();
            }

            /// <summary>
            /// Same setup as the vertical model with the axes swapped: amplitude on the inverted
            /// left axis, image width on the X axis.
            /// </summary>
            public override void Init()
            {
                var borderColor = View.Colors["axis"];
                var gridColor = View.Colors["grid"];
                var seriesColor = View.Colors["series"];
                var axisColor = View.Colors["cursor"];
                var unit = View.Unit;
                var bounds = View.MaxAreaUnit;

                var gridDashLength = MikePhil.Charting.Util.Utils.ConvertDpToPixel(2f);
                var borderWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(1f);
                var gridWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(0.5f);

                Chart.SetDrawBorders(false);

                Chart.SetDrawMarkers(true);
                Chart.Renderer = new BscanHAscanDataRenderer(View, Chart)
                {
                    MarkerWidth = gridWidth,
                    MarkerColor = axisColor,
                    Inverted = false
                };

                // Left slider setup
                var leftAxis = Chart.AxisLeft;
                // Amplitude range 0 to 100; it is inverted so the trace grows downward from the
                // top edge.
                leftAxis.AxisMinimum = 0f;
                leftAxis.AxisMaximum = 100f;
                leftAxis.SetDrawGridLines(true);
                leftAxis.GridColor = gridColor;
                leftAxis.GridLineWidth = gridWidth;
                leftAxis.SetDrawAxisLine(true);
                leftAxis.SetDrawZeroLine(false);
                leftAxis.AxisLineColor = borderColor;
                leftAxis.AxisLineWidth = borderWidth;
                leftAxis.SetPosition(YAxis.YAxisLabelPosition.InsideChart);
                leftAxis.Inverted = true;
                leftAxis.EnableGridDashedLine(gridDashLength, gridDashLength, 0f);

                Chart.RendererLeftYAxis = new BscanHAscanYAxisRenderer(Chart);

                // Bottom slider setup
                var bottomAxis = Chart.XAxis;
                // Lateral axis spans the maximum area's left to right edge in the display unit,
                // like the main plot's top axis.
                bottomAxis.AxisMinimum = (float) MathHelper.ToMeasureValue(bounds.Left, unit);
                bottomAxis.AxisMaximum = (float) MathHelper.ToMeasureValue(bounds.Right, unit);
                bottomAxis.SetDrawGridLines(true);
                bottomAxis.GridColor = gridColor;
                bottomAxis.GridLineWidth = gridWidth;
                bottomAxis.SetDrawAxisLine(false);
                bottomAxis.Position = XAxis.XAxisPosition.TopInside;
                bottomAxis.EnableGridDashedLine(gridDashLength, gridDashLength, 0f);

                Chart.SetXAxisRenderer(new BscanHAscanXAxisRenderer(Chart));

                // Data initialization
                var dataSet = new LineDataSet(new List<Entry>(), "")
                {
                    AxisDependency = YAxis.AxisDependency.Left,
                    LineWidth = gridWidth,
                    FillColor = seriesColor,
                    FillAlpha = 128
                };

                dataSet.SetColor(seriesColor, 255);

                Chart.Data = new LineData(dataSet);
            }

            /// <summary>
            /// Mirror of the vertical placement along Y: the real cursor's row becomes the top
            /// margin. If fewer pixels remain below it than the chart height, the chart goes above
            /// the cursor and the renderer is inverted. Example: content bottom 600, chart height
            /// 100, cursor row 560 gives 40 &lt; 100, so the margin becomes 460.
            /// </summary>
            public override void UpdateArea()
            {
                if (!Enabled) return;
                
                var useTop = true;
                if (View.AscanType == AscanTypeOption.Dynamic)
                {
                    var contentRect = View.Plot.ContentRect;
                    var value = (float) MathHelper.ToMeasureValue(View.RealCursorYUnit, View.Unit);
                    // Only the Y of the returned pixel is used, so the X value passed in does not
                    // matter.
                    var point = View.Plot.GetPixelForValues(0, value, YAxis.AxisDependency.Left);

                    if ((point.Y < contentRect.Top) || (point.Y > contentRect.Bottom))
                    {
                        if (Visible) Visible = false;
                    }
                    else
                    {
                        if (!Visible) Visible = true;
                        var shift = (int) point.Y;
                        useTop = (contentRect.Bottom - shift) >= Chart.LayoutParameters.Height;
                        if (!useTop) shift -= Chart.LayoutParameters.Height;
                        ((MarginLayoutParams) Chart.LayoutParameters).TopMargin = shift;
                        Chart.RequestLayout();
                    }

                    MPPointD.RecycleInstance(point);
                }

                var renderer = Chart.Renderer as BscanHAscanDataRenderer;
                if (renderer != null) renderer.Inverted = !useTop;
            }

            /// <summary>
            /// Same two-step refresh as the vertical model, but using the main plot's X scale and X
            /// translation.
            /// </summary>
            public override void Resize(float scale, float delta)
            {
                if (!Enabled) return;
                Matrix.Reset();
                Matrix.SetScale(scale, 1);

                Chart.ViewPortHandler.Refresh(Matrix, Chart, false);
                Matrix.Set(Chart.ViewPortHandler.MatrixTouch);
                Matrix.PostTranslate(delta, 0);
                Chart.ViewPortHandler.Refresh(Matrix, Chart, false);

                Refresh();
            }

            /// <summary>
            /// The amplitude axis here is the left axis, so that is the line shown when docked and
            /// hidden when floating.
            /// </summary>
            public override void DecorateByType(AscanTypeOption type)
            {
                base.DecorateByType(type);

                switch (type)
                {
                    case AscanTypeOption.Static:
                        Chart.AxisLeft.SetDrawAxisLine(true);
                        break;
                    case AscanTypeOption.Dynamic:
                        Chart.AxisLeft.SetDrawAxisLine(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Created in `InitAscan`; null until `Create` has run, so any A-scan helper called earlier
        /// fails.
        /// </summary>
        private AscanModel _vAscan;
        private AscanModel _hAscan;

        #endregion

        #region Plot stuff

        /// <summary>
        /// `Plot` pans and zooms the view, `Cursor` makes gestures move or resize the cursor, and
        /// `Strobe` makes long press and double tap do nothing in the listener below.
        /// </summary>
        protected enum PlotTouchMode
        {
            Plot,
            Cursor,
            Strobe
        }

        /// <summary>
        /// Replaces the chart's own touch handling. `OnTouch` records start state on the first and
        /// second pointer down, then passes every event to the gesture detector, whose callbacks do
        /// the actual panning, zooming and cursor moves. It returns true, so the chart receives no
        /// touch events of its own.
        /// </summary>
        internal class PlotTouchListener : GestureDetector.SimpleOnGestureListener, View.IOnTouchListener
        {
            private enum TouchAction
            {
                None,
                Zoom,
                Pan
            }

            private readonly BscanView _view;
            /// <summary>
            /// Starts as the viewport's own touch matrix and is replaced by whatever `Refresh`
            /// returns, so it tracks the transform the viewport accepted.
            /// </summary>
            private Matrix _matrix;

            private readonly GestureDetector _gestureDetector;
            /// <summary>
            /// Which gesture is running; a scroll whose action differs from this starts a new pan
            /// or zoom and takes fresh snapshots.
            /// </summary>
            private TouchAction _savedAction;
            /// <summary>
            /// Transform at gesture start. Drag and zoom reapply their total delta to this snapshot
            /// instead of adding per-event deltas, so errors do not build up across events.
            /// </summary>
            private readonly Matrix _savedMatrix = new Matrix();
            private readonly MPPointF _touchStartPoint = MPPointF.GetInstance(0, 0);

            /// <summary>
            /// Chart values under the finger when a cursor drag begins; the cursor moves by the
            /// difference from this point.
            /// </summary>
            private MPPointD _touchStartPointUnit = MPPointD.GetInstance(0, 0);

            private readonly MPPointF _touchPointCenter = MPPointF.GetInstance(0, 0);

            /// <summary>
            /// Cursor position in millimetres at touch down; cursor drags add the finger's travel
            /// to it.
            /// </summary>
            private readonly MPPointD _cursorTouchStart = MPPointD.GetInstance(0, 0);
            /// <summary>
            /// Cursor area width and height in image pixels at pinch start.
            /// </summary>
            private readonly MPPointD _cursorAreaTouchStart = MPPointD.GetInstance(0, 0);

            /// <summary>
            /// Divisor for the pinch scale in `PerformZoom`; it is set at pinch start.
            /// </summary>
            private float _distanceStart = 1f;
            /// <summary>
            /// Finger spread in image pixels at the start of a cursor-area pinch.
            /// </summary>
            private int _cursorDistanceStartX = 1;
            private int _cursorDistanceStartY = 1;

            public PlotTouchListener(BscanView view, Matrix matrix)
            {
                _view = view;
                _matrix = matrix;
                _gestureDetector = new GestureDetector(view.Context, this);
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                switch (e.ActionMasked)
                {
                    case MotionEventActions.Down:
                        // A new touch ends any previous action so the first scroll of this touch
                        // takes new snapshots.
                        _savedAction = TouchAction.None;

                        if (_view.TouchMode == PlotTouchMode.Plot)
                        {
                            // Paired with `EnableScroll` on the final pointer up, so the chart's
                            // scrolling is off for the whole gesture.
                            _view.Plot.DisableScroll();
                            _savedMatrix.Set(_matrix);
                        }
                        else if (_view.TouchMode == PlotTouchMode.Cursor)
                        {
                            var config = _view.Config;
                            // The second argument marks the vertical axis; each Y conversion in
                            // this class passes true.
                            _cursorTouchStart.X = config.PxToMm(_view.CursorX, false);
                            _cursorTouchStart.Y = config.PxToMm(_view.CursorY, true);
                        }

                        _touchStartPoint.X = e.GetX();
                        _touchStartPoint.Y = e.GetY();
                        // Kept in the display unit, the same unit `OnScroll` reads the finger
                        // position in.
                        _touchStartPointUnit =
                            _view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);
                        break;
                    // A second finger sets the pinch's start distance and centre before any scroll
                    // event sees two pointers.
                    case MotionEventActions.Pointer2Down:
                        if (_view.TouchMode == PlotTouchMode.Plot)
                        {
                            if (e.PointerCount >= 2)
                            {
                                var x = e.GetX(0) - e.GetX(1);
                                var y = e.GetY(0) - e.GetY(1);
                                _distanceStart = (float) Math.Sqrt(x * x + y * y);

                                _touchPointCenter.X = (e.GetX(0) + e.GetX(1)) / 2.0f;
                                _touchPointCenter.Y = (e.GetY(0) + e.GetY(1)) / 2.0f;
                            }
                        }
                        else if (_view.TouchMode == PlotTouchMode.Cursor)
                        {
                            if (e.PointerCount >= 2)
                            {
                                // Both fingers are converted to image pixels so their spread can
                                // be compared with the cursor area, which is stored in pixels.
                                var p1 = ScreenPxToBscanPx(e.GetX(0), e.GetY(0));
                                var p2 = ScreenPxToBscanPx(e.GetX(1), e.GetY(1));
                                _cursorDistanceStartX = (int) Math.Abs(p1.X - p2.X);
                                _cursorDistanceStartY = (int) Math.Abs(p1.Y - p2.Y);
                                var area = _view.CursorArea;
                                _cursorAreaTouchStart.X = area.Width();
                                _cursorAreaTouchStart.Y = area.Height();
                            }
                        }

                        break;
                }

                // Runs after the start state is recorded, because the detector's callbacks read
                // that state.
                _gestureDetector.OnTouchEvent(e);

                if (e.ActionMasked == MotionEventActions.Up)
                {
                    _savedAction = TouchAction.None;

                    if (_view.TouchMode == PlotTouchMode.Plot)
                    {
                        _view.Plot.EnableScroll();
                    }
                }

                return true;
            }

            /// <summary>
            /// In cursor mode a tap moves the cursor to the tapped point. Chart values come in the
            /// display unit; for inches they are turned into millimetres because
            /// `UpdateCursorsFromUnit` expects millimetres.
            /// </summary>
            public override bool OnSingleTapConfirmed(MotionEvent e)
            {
                var info = _view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);
                if (_view.TouchMode == PlotTouchMode.Cursor)
                {
                    double x = info.X, y = info.Y;
                    if (_view.Unit == MeasureUnit.Inch)
                    {
                        x = MathHelper.InchToMm(x);
                        y = MathHelper.InchToMm(y);
                    }

                    _view.UpdateCursorsFromUnit(x, y);
                }

                return true;
            }

            /// <summary>
            /// Outside strobe mode a long press switches to cursor mode and moves the cursor under
            /// the finger in one step.
            /// </summary>
            public override void OnLongPress(MotionEvent e)
            {
                var info = _view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);
                if (_view.TouchMode != PlotTouchMode.Strobe)
                {
                    _view.SetTouchMode(PlotTouchMode.Cursor);
                    double x = info.X, y = info.Y;
                    if (_view.Unit == MeasureUnit.Inch)
                    {
                        x = MathHelper.InchToMm(x);
                        y = MathHelper.InchToMm(y);
                    }

                    _view.UpdateCursorsFromUnit(x, y);
                }
            }

            /// <summary>
            /// Outside strobe mode: a double tap on the cursor enters cursor mode; off the cursor
            /// it leaves cursor mode, or, already in plot mode, resets the zoom.
            /// </summary>
            public override bool OnDoubleTap(MotionEvent e)
            {
                var info = _view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);
                if (_view.TouchMode != PlotTouchMode.Strobe)
                {
                    double x = info.X, y = info.Y;
                    if (_view.Unit == MeasureUnit.Inch)
                    {
                        x = MathHelper.InchToMm(x);
                        y = MathHelper.InchToMm(y);
                    }

                    if (_view.IsCursorTouched(x, y))
                    {
                        _view.SetTouchMode(PlotTouchMode.Cursor);
                        _view.RefreshPlot();
                    }
                    else
                    {
                        if (_view.TouchMode == PlotTouchMode.Cursor)
                        {
                            _view.SetTouchMode(PlotTouchMode.Plot);
                            _view.RefreshPlot();
                        }
                        else
                        {
                            _view.ZoomToOrigin();
                            // `ZoomToOrigin` replaced the viewport transform, so the listener's
                            // matrix is reloaded; otherwise the next drag would start from the old
                            // one.
                            _matrix.Set(_view.Plot.ViewPortHandler.MatrixTouch);
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// With two pointers the gesture pinches, with one it drags. In plot mode that zooms or
            /// pans the view; in cursor mode it resizes the area cursor or moves the cursor.
            /// </summary>
            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                var isPointerConsist = e2.PointerCount > 1;
                var info = _view.Plot.GetValuesByTouchPoint(e2.GetX(), e2.GetY(), YAxis.AxisDependency.Left);

                if (_view.TouchMode == PlotTouchMode.Plot)
                {
                    if (isPointerConsist)
                    {
                        // The zoom is uniform on both axes but depends only on the Y scale flag.
                        if (_view.Plot.ScaleYEnabled)
                        {
                            var x = e2.GetX(0) - e2.GetX(1);
                            var y = e2.GetY(0) - e2.GetY(1);
                            var distance = (float) Math.Sqrt(x * x + y * y);

                            // The first two-finger scroll of a zoom snapshots the matrix, distance
                            // and centre; later events scale relative to them.
                            var start = _savedAction != TouchAction.Zoom;
                            if (start)
                            {
                                _savedMatrix.Set(_matrix);
                                _distanceStart = distance;

                                _touchPointCenter.X = (e2.GetX(0) + e2.GetX(1)) / 2.0f;
                                _touchPointCenter.Y = (e2.GetY(0) + e2.GetY(1)) / 2.0f;
                                _savedAction = TouchAction.Zoom;
                            }

                            PerformZoom(distance);
                        }
                    }
                    else
                    {
                        if (_view.Plot.DragEnabled)
                        {
                            // Panning is skipped when the view is fully zoomed out with no offset,
                            // since nothing is left to move to.
                            if (!_view.Plot.IsFullyZoomedOut || !_view.Plot.HasNoDragOffset)
                            {
                                var start = _savedAction != TouchAction.Pan;
                                if (start)
                                {
                                    _savedMatrix.Set(_matrix);
                                    _touchStartPoint.X = e2.GetX();
                                    _touchStartPoint.Y = e2.GetY();
                                    _savedAction = TouchAction.Pan;
                                }

                                // Offsets are measured from where the pan started; a disabled axis
                                // contributes zero.
                                var distanceX1 = _view.Plot.DragXEnabled ? e2.GetX() - _touchStartPoint.X : 0f;
                                var distanceY1 = _view.Plot.DragYEnabled ? e2.GetY() - _touchStartPoint.Y : 0f;
                                PerformDrag(distanceX1, distanceY1);
                            }
                        }
                    }
                }
                else if (_view.TouchMode == PlotTouchMode.Cursor)
                {
                    // A pinch only resizes the cursor when it is an area cursor; otherwise even
                    // two fingers move the cursor.
                    if (isPointerConsist && (_view.Config.CursorType == ConfigCursorType.Area))
                    {
                        var p1 = ScreenPxToBscanPx(e2.GetX(0), e2.GetY(0));
                        var p2 = ScreenPxToBscanPx(e2.GetX(1), e2.GetY(1));

                        var start = _savedAction != TouchAction.Zoom;
                        if (start)
                        {
                            _cursorDistanceStartX = (int) Math.Abs(p1.X - p2.X);
                            _cursorDistanceStartY = (int) Math.Abs(p1.Y - p2.Y);
                            var area = _view.CursorArea;
                            _cursorAreaTouchStart.X = area.Width();
                            _cursorAreaTouchStart.Y = area.Height();
                            _savedAction = TouchAction.Zoom;
                        }
                        
                        // The change in spread is added to the size at pinch start. Example:
                        // spread 100 px at start, area width 50, spread now 140 gives width 90;
                        // `SetCursorArea` then clamps it.
                        var dx = (int) Math.Abs(p1.X - p2.X) - _cursorDistanceStartX;
                        var dy = (int) Math.Abs(p1.Y - p2.Y) - _cursorDistanceStartY;
                        _view.ZoomCursorArea(_cursorAreaTouchStart.X + dx, _cursorAreaTouchStart.Y + dy);
                    }
                    else
                    {
                        var start = _savedAction != TouchAction.Pan;
                        if (start)
                        {
                            // The first drag event stores the finger position; the delta below is
                            // the current position minus this start.
                            _touchStartPointUnit = info;
                            _savedAction = TouchAction.Pan;
                        }

                        var start_x = info.X;
                        var start_y = info.Y;
                        var stop_x = _touchStartPointUnit.X;
                        var stop_y = _touchStartPointUnit.Y;

                        var dx = start_x - stop_x;
                        var dy = start_y - stop_y;

                        // The delta is in the display unit; inches are converted because the
                        // cursor start is kept in millimetres.
                        if (_view.Unit == MeasureUnit.Inch)
                        {
                            dx = MathHelper.InchToMm(dx);
                            dy = MathHelper.InchToMm(dy);
                        }

                        // Example: cursor at 20 mm when the touch began, finger moved 5 mm right,
                        // so the cursor goes to 25 mm.
                        _view.UpdateCursorsFromUnit(_cursorTouchStart.X + dx, _cursorTouchStart.Y + dy);
                    }
                }

                return true;
            }

            /// <summary>
            /// Applies the total drag to the start snapshot. Y is negated on the inverted axis so
            /// the content follows the finger. The visible rectangle is stored before the surface
            /// renders, because `RefreshSurface` reads it.
            /// </summary>
            private void PerformDrag(float dx, float dy)
            {
                _matrix.Set(_savedMatrix);
                dy *= _view.Plot.AxisLeft.Inverted ? -1 : 1;
                _matrix.PostTranslate(dx, dy);
                _matrix = _view.Plot.ViewPortHandler.Refresh(_matrix, _view.Plot, false);
                _view.StoreAxisTransform();
                _view.ApplyAxesTransform();
                _view.RefreshSurface();
            }

            /// <summary>
            /// Scales uniformly around the pinch centre by current distance over start distance.
            /// Example: 200 px now over 100 px at start gives 2 (zoom in); 50 over 100 gives 0.5
            /// (zoom out). The zoom is only applied if the viewport can still zoom in that
            /// direction; the matrix is refreshed either way.
            /// </summary>
            private void PerformZoom(float distance)
            {
                var trans = GetTrans(_touchPointCenter.X, _touchPointCenter.Y);
                var vph = _view.Plot.ViewPortHandler;

                var scaleY = 1f;
                var isZoomingOut = false;
                if (distance >= 0)
                {
                    scaleY = distance / _distanceStart;
                    isZoomingOut = scaleY < 1f;
                }

                var canZoomMoreY = isZoomingOut ? vph.CanZoomOutMoreY() : vph.CanZoomInMoreY();
                scaleY = _view.Plot.ScaleYEnabled ? scaleY : 1f;

                if (canZoomMoreY)
                {
                    _matrix.Set(_savedMatrix);
                    // Rebuilt from the snapshot each event, so the scale is the total since pinch
                    // start, not a product of per-event scales.
                    _matrix.PostScale(scaleY, scaleY, trans.X, trans.Y);
                }

                MPPointF.RecycleInstance(trans);

                _matrix = vph.Refresh(_matrix, _view.Plot, false);
                _view.StoreAxisTransform();
                var bounds = _view.VisualAreaUnit;
                // In true-size fit the window is re-fitted to the image aspect, keeping its
                // top-left corner and current scale.
                if (_view.FitMode == ConfigFitMode.TrueSize)
                {
                    _view.SetProportionVisualLimits(bounds.Top, bounds.Left, true, false);
                }

                // `SetProportionVisualLimits` may have changed the viewport, so the listener
                // reloads the matrix it will build on next.
                _matrix.Set(_view.Plot.ViewPortHandler.MatrixTouch);
                _view.ApplyAxesTransform();
                _view.RefreshSurface();
            }

            /// <summary>
            /// Converts a screen point to the pivot used for scaling: X is measured from the
            /// content's left offset, and Y is negated and measured from the top on an inverted
            /// axis, or from the bottom edge otherwise.
            /// </summary>
            private MPPointF GetTrans(float x, float y)
            {
                var vph = _view.Plot.ViewPortHandler;

                var xTrans = x - vph.OffsetLeft();
                float yTrans;
                if (_view.Plot.AxisLeft.Inverted)
                {
                    yTrans = -(y - vph.OffsetTop());
                }
                else
                {
                    yTrans = -(_view.Plot.MeasuredHeight - y - vph.OffsetBottom());
                }

                return MPPointF.GetInstance(xTrans, yTrans);
            }

            /// <summary>
            /// Screen pixel to chart value, to millimetres, to image pixel. Only differences
            /// between two such points are used.
            /// </summary>
            private MPPointD ScreenPxToBscanPx(float x, float y)
            {
                var config = _view.Config;
                var value = _view.Plot.GetValuesByTouchPoint(x, y, YAxis.AxisDependency.Left);
                if (_view.Unit == MeasureUnit.Inch)
                {
                    value.X = MathHelper.InchToMm(value.X);
                    value.Y = MathHelper.InchToMm(value.Y);
                }

                value.X = config.MmToPx(value.X);
                value.Y = config.MmToPx(value.Y, true);

                return value;
            }
        }

        /// <summary>
        /// Milliseconds before the area cursor's amplitude search runs. The timer does not repeat,
        /// so each `Start` schedules one search and `Stop` drops a pending one.
        /// </summary>
        private const int CURSOR_DELAY = 100;
        /// <summary>
        /// Milliseconds the layout loop sleeps between checks, and the delay before a changed
        /// layout is applied.
        /// </summary>
        private const int PLOT_DELAY = 16;

        private const float AXIS_LINE_WIDTH = 1f;
        private const float GRID_LINE_WIDTH = 0.5f;
        private const float AXIS_TEXT_SIZE = 6.5f;
       
        /// <summary>
        /// Position of the cursor data set in the list built by `InitDataSets`.
        /// </summary>
        private const int CURSOR_DATASET_INDEX = 0;

        protected RelativeLayout Container;
        protected RelativeLayout PlotArea;
        protected BscanAscanChart VerticalAscan;
        protected BscanAscanChart HorizontalAscan;
        protected RangeSeekbar Seekbar;
        /// <summary>
        /// Starts in plot mode; `InitPlot` applies it so cursor colours match from the start.
        /// </summary>
        protected PlotTouchMode TouchMode = PlotTouchMode.Plot;

        /// <summary>
        /// `Off` hides both A-scans, `Static` docks them beside the plot, `Dynamic` floats them at
        /// the cursor.
        /// </summary>
        public enum AscanTypeOption
        {
            Off,
            Static,
            Dynamic
        }

        public enum AscanOrientationOption
        {
            Vertical,
            Horizontal,
            Both
        }

        /// <summary>
        /// Raised from `UpdateCursors` only when the clamped position actually changed and the
        /// caller allows it.
        /// </summary>
        public event Action CursorChanged;
        /// <summary>
        /// Raised on the UI thread after the area search has set a new offset for the real cursor.
        /// </summary>
        public event Action CursorAmplitudeFound;

        /// <summary>
        /// Raised once the surface is loaded and both worker loops are running.
        /// </summary>
        public event Action Loaded;

        /// <summary>
        /// Raised on the UI thread after the slice loop has replaced `Data`.
        /// </summary>
        public event Action DataReady;
        public event Action DataCleared;
        /// <summary>
        /// Seekbar range, truncated to integers.
        /// </summary>
        public event Action<int, int> RangeChanged;

        public BscanChart Plot { get; private set; }
        public BscanImage Surface { get; private set; }
        /// <summary>
        /// Pixel width of the vertical A-scan and height of the horizontal one; read when
        /// `InvalidateLayout(true)` builds the layout.
        /// </summary>
        public int AscanSize { get; set; } = 100;

        /// <summary>
        /// Cursor position in image pixels. `CursorY` reads `_cursorY` in C-scan projection and
        /// `_cursorZ` otherwise, so each projection keeps its own vertical position.
        /// </summary>
        private int _cursorX;
        private int _cursorY;
        private int _cursorZ;

        /// <summary>
        /// Rectangles stored as left, top, right, bottom in image pixels. `_maxRect` is the whole
        /// data area; `_visRect` is what the viewport shows and is rewritten by
        /// `StoreAxisTransform`.
        /// </summary>
        private int[] _visRect;
        private int[] _maxRect;
        /// <summary>
        /// Area-cursor data: entries 0 and 1 are the offset from the cursor to the strongest sample
        /// found, 2 the width, 3 the height used in C-scan, 4 the depth used otherwise.
        /// </summary>
        private int[] _cursorData;

        /// <summary>
        /// Keeps the seekbar handler from being subscribed twice.
        /// </summary>
        private bool _seekbarEventAttached;
        
        /// <summary>
        /// Set when the surface reports loaded; it makes a second `Create` a no-op and lets
        /// `RemoveAllViews` act.
        /// </summary>
        private bool _initiated;
        /// <summary>
        /// Vertical pixel offset passed to the surface when reading a slice or range; only map
        /// grids with vertical steps in B-scan projection set it.
        /// </summary>
        private int _sliceOffset;

        protected AscanTypeOption AscanType { get; set; } = AscanTypeOption.Static;

        protected AscanOrientationOption AscanOrientation { get; set; } =
            AscanOrientationOption.Both;

        /// <summary>
        /// The layout loop writes `_plotLayoutParams` and starts `_plotTimer`; the timer's handler
        /// applies those parameters on the UI thread.
        /// </summary>
        private BackgroundWorker _plotTask;
        private System.Timers.Timer _plotTimer;
        private RelativeLayout.LayoutParams _plotLayoutParams;

        public BscanView(Context context) : base(context)
        {
        }

        public BscanView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Both models must exist and run `Init` before `EnsureAscanView` sets their visibility and
        /// `EnsureAscanType` reaches their data sets.
        /// </summary>
        protected void InitAscan()
        {
            _vAscan = new VerticalAscanModel(this, VerticalAscan);
            _vAscan.Init();

            _hAscan = new HorizontalAscanModel(this, HorizontalAscan);
            _hAscan.Init();

            EnsureAscanView();
            EnsureAscanType();
        }

        /// <summary>
        /// Resets both A-scans to the full data area, then redraws them.
        /// </summary>
        protected void UpdateAscanLimits()
        {
            var bounds = MaxAreaUnit;
            SetAscanLimits(bounds.Left, bounds.Right, bounds.Top, bounds.Bottom);
            UpdateAscanByCursor();
        }

        /// <summary>
        /// Each model redraws only if enabled.
        /// </summary>
        protected void RefreshAscan()
        {
            _vAscan.Refresh();
            _hAscan.Refresh();
        }

        /// <summary>
        /// Takes millimetres: the horizontal A-scan gets left and right, the vertical one top and
        /// bottom, both converted to the display unit. The current zoom is then reapplied so the
        /// new ranges line up with the main plot.
        /// </summary>
        protected void SetAscanLimits(double left, double right, double top, double bottom)
        {
            var unit = Unit;
            _hAscan.SetLimits(MathHelper.ToMeasureValue(left, unit), MathHelper.ToMeasureValue(right, unit));
            _vAscan.SetLimits(MathHelper.ToMeasureValue(top, unit), MathHelper.ToMeasureValue(bottom, unit));
            ApplyAscanAxisTransform();
        }

        /// <summary>
        /// Each A-scan copies the main plot's scale and translation along the axis they share.
        /// </summary>
        protected void ApplyAscanAxisTransform()
        {
            _hAscan.Resize(Plot.ViewPortHandler.ScaleX, Plot.ViewPortHandler.TransX);
            _vAscan.Resize(Plot.ViewPortHandler.ScaleY, Plot.ViewPortHandler.TransY);
        }

        /// <summary>
        /// `Off` returns early; otherwise the enabled A-scans are redrawn.
        /// </summary>
        public void UpdateAscanByCursor()
        {
            if (AscanType == AscanTypeOption.Off) return;
            RefreshAscan();
        }

        /// <summary>
        /// Looked up by key throughout the class; a key missing from the dictionary throws
        /// `KeyNotFoundException`.
        /// </summary>
        protected Dictionary<string, Color> Colors = new Dictionary<string, Color>();

        /// <summary>
        /// Reads each colour from the resources of this view's context. Keys used elsewhere: axis,
        /// grid, series, cursor, cursorTarget1, cursorTarget2, strobe, selectedStrobe,
        /// strobeElements; cursorLabels is filled as well.
        /// </summary>
        protected virtual Dictionary<string, Color> GeneratePlotColors()
        {
            var colors = new Dictionary<string, Color>();

            var axisColor = new Color(ContextCompat.GetColor(Context, Resource.Color.plot_axis));
            colors.Add("axis", axisColor);

            var gridColor = new Color(ContextCompat.GetColor(Context, Resource.Color.plot_grid));
            colors.Add("grid", gridColor);

            var seriesColor = new Color(ContextCompat.GetColor(Context, Resource.Color.plot_series));
            colors.Add("series", seriesColor);

            var cursorColor = new Color(ContextCompat.GetColor(Context, Resource.Color.plot_cursor));
            colors.Add("cursor", cursorColor);

            var cursorColorLabel = new Color(ContextCompat.GetColor(Context, Resource.Color.plot_cursor_labels));
            colors.Add("cursorLabels", cursorColorLabel);

            var cursorColorTarget1 = new Color(ContextCompat.GetColor(Context, Resource.Color.plot_cursor_target1));
            colors.Add("cursorTarget1", cursorColorTarget1);

            var cursorColorTarget2 = new Color(ContextCompat.GetColor(Context, Resource.Color.plot_cursor_target2));
            colors.Add("cursorTarget2", cursorColorTarget2);

            var strobeColor = new Color(ContextCompat.GetColor(Context, Resource.Color.plot_strobe));
            colors.Add("strobe", strobeColor);

            var strobeActiveColor =
                new Color(ContextCompat.GetColor(Context, Resource.Color.plot_strobe_active));
            colors.Add("selectedStrobe", strobeActiveColor);

            var strobeElementsColor =
                new Color(ContextCompat.GetColor(Context, Resource.Color.plot_strobe_elements));
            colors.Add("strobeElements", strobeElementsColor);

            return colors;
        }

        /// <summary>
        /// Display unit from the global settings. Chart values are in this unit, while the cursor
        /// and area geometry are stored in pixels and millimetres.
        /// </summary>
        public MeasureUnit Unit => CoreLibrary.AppSettings.Unit;
        public float[] Data { get; protected set; }

        /// <summary>
        /// Width and height of `Data`; `GetRawAmplitude` indexes rows of this width. In map mode it
        /// comes from the map textures, using the depth texture in C-scan.
        /// </summary>
        public Size DataSize
        {
            get
            {
                if (AppSettings.Mode == ModeOption.Map)
                {
                    var map = MainApplication.CurrentMap;
                    return Projection == ConfigProjectionView.CScan
                        ? new Size(map.Config.TextureWidth, map.Config.TextureDepth)
                        : new Size(map.Config.TextureWidth, map.Config.TextureHeight);
                }

                return Projection == ConfigProjectionView.CScan
                    ? new Size(SaftConfig.ImageWidth, 41)
                    : new Size(SaftConfig.ImageWidth, SaftConfig.ImageHeight);
            }
        }

        /// <summary>
        /// Size of one shot image; the default `_maxRect` and the viewport width both start from
        /// it.
        /// </summary>
        public Size ShotSize => new Size(SaftConfig.ImageWidth, SaftConfig.ImageHeight);

        /// <summary>
        /// Visible rectangle in image pixels; `RefreshSurface` hands it to the surface.
        /// </summary>
        public Rect VisualArea => new Rect(
            _visRect[0],
            _visRect[1],
            _visRect[2],
            _visRect[3]
        );

        /// <summary>
        /// The same rectangle in millimetres (not the display unit); vertical edges use the
        /// vertical conversion.
        /// </summary>
        public RectF VisualAreaUnit
        {
            get
            {
                var config = Config;
                var left = (float) config.PxToMm(_visRect[0]);
                var right = (float) config.PxToMm(_visRect[2]);
                var top = (float) config.PxToMm(_visRect[1], true);
                var bottom = (float) config.PxToMm(_visRect[3], true);

                var rect = new RectF(left, top, right, bottom);

                return rect;
            }
        }

        public Rect MaxArea => new Rect(
            _maxRect[0],
            _maxRect[1],
            _maxRect[2],
            _maxRect[3]
        );

        /// <summary>
        /// Maximum area in millimetres; the A-scans and plot axes convert it to the display unit.
        /// </summary>
        public RectF MaxAreaUnit
        {
            get
            {
                var config = Config;
                var left = (float) config.PxToMm(_maxRect[0]);
                var right = (float) config.PxToMm(_maxRect[2]);
                var top = (float) config.PxToMm(_maxRect[1], true);
                var bottom = (float) config.PxToMm(_maxRect[3], true);

                var rect = new RectF(left, top, right, bottom);

                return rect;
            }
        }

        /// <summary>
        /// The setter clamps so an area cursor stays inside the data. Example: max area 0 to 512,
        /// width 50, offset 25, so X stays within 25 to 486. Any other cursor type clamps to 0 to
        /// 511.
        /// </summary>
        public int CursorX
        {
            get => _cursorX;
            protected set
            {
                var offset = Config.CursorType == ConfigCursorType.Area
                    ? (int) (_cursorData[2] * 0.5)
                    : 0;

                var max = MaxArea;
                _cursorX = MathHelper.Clamp(value, max.Left + offset, max.Right - 1 - offset);
            }
        }

        /// <summary>
        /// Same clamping along the vertical axis, using the height in C-scan and the depth
        /// otherwise, and writing to the field for the current projection.
        /// </summary>
        public int CursorY
        {
            get => Projection == ConfigProjectionView.CScan ? _cursorY : _cursorZ;
            protected set
            {
                var offset = Config.CursorType == ConfigCursorType.Area
                    ? (int) ((Projection == ConfigProjectionView.CScan ? _cursorData[3] : _cursorData[4]) * 0.5)
                    : 0;

                var max = MaxArea;
                var y = MathHelper.Clamp(value, max.Top + offset, max.Bottom - 1 - offset);

                if (Projection == ConfigProjectionView.CScan) _cursorY = y;
                else _cursorZ = y;
            }
        }

        public double CursorXUnit => Config.PxToMm(CursorX + 1);

        public double CursorYUnit => Config.PxToMm(CursorY + 1, true);

        /// <summary>
        /// Rectangle centred on the cursor, half the size on each side. Example: width 50, cursor X
        /// 100 gives left 75 and right 125. The half sizes are truncated, so an odd width loses one
        /// pixel.
        /// </summary>
        public Rect CursorArea
        {
            get
            {
                var w = (int) (_cursorData[2] * 0.5);
                var h = (int) ((Projection == ConfigProjectionView.CScan ? _cursorData[3] : _cursorData[4]) * 0.5);
                var x = CursorX;
                var y = CursorY;

                var rect = new Rect(
                    x - w,
                    y - h,
                    x + w,
                    y + h
                );

                return rect;
            }
        }

        /// <summary>
        /// Cursor area in millimetres; `IsCursorTouched` compares taps against it.
        /// </summary>
        public RectF CursorAreaUnit
        {
            get
            {
                var area = CursorArea;
                var config = Config;

                var left = (float) config.PxToMm(area.Left + 1);
                var right = (float) config.PxToMm(area.Right + 1);
                var top = (float) config.PxToMm(area.Top + 1, true);
                var bottom = (float) config.PxToMm(area.Bottom + 1, true);

                var rect = new RectF(left, top, right, bottom);

                return rect;
            }
        }

        /// <summary>
        /// For an area cursor, where the search found the strongest sample (centre plus offset);
        /// for any other type, the cursor itself. The dynamic A-scans follow this position.
        /// </summary>
        public int RealCursorX => Config.CursorType == ConfigCursorType.Area ? CursorX + _cursorData[0] : CursorX;

        public int RealCursorY => Config.CursorType == ConfigCursorType.Area ? CursorY + _cursorData[1] : CursorY;

        public double RealCursorXUnit => Config.PxToMm(RealCursorX + 1);

        public double RealCursorYUnit => Config.PxToMm(RealCursorY + 1, true);

        /// <summary>
        /// Global current configuration, looked up on each access; methods that use it several
        /// times read it once into a local.
        /// </summary>
        public BscanConfig Config => MainApplication.CurrentConfig;

        protected ConfigFitMode FitMode => Config.FitMode;

        /// <summary>
        /// Volume projection is treated as B-scan for cursors, the seekbar and the geometry.
        /// </summary>
        protected ConfigProjectionView Projection
        {
            get
            {
                var projection = Config.ProjectionType;
                return projection == ConfigProjectionView.Volume ? ConfigProjectionView.BScan : projection;
            }
        }

        /// <summary>
        /// `_matrix` is scratch space for viewport changes. `_sync` blocks a caller until a queued
        /// surface event runs its completion callback; each wait is followed by `Reset` so the next
        /// wait blocks again.
        /// </summary>
        readonly Matrix _matrix = new Matrix();
        readonly ManualResetEvent _sync = new ManualResetEvent(false);

        private BackgroundWorker _sliceUpdateTask;
        /// <summary>
        /// Set by `UpdateSlice` and cleared by the slice loop, so several requests made before the
        /// loop wakes lead to one read.
        /// </summary>
        private readonly ManualResetEvent _sliceUpdateSync = new ManualResetEvent(false);
        /// <summary>
        /// One-shot timer for the area-cursor amplitude search; created in `Create`.
        /// </summary>
        private System.Timers.Timer _cursorTimer;
        
        /// <summary>
        /// Children are removed only after the surface has loaded; `_initiated` is cleared so
        /// `Create` can inflate again.
        /// </summary>
        public override void RemoveAllViews()
        {
            if (_initiated) base.RemoveAllViews();
            _initiated = false;
        }

        /// <summary>
        /// Disposes the child views and cancels both workers. The workers are created in `Create`,
        /// so this cannot run before it.
        /// </summary>
        public new void Dispose()
        {
            Surface?.Dispose();
            Plot?.Dispose();
            VerticalAscan?.Dispose();
            HorizontalAscan?.Dispose();

            if (_plotTask.IsBusy) _plotTask.CancelAsync();
            _plotTask.Dispose();

            if (_sliceUpdateTask.IsBusy) _sliceUpdateTask.CancelAsync();
            _sliceUpdateTask.Dispose();
        }

        public Dictionary<string, long> GetDebugLog(ConfigMeasurementMode mode) => Surface.GetDebugLog(mode);

        /// <summary>
        /// Safe to call again only after `RemoveAllViews` has cleared `_initiated`. Views are found
        /// and colours built before `InitAscan` and `InitPlot`, which read them. The workers are
        /// built here but started only when the surface reports loaded.
        /// </summary>
        public void Create()
        {
            if (_initiated) return;

            Inflate(Context, Resource.Layout.layout_bscan_view, this);

            Plot = FindViewById<BscanChart>(Resource.Id.bscan);
            Container = FindViewById<RelativeLayout>(Resource.Id.bscan_area);
            PlotArea = FindViewById<RelativeLayout>(Resource.Id.bscan_plot);
            Surface = FindViewById<BscanImage>(Resource.Id.bscan_surface);

            VerticalAscan = FindViewById<BscanAscanChart>(Resource.Id.bscan_vascan);
            HorizontalAscan = FindViewById<BscanAscanChart>(Resource.Id.bscan_hascan);

            Seekbar = FindViewById<RangeSeekbar>(Resource.Id.bscan_seekbar);
            EnsureSeekbar();

            Colors.Clear();
            Colors = GeneratePlotColors();

            _cursorTimer = new System.Timers.Timer(CURSOR_DELAY) {AutoReset = false};
            _cursorTimer.Elapsed += CursorTimerOnElapsed;

            // Set only when null, so cursor size and areas survive a re-create.
            if (_cursorData == null) _cursorData = new[] {0, 0, 50, 10, 50};
            
            var size = ShotSize;
            // The default maximum and visible areas both cover one full shot.
            if (_maxRect == null) _maxRect = new[] {0, 0, size.Width, size.Height};
            if (_visRect == null) _visRect = new[] {_maxRect[0], _maxRect[1], _maxRect[2], _maxRect[3]};

            InitAscan();
            InitPlot();

            // Needs the A-scan models from `InitAscan`; with true it rebuilds every layout
            // parameter.
            InvalidateLayout(true);
            _plotTimer = new System.Timers.Timer(PLOT_DELAY) {AutoReset = false};
            _plotTimer.Elapsed += PlotTimerOnElapsed;

            _plotTask = new BackgroundWorker {WorkerReportsProgress = false, WorkerSupportsCancellation = true};
            _plotTask.DoWork += PlotTaskOnDoWork;

            _sliceUpdateTask = new BackgroundWorker {WorkerReportsProgress = false, WorkerSupportsCancellation = true};
            _sliceUpdateTask.DoWork += SliceUpdateTaskOnDoWork;

            Surface.Loaded += SurfaceOnLoaded;
            Surface.Unloaded += SurfaceOnUnloaded;
        }

        public void Destroy()
        {
            RemoveAllViews();
            Dispose(true);
        }

        /// <summary>
        /// Does nothing when there is no data. Otherwise it drops `Data`, clears the surface,
        /// resets the viewport and redraws the A-scans before notifying listeners.
        /// </summary>
        public void Clear()
        {
            if (Data == null) return;

            ClearSurface();
            RefreshViewportToOrigin();
            RefreshAscan();

            DataCleared?.Invoke();
        }

        /// <summary>
        /// Dispatches a configuration or data change to the smallest update that covers it.
        /// </summary>
        public void Refresh(BscanRefreshMode mode)
        {
            // Bscan and Crack modes always allow a refresh; map mode allows it only for a single
            // grid or a map with at most one item; any other mode never does.
            bool IsRefreshAllowed()
            {
                var allowed = false;

                switch (AppSettings.Mode)
                {
                    case ModeOption.Bscan:
                    case ModeOption.Crack:
                        allowed = true;
                        break;
                    case ModeOption.Map:
                        var map = MainApplication.CurrentMap;
                        if (map.Config.GridType == ConfigMapGrid.Single) allowed = true;
                        else allowed = map.Items.Count <= 1;
                        break;
                }

                return allowed;
            }

            // Reconstructs the shown shot again. In map mode the item is the one under the map
            // cursor, or the only item. Its data is loaded from file if missing, and for grids the
            // surface store is cleared, waiting until that is done, before the new shot is saved
            // back to the item.
            void LocalRefresh()
            {
                if (IsRefreshAllowed()) switch (AppSettings.Mode)
                {
                    case ModeOption.Bscan:
                    case ModeOption.Crack:
                        ShotOnBscan();
                        break;
                    case ModeOption.Map:
                        var map = MainApplication.CurrentMap;

                        // Falls back to the single item only when the map has exactly one;
                        // otherwise a missing cell means nothing is shot.
                        var mapItem = map.GetItem(map.CursorX, map.CursorY) ??
                                      (map.Items.Count == 1 ? map.Items.Values.FirstOrDefault() : null);
                        
                        if (mapItem != null)
                        {
                            if (map.RawData == null || map.MeasureData == null)
                            {
                                map.LoadDataFromFile(mapItem.X, mapItem.Y, out var measure, out var raw);
                                map.MeasureData = measure;
                                map.RawData = raw;
                            }

                            if (map.Config.GridType != ConfigMapGrid.Single)
                            {
                                Surface.QueueEvent(() => { Surface.ClearStore(); }, () => _sync.Set());
                                _sync.WaitOne();
                                _sync.Reset();
                            }

                            ShotOnMap(() => map.SaveItem(mapItem, map.ReconstructedData));
                        }

                        break;
                    default:
                        break;
                }
            }

            var config = Config;
            // Read before the switch; passing the unchanged maximum to `SetAbsoluteLimits`
            // re-applies the axes in the current unit.
            var max = MaxArea;
            switch (mode)
            {
                case BscanRefreshMode.PlotUpdate:
                    RefreshPlot();
                    break;
                // Fit mode changes only the zoom, not the data.
                case BscanRefreshMode.FitChanged:
                    ZoomToOrigin();
                    break;
                // Projection changes alter the data area, so the viewport is reset and a new slice
                // is read.
                case BscanRefreshMode.ProjectionChanged:
                    RefreshViewportToOrigin();
                    Surface.MarkModelDirty();
                    UpdateSlice();
                    break;
                // Rechecks the A-scan style and placement, then re-fits the viewport.
                case BscanRefreshMode.ConfigUpdate:
                    EnsureAscanType();
                    EnsureAscanView();
                    InvalidateLayout(false);
                    RefreshViewportToOrigin();
                    break;
                case BscanRefreshMode.RenderParamUpdate:
                    RefreshSurface();
                    UpdateAscanByCursor();
                    break;
                case BscanRefreshMode.ReconstructParamUpdate:
                    LocalRefresh();
                    break;
                case BscanRefreshMode.CursorTypeChanged:
                    UpdateCursors(CursorX, CursorY);
                    break;
                case BscanRefreshMode.MeasureModeChanged:
                    // C-scan height depends on the slice count, so the viewport is reset before
                    // the data is cleared.
                    if (config.ProjectionType == ConfigProjectionView.CScan) RefreshViewportToOrigin();
                    if (IsRefreshAllowed()) Clear();
                    break;
                case BscanRefreshMode.HardwareParamUpdate:
                    if (IsRefreshAllowed()) Clear();
                    break;
                case BscanRefreshMode.SliceChanged:
                    UpdateSlice();
                    break;
                // Re-applies the axes and redraws, then reconstructs the shot again.
                case BscanRefreshMode.HardwareZoomPanUpdate:
                    SetAbsoluteLimits(max.Left, max.Right, max.Top, max.Bottom);
                    RefreshPlot();
                    LocalRefresh();
                    break;
                case BscanRefreshMode.AscanViewUpdate:
                    EnsureAscanView();
                    InvalidateLayout(false);
                    break;
                case BscanRefreshMode.AscanTypeUpdate:
                    EnsureAscanType();
                    RefreshAscan();
                    break;
                // Axis ranges are stored in the display unit, so they are recomputed from the
                // pixel maximum.
                case BscanRefreshMode.UnitChanged:
                    SetAbsoluteLimits(max.Left, max.Right, max.Top, max.Bottom);
                    RefreshPlot();
                    UpdateAscanByCursor();
                    break;
            }
        }

        /// <summary>
        /// With `force`, layout parameters are rebuilt. Static mode docks the vertical A-scan on
        /// the left and the horizontal one at the bottom, and the plot goes right of and above
        /// them. With both shown, margins keep the corner clear: AscanSize 100 gives the vertical
        /// chart a 100 px bottom margin and the horizontal one a 100 px left margin. Dynamic and
        /// Off leave the charts overlaying a full-size plot. Unless Off, the A-scans are then
        /// placed and given limits.
        /// </summary>
        protected void InvalidateLayout(bool force = true)
        {
            if (force)
            {
                var chartParams = new LayoutParams(ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.MatchParent);
                var vAscanParams = new LayoutParams(AscanSize, LayoutParams.MatchParent);
                var hAscanParams = new LayoutParams(LayoutParams.MatchParent, AscanSize);

                if (AscanType != AscanTypeOption.Off)
                {
                    if (AscanType == AscanTypeOption.Static)
                    {
                        _vAscan.DecorateByType(AscanType);
                        _hAscan.DecorateByType(AscanType);

                        if (AscanOrientation == AscanOrientationOption.Both)
                        {
                            vAscanParams.BottomMargin = AscanSize;
                            hAscanParams.LeftMargin = AscanSize;
                        }

                        vAscanParams.AddRule(LayoutRules.AlignParentLeft);
                        hAscanParams.AddRule(LayoutRules.AlignParentBottom);

                        chartParams.AddRule(LayoutRules.RightOf, VerticalAscan.Id);
                        chartParams.AddRule(LayoutRules.Above, HorizontalAscan.Id);
                    }
                    else if (AscanType == AscanTypeOption.Dynamic)
                    {
                        _vAscan.DecorateByType(AscanType);
                        _hAscan.DecorateByType(AscanType);
                    }
                }


                VerticalAscan.LayoutParameters = vAscanParams;
                HorizontalAscan.LayoutParameters = hAscanParams;
                // One parameter object is shared by the surface, plot and plot area; the layout
                // timer later gives the plot area and surface the chart's content rectangle.
                Surface.LayoutParameters = Plot.LayoutParameters = PlotArea.LayoutParameters = chartParams;
            }

            if (AscanType != AscanTypeOption.Off)
            {
                UpdateAscanArea();
                UpdateAscanLimits();
            }
        }

        /// <summary>
        /// Maps the configured view onto type and orientation. `Off` also hides both charts here;
        /// for the other values visibility is set later by `UpdateAscanArea`.
        /// </summary>
        protected void EnsureAscanView()
        {
            switch (Config.AscanView)
            {
                case ConfigAscanView.StaticVertical:
                    AscanType = AscanTypeOption.Static;
                    AscanOrientation = AscanOrientationOption.Vertical;
                    break;
                case ConfigAscanView.StaticHorizontal:
                    AscanType = AscanTypeOption.Static;
                    AscanOrientation = AscanOrientationOption.Horizontal;
                    break;
                case ConfigAscanView.StaticBoth:
                    AscanType = AscanTypeOption.Static;
                    AscanOrientation = AscanOrientationOption.Both;
                    break;
                case ConfigAscanView.DynamicVertical:
                    AscanType = AscanTypeOption.Dynamic;
                    AscanOrientation = AscanOrientationOption.Vertical;
                    break;
                case ConfigAscanView.DynamicHorizontal:
                    AscanType = AscanTypeOption.Dynamic;
                    AscanOrientation = AscanOrientationOption.Horizontal;
                    break;
                case ConfigAscanView.DynamicBoth:
                    AscanType = AscanTypeOption.Dynamic;
                    AscanOrientation = AscanOrientationOption.Both;
                    break;
                case ConfigAscanView.Off:
                    AscanType = AscanTypeOption.Off;
                    AscanOrientation = AscanOrientationOption.Both;
                    break;
            }

            if (AscanType == AscanTypeOption.Off)
            {
                _vAscan.Visible = false;
                _hAscan.Visible = false;
            }
        }

        /// <summary>
        /// Filled drawing follows the configured A-scan type for both charts at once.
        /// </summary>
        protected void EnsureAscanType()
        {
            var fill = Config.AscanType == ConfigAscanType.Filled;

            _vAscan.SetDrawFilled(fill);
            _hAscan.SetDrawFilled(fill);
        }

        /// <summary>
        /// Shows only the charts the orientation needs, changing visibility only when it differs,
        /// then lets each enabled model place itself.
        /// </summary>
        protected void UpdateAscanArea()
        {
            if (AscanType == AscanTypeOption.Off) return;
            switch (AscanOrientation)
            {
                case AscanOrientationOption.Vertical:
                    if (!_vAscan.Visible) _vAscan.Visible = true;
                    if (_hAscan.Visible) _hAscan.Visible = false;
                    break;
                case AscanOrientationOption.Horizontal:
                    if (_vAscan.Visible) _vAscan.Visible = false;
                    if (!_hAscan.Visible) _hAscan.Visible = true;
                    break;
                case AscanOrientationOption.Both:
                    if (!_vAscan.Visible) _vAscan.Visible = true;
                    if (!_hAscan.Visible) _hAscan.Visible = true;
                    break;
            }

            _vAscan.UpdateArea();
            _hAscan.UpdateArea();
        }

        /// <summary>
        /// Sets up the main chart: the custom touch listener shares the viewport's touch matrix, Y
        /// zoom is capped at 10, and axes span the maximum area in the display unit with the left
        /// axis inverted so depth grows downward. Data sets must exist before `SetTouchMode`, which
        /// reads the cursor set. The last step zooms to the stored visible area, so a re-created
        /// view keeps its previous window.
        /// </summary>
        protected void InitPlot()
        {
            var axisColor = Colors["axis"];
            var unit = Unit;
            var bounds = MaxAreaUnit;
            var visBounds = VisualAreaUnit;

            var textSize = MikePhil.Charting.Util.Utils.ConvertDpToPixel(AXIS_TEXT_SIZE);
            var borderWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(AXIS_LINE_WIDTH);
            var gridWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(GRID_LINE_WIDTH);

            Plot.SetOnTouchListener(new PlotTouchListener(this, Plot.ViewPortHandler.MatrixTouch));
            Plot.ViewPortHandler.SetMaximumScaleY(10);

            Plot.Renderer = new BscanDataRenderer(this);

            var leftAxis = Plot.AxisLeft;
            leftAxis.AxisMinimum = (float) MathHelper.ToMeasureValue(bounds.Top, unit);
            leftAxis.AxisMaximum = (float) MathHelper.ToMeasureValue(bounds.Bottom, unit);
            leftAxis.SetPosition(YAxis.YAxisLabelPosition.InsideChart);
            leftAxis.TextColor = axisColor;
            leftAxis.TextSize = textSize;

            leftAxis.AxisLineColor = axisColor;
            leftAxis.AxisLineWidth = borderWidth;
            leftAxis.SetDrawGridLines(false);
            leftAxis.SetDrawAxisLine(true);
            leftAxis.Inverted = true;
            leftAxis.ValueFormatter = new UnitAxisValueFormatter();
            Plot.RendererLeftYAxis = new BscanYAxisRenderer(Plot)
            {
                TickColor = axisColor,
                MajorTicksStrokeWidth = borderWidth,
                MinorTicksStrokeWidth = gridWidth
            };

            var topAxis = Plot.XAxis;
            topAxis.AxisMinimum = (float) MathHelper.ToMeasureValue(bounds.Left, unit);
            topAxis.AxisMaximum = (float) MathHelper.ToMeasureValue(bounds.Right, unit);
            topAxis.Position = XAxis.XAxisPosition.TopInside;
            topAxis.TextColor = axisColor;
            topAxis.TextSize = textSize;

            topAxis.AxisLineColor = axisColor;
            topAxis.AxisLineWidth = borderWidth;
            topAxis.SetDrawGridLines(false);
            topAxis.SetDrawAxisLine(true);
            topAxis.ValueFormatter = new UnitAxisValueFormatter();
            Plot.SetXAxisRenderer(new BscanXAxisRenderer(Plot)
            {
                TickColor = axisColor,
                MajorTicksStrokeWidth = borderWidth,
                MinorTicksStrokeWidth = gridWidth
            });

            var dataSets = InitDataSets();
            Plot.Data = new LineData(dataSets);

            SetTouchMode(TouchMode);
            Zoom(visBounds.Left, visBounds.Right, visBounds.Top, visBounds.Bottom);

            RefreshSurface();
        }

        /// <summary>
        /// The cursor set comes first, matching `CURSOR_DATASET_INDEX`; strobes come second and are
        /// drawn filled.
        /// </summary>
        protected IList<ILineDataSet> InitDataSets()
        {
            var cursorSet = new BscanCursorDataSet("Cursors")
            {
                TargetColor1 = Colors["cursorTarget1"],
                TargetColor2 = Colors["cursorTarget2"],
                AxisDependency = YAxis.AxisDependency.Left
            };
            cursorSet.SetColor(Colors["cursor"], 255);

            var strobesSet = new BscanStrobeDataSet(null, "Strobes")
            {
                AxisDependency = YAxis.AxisDependency.Left,
                Color = Colors["strobe"],
                FillAlpha = 50,
                ValueTextColor = Colors["strobeElements"],
                ValueTextSize = 13,
                ValueTypeface = Typeface.DefaultBold,
                SelectionColor = Colors["selectedStrobe"],
                Marker = new StrobeAmplitudeMarker(6, Colors["strobeElements"])
            };
            strobesSet.SetDrawFilled(true);

            var dataSets = new List<ILineDataSet> {cursorSet, strobesSet};
            return dataSets;
        }

        /// <summary>
        /// Cursor lines and targets are fully opaque in cursor mode and half opaque (0x7F)
        /// otherwise. The colours are built as new values, so the entries in `Colors` stay
        /// unchanged.
        /// </summary>
        protected void SetTouchMode(PlotTouchMode mode)
        {
            TouchMode = mode;

            var dataSet = (BscanCursorDataSet) Plot.Data.GetDataSetByIndex(CURSOR_DATASET_INDEX);
            dataSet.SetColor(Colors["cursor"],
                TouchMode == PlotTouchMode.Cursor ? 0xFF : 0x7F);
            var targetColor1 = new Color(Colors["cursorTarget1"]);
            targetColor1.A = (byte)(TouchMode == PlotTouchMode.Cursor ? 0xFF : 0x7F);
            dataSet.TargetColor1 = targetColor1;
            dataSet.TargetColor2 = new Color(Colors["cursorTarget2"])
                {A = (byte)(TouchMode == PlotTouchMode.Cursor ? 0xFF : 0x7F)};
        }

        /// <summary>
        /// The handler is removed while `GuiHelper` reconfigures the seekbar for the current
        /// projection, then attached again, so configuration changes do not raise `RangeChanged`.
        /// </summary>
        public void EnsureSeekbar()
        {
            if (Seekbar == null) return;

            if (_seekbarEventAttached)
            {
                Seekbar.ValueChanged -= SeekbarViewOnValueChanged;
                _seekbarEventAttached = false;
            }

            GuiHelper.EnsureSeekbar(Seekbar, Projection);

            if (!_seekbarEventAttached)
            {
                Seekbar.ValueChanged += SeekbarViewOnValueChanged;
                _seekbarEventAttached = true;
            }
        }

        public void SetSeekbarValues(int min, int max)
        {
            Seekbar.SetValues(min, max);
            Seekbar.Invalidate();
        }

        public void OnResume() => Surface?.OnResume();

        public void OnPause() => Surface?.OnPause();

        /// <summary>
        /// Blocks the caller until the surface has rebuilt its models and buffers, then clears the
        /// shown data.
        /// </summary>
        public void ReallocateSurface()
        {
            Surface.QueueEvent(() => { Surface.UpdateModelsAndBuffers(); }, () => _sync.Set());
            _sync.WaitOne();
            _sync.Reset();
            Clear();
        }


        /// <summary>
        /// The surface draws the region in `VisualArea`, so `_visRect` must be current before this
        /// is called.
        /// </summary>
        protected void RefreshSurface()
        {
            Surface.Rect = VisualArea;
            Surface.Render();
        }

        protected void ClearSurface()
        {
            Data = null;
            Surface.Clear();
        }

        /// <summary>
        /// Reconstructs the current B-scan or crack record. `onComplete` is invoked once on every
        /// return path, including the early exits for another mode or missing raw or measure data.
        /// With deep calculation the work runs on the thread pool behind a loading indicator;
        /// otherwise the caller blocks until the surface finishes.
        /// </summary>
        public void ShotOnBscan(bool reload = false, Action onComplete = null)
        {
            if (AppSettings.Mode != ModeOption.Bscan && AppSettings.Mode != ModeOption.Crack)
            {
                onComplete?.Invoke();
                return;
            }

            var bscan = AppSettings.Mode == ModeOption.Crack
                ? MainApplication.CurrentCrack
                : MainApplication.CurrentBscan;
            if (bscan.RawData == null || bscan.MeasureData == null)
            {
                onComplete?.Invoke();
                return;
            }

            var context = (MainActivity) Context;
            var config = Config;

            // Stores the result with the configuration's current velocity and delay, pushes it to
            // the surface and waits, then resets the viewport and requests a slice.
            void ApplyBscanResult(float[] recData)
            {
                bscan.ReconstructedData = recData;

                bscan.Velocity = config.ComputedMaterialSpeed;
                bscan.Delay = config.ComputedTractDelay;

                // Blocks until the surface has taken the new data, so the viewport refresh and
                // slice read below see it.
                // A B-scan or crack record holds one shot: its image replaces the store instead of merging with the one shown before.
                Surface.QueueEvent(() => { Surface.AddData(0, 0, false); }, () => _sync.Set());
                _sync.WaitOne();
                _sync.Reset();
                RefreshViewportToOrigin();
                UpdateSlice();
            }

            // The configuration takes the record's velocity and delay before reconstruction;
            // `ApplyBscanResult` copies the configuration values back onto the record afterwards.
            config.ComputedMaterialSpeed = bscan.Velocity;
            config.ComputedTractDelay = bscan.Delay;


            // Stops any pending amplitude search while data is replaced; the slice loop restarts
            // the timer after new data arrives.
            if (config.CursorType == ConfigCursorType.Area) _cursorTimer.Stop();

            float[] shot = null;
            if (config.MatrixDeepCalculation)
            {
                context.RunOnUiThread(() => { context.ShowLoading(context.GetString(Resource.String.loading)); });

                ThreadPool.QueueUserWorkItem(_ =>
                {
                    Surface.QueueEvent(() =>
                    {
                        var recData = bscan.ReconstructedData;
                        // With `reload`, a stored result is loaded into the surface instead of
                        // being reconstructed again.
                        if (reload && recData != null)
                        {
                            shot = recData;
                            Surface.LoadReconstructedData(recData);
                        }
                        else
                        {
                            shot = Surface.Reconstruct(bscan.MeasureData, bscan.RawData);
                        }
                    }, () => _sync.Set());

                    _sync.WaitOne();
                    _sync.Reset();

                    // A failed reconstruction still completes and hides the indicator, but leaves
                    // the record and viewport unchanged.
                    if (shot == null)
                    {
                        onComplete?.Invoke();
                        context.RunOnUiThread(() => { context.HideLoading(); });
                        return;
                    }

                    ApplyBscanResult(shot);

                    onComplete?.Invoke();

                    context.RunOnUiThread(() => { context.HideLoading(); });
                });
            }
            else
            {
                Surface.QueueEvent(
                    () => { shot = Surface.Reconstruct(bscan.MeasureData, bscan.RawData); },
                    () => _sync.Set());

                _sync.WaitOne();
                _sync.Reset();
                if (shot == null)
                {
                    onComplete?.Invoke();
                    return;
                }

                ApplyBscanResult(shot);

                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Reconstructs the map item under the map cursor, or the only item. `onComplete` is
        /// invoked on every path, including when the item or its data is missing.
        /// </summary>
        public void ShotOnMap(Action onComplete = null)
        {
            if (AppSettings.Mode != ModeOption.Map)
            {
                onComplete?.Invoke();
                return;
            }

            var map = MainApplication.CurrentMap;
            var item = map.GetItem(map.CursorX, map.CursorY)
                       ?? (map.Items.Count == 1 ? map.Items.Values.FirstOrDefault() : null);

            if (item == null || map.RawData == null || map.MeasureData == null)
            {
                onComplete?.Invoke();
                return;
            }

            var context = (MainActivity) Context;
            var config = Config;
            var stepX = map.Config.StepXPixels;
            var stepY = map.Config.StepYPixels;

            // The result and the item's velocity and delay are stored first; an item outside the
            // selected area then returns before being merged or shown.
            void ApplyMapResult(float[] sampleData)
            {
                map.ReconstructedData = sampleData;

                item.Velocity = config.ComputedMaterialSpeed;
                item.Delay = config.ComputedTractDelay;

                var area = map.SelectedDataArea;
                if (item.X < area.Left || item.X > area.Right)
                {
                    return;
                }

                if (item.Y < area.Top || item.Y > area.Bottom)
                {
                    return;
                }

                MergeMapData(item, stepX, stepY);

                var offsetX = 0;
                var offsetY = 0;

                // Pixel offset of this item inside the merged image. Example: step 20 px and item
                // X 3 give an offset of 40.
                if (map.Config.GridType == ConfigMapGrid.Horizontal || map.Config.GridType == ConfigMapGrid.Multi)
                {
                    offsetX = (int) ((item.X - 1) * stepX);
                }

                // A vertical offset applies only in C-scan, where map rows stack along the image's
                // vertical axis.
                if (map.Config.ProjectionType == ConfigProjectionView.CScan)
                {
                    if (map.Config.GridType == ConfigMapGrid.Vertical || map.Config.GridType == ConfigMapGrid.Multi)
                    {
                        offsetY = (int) ((item.Y - 1) * stepY);
                    }
                }

                // Positions the viewport at this item; an offset of zero falls back to the start
                // of the selected area.
                RefreshViewportToOrigin(offsetX, offsetY);
                UpdateSlice();
            }

            if (config.CursorType == ConfigCursorType.Area) _cursorTimer.Stop();
            config.ComputedMaterialSpeed = item.Velocity;
            config.ComputedTractDelay = item.Delay;


            float[] shot = null;
            if (config.MatrixDeepCalculation)
            {
                context.RunOnUiThread(() => { context.ShowLoading(context.GetString(Resource.String.loading)); });

                ThreadPool.QueueUserWorkItem(_ =>
                {
                    Surface.QueueEvent(() => { shot = Surface.Reconstruct(map.MeasureData, map.RawData); },
                        () => _sync.Set());

                    _sync.WaitOne();
                    _sync.Reset();

                    if (shot == null)
                    {
                        onComplete?.Invoke();
                        context.RunOnUiThread(() => { context.HideLoading(); });
                        return;
                    }

                    ApplyMapResult(shot);

                    onComplete?.Invoke();

                    context.RunOnUiThread(() => { context.HideLoading(); });
                });
            }
            else
            {
                Surface.QueueEvent(
                    () => { shot = Surface.Reconstruct(map.MeasureData, map.RawData); },
                    () => _sync.Set());

                _sync.WaitOne();
                _sync.Reset();
                if (shot == null)
                {
                    onComplete?.Invoke();
                    return;
                }

                ApplyMapResult(shot);

                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Rebuilds the merged map image from every item in the selected area, bounds included.
        /// Items are loaded, reconstructed and merged one at a time, each waiting for the surface,
        /// because all of them write into one large buffer. An empty area clears the view on the UI
        /// thread.
        /// </summary>
        public void LoadMapShots()
        {
            if (AppSettings.Mode != ModeOption.Map) return;

            var map = MainApplication.CurrentMap;
            var context = (Activity) Context;
            var config = Config;
            
            if (config.CursorType == ConfigCursorType.Area) _cursorTimer.Stop();
            var area = map.SelectedDataArea;

            // find items for selected area
            var items = new List<MapShot>();
            for (var y = area.Top; y <= area.Bottom; y++)
            {
                for (var x = area.Left; x <= area.Right; x++)
                {
                    if (map.HasItem(x, y)) items.Add(map.GetItem(x, y));
                }
            }

            if (items.Count <= 0)
            {
                context.RunOnUiThread(Clear);
                return;
            }

            var stepX = map.Config.StepXPixels;
            var stepY = map.Config.StepYPixels;
            
            // The store is emptied once before merging so items from an earlier selection do not
            // remain.
            Surface.QueueEvent(() => { Surface.ClearStore(); }, () => _sync.Set());
            _sync.WaitOne();
            _sync.Reset();

            // use sequential processing because of huge 3D buffer
            foreach (var item in items)
            {
                float[] rawData = null, measureData = null, recData = null;

                // With saved reconstructions only the result is loaded; otherwise raw and measure
                // data are loaded and reconstructed.
                if (AppSettings.SaveReconstructedData) map.LoadDataFromFile(item.X, item.Y, out recData);
                else map.LoadDataFromFile(item.X, item.Y, out measureData, out rawData);

                // Each item carries its own velocity and delay, applied before its reconstruction.
                config.ComputedMaterialSpeed = item.Velocity;
                config.ComputedTractDelay = item.Delay;
                
                float[] shot = null;
                if (recData != null)
                {
                    shot = recData;
                    Surface.QueueEvent(() => { Surface.LoadReconstructedData(recData); }, () => _sync.Set());
                    _sync.WaitOne();
                    _sync.Reset();
                }
                else if (rawData != null && measureData != null)
                {
                    Surface.QueueEvent(() => { shot = Surface.Reconstruct(measureData, rawData); }, () => _sync.Set());
                    _sync.WaitOne();
                    _sync.Reset();
                }

                // Items whose files gave no usable data are skipped rather than merged.
                if (shot != null) MergeMapData(item, stepX, stepY);
            }

            RefreshViewportToOrigin();
            UpdateSlice();
        }

        /// <summary>
        /// Wakes the slice loop only when there is something to read: a reconstructed B-scan or
        /// crack record, or a map with items. Any other mode signals without a check.
        /// </summary>
        public void UpdateSlice()
        {
            switch (AppSettings.Mode)
            {
                case ModeOption.Bscan:
                case ModeOption.Crack:
                    var bscan = AppSettings.Mode == ModeOption.Crack
                        ? MainApplication.CurrentCrack
                        : MainApplication.CurrentBscan;
                    if (bscan.ReconstructedData == null) return;
                    break;
                case ModeOption.Map:
                    var map = MainApplication.CurrentMap;
                    if (map.Items.Count <= 0) return;
                    break;
            }

            _sliceUpdateSync.Set();
        }

        /// <summary>
        /// Offsets are in image pixels. Example: item (3, 2) with step 100 gives xOffset 200 and
        /// zOffset 100 on a multi grid. The last argument is true for every grid except a single
        /// one. Blocks until the surface has merged the data.
        /// </summary>
        void MergeMapData(MapShot item, double stepX, double stepY)
        {
            var config = MainApplication.CurrentMap.Config;
            var xOffset = 0;
            var zOffset = 0;

            if (config.GridType == ConfigMapGrid.Horizontal || config.GridType == ConfigMapGrid.Multi)
            {
                xOffset = (int) ((item.X - 1) * stepX);
            }

            if (config.GridType == ConfigMapGrid.Vertical || config.GridType == ConfigMapGrid.Multi)
            {
                zOffset = (int) ((item.Y - 1) * stepY);
            }

            Surface.QueueEvent(
                () => { Surface.AddData(xOffset, zOffset, config.GridType != ConfigMapGrid.Single); },
                () => _sync.Set());
            _sync.WaitOne();
            _sync.Reset();
        }

        /// <summary>
        /// The area is in pixels while `left` and `top` are millimetres. The maximum area is set
        /// first because both fit modes measure against it.
        /// </summary>
        void RefreshViewportAfterDataUpdate(int startX, int width, int startY, int height, double left, double top)
        {
            //  redefine available maximum area by data dimensions
            SetAbsoluteLimits(startX, startX + width, startY, startY + height);

            // refresh plot limits by result image size
            RefreshPlot();

            // apply initial scaling and translation
            if (FitMode == ConfigFitMode.TrueSize) SetProportionVisualLimits(top, left, false);
            else
            {
                var bounds = MaxAreaUnit;
                SetVisualLimits(bounds.Left, bounds.Right, bounds.Top, bounds.Bottom);
            }

            ApplyAxesTransform();
        }

        /// <summary>
        /// Computes the full data area for the current mode, then fits the viewport on the UI
        /// thread. Example: a map with horizontal steps, selected columns 2 to 4 (width 2), step
        /// 100 and shot width 512 gives width 712 starting at 100. C-scan height is the slice count
        /// plus the stepped rows for vertical grids.
        /// </summary>
        void RefreshViewportToOrigin(int offsetX = 0, int offsetY = 0)
        {
            var config = Config;
            var context = (Activity) Context;

            var startX = 0;
            var startY = 0;
            var width = ShotSize.Width;
            var height = ShotSize.Height;
            _sliceOffset = 0;

            switch (AppSettings.Mode)
            {
                case ModeOption.Map:
                    var map = MainApplication.CurrentMap;
                    var area = map.SelectedDataArea;
                    var stepX = map.Config.StepXPixels;
                    var stepY = map.Config.StepYPixels;

                    if (map.Config.GridType == ConfigMapGrid.Horizontal || map.Config.GridType == ConfigMapGrid.Multi)
                    {
                        width += (int) (area.Width() * stepX);
                        startX = (int) ((area.Left - 1) * stepX);
                    }

                    if (map.Config.ProjectionType == ConfigProjectionView.CScan)
                    {
                        height = map.Config.SliceCount;
                        if (map.Config.GridType == ConfigMapGrid.Vertical ||
                            map.Config.GridType == ConfigMapGrid.Multi)
                        {
                            height += (int) (area.Height() * stepY);
                            startY = (int) ((area.Top - 1) * stepY);
                        }
                    }

                    // Only B-scan projection of a grid with vertical steps reads slices at an
                    // offset; it equals the pixel start of the first selected row.
                    _sliceOffset = 0;
                    if ((map.Config.GridType == ConfigMapGrid.Vertical ||
                         map.Config.GridType == ConfigMapGrid.Multi) &&
                        (map.Config.ProjectionType == ConfigProjectionView.BScan))
                    {
                        _sliceOffset = (int) ((area.Top - 1) * stepY);
                    }

                    break;
                default:
                    var bscan = AppSettings.Mode == ModeOption.Crack
                        ? MainApplication.CurrentCrack
                        : MainApplication.CurrentBscan;
                    if (bscan.Config.ProjectionType == ConfigProjectionView.CScan)
                        height = bscan.Config.SliceCount;
                    break;
            }

            // Runs on the UI thread because it changes chart axes and viewport; callers may be on
            // worker threads.
            context.RunOnUiThread(() =>
            {
                RefreshViewportAfterDataUpdate(startX, width, startY, height,
                    config.PxToMm(offsetX > 0 ? offsetX : startX),
                    config.PxToMm(offsetY > 0 ? offsetY : startY, true));

                UpdateCursors(CursorX, CursorY);
            });
        }

        /// <summary>
        /// Row-major lookup with rows `DataSize.Width` wide; no data, or a flat index outside
        /// `Data`, gives 0.
        /// </summary>
        public float GetRawAmplitude(int x, int y)
        {
            if (Data == null) return 0;

            var index = x + y * DataSize.Width;
            if (index < 0 || index >= Data.Length) return 0;

            return Data[index];
        }

        /// <summary>
        /// Applies the configured gain and clamps to 0..1. Example: raw 0.4 with gain 2 gives 0.8;
        /// with gain 3 it gives 1.0.
        /// </summary>
        public float GetAmplitude(int x, int y)
        {
            if (Data == null) return 0;

            var gain = MathHelper.GetCalculatedGain(Config.ColorGain);
            return (float) MathHelper.Clamp((GetRawAmplitude(x, y) * gain), 0.0, 1.0);
        }

        public float GetAmplitudePercent(int x, int y)
        {
            var amplitude = GetAmplitude(x, y);
            return Jalbetor.Utils.MathHelper.AmplitudeToPercent(amplitude);
        }

        /// <summary>
        /// Uses the raw value scaled by 256, without gain or clamping.
        /// </summary>
        public float GetAmplitudeDecibel(int x, int y)
        {
            var amplitude = GetRawAmplitude(x, y) * 256f;
            return Jalbetor.Utils.MathHelper.AmplitudeToDecibel(amplitude);
        }

        /// <summary>
        /// Scans the half-open area, x0 to x1 and y0 to y1 with the end edges excluded, for the
        /// largest raw amplitude. A strictly greater test keeps the first maximum in x-then-y
        /// order. If every sample is zero or the area is empty, X and Y stay NaN.
        /// </summary>
        public Amplitude2D FindAmplitude(int x0, int y0, int x1, int y1)
        {
            var result = new Amplitude2D() {Value = 0, X = double.NaN, Y = double.NaN};

            if (Data == null) return result;

            float am = 0;

            // find max amplitude inside area
            for (var pX = x0; pX < x1; pX++)
            {
                for (var pY = y0; pY < y1; pY++)
                {
                    var a = GetRawAmplitude(pX, pY);

                    if (a > am)
                    {
                        am = a;
                        result.X = pX;
                        result.Y = pY;
                    }
                }
            }

            result.Value = Jalbetor.Utils.MathHelper.AmplitudeToPercent(am);

            return result;
        }

        /// <summary>
        /// Converts the found position to millimetres only when one was found; NaN results are
        /// returned as they are.
        /// </summary>
        public Amplitude2D FindAmplitudeUnit(int x0, int y0, int x1, int y1)
        {
            var result = FindAmplitude(x0, y0, x1, y1);

            if (double.IsNaN(result.X) || double.IsNaN(result.Y))
            {
                return result;
            }

            var config = Config;
            result.X = config.PxToMm(result.X);
            result.Y = config.PxToMm(result.Y, true);

            return result;
        }

        protected void RefreshPlot() => Plot.Invalidate();

        /// <summary>
        /// Takes millimetres. The zoom is the maximum extent over the requested extent, so a 100 mm
        /// wide area shown from 25 to 75 mm gives 2. The view is then translated so the requested
        /// left and top land at the content origin, negating Y on the inverted axis. Only the
        /// visible rectangle is updated here; callers apply the A-scan transform and render.
        /// </summary>
        protected void SetVisualLimits(double left, double right, double top, double bottom)
        {
            var unit = Unit;

            var bounds = MaxAreaUnit;
            var floatWidth = (float) (bounds.Width() / (right - left));
            var floatHeight = (float) (bounds.Height() / (bottom - top));
            Plot.ViewPortHandler.SetZoom(floatWidth, floatHeight, _matrix);
            Plot.ViewPortHandler.MatrixTouch.Set(_matrix);

            // targeting translation
            var pt = Plot.GetPixelForValues((float) MathHelper.ToMeasureValue(left, unit),
                (float) MathHelper.ToMeasureValue(top, unit), YAxis.AxisDependency.Left);
            Plot.ViewPortHandler.Translate(new[] {(float) pt.X, (float) (Plot.AxisLeft.Inverted ? -pt.Y : pt.Y)},
                _matrix);
            Plot.ViewPortHandler.Refresh(_matrix, Plot, false);
            MPPointD.RecycleInstance(pt);

            StoreAxisTransform();
        }

        /// <summary>
        /// Builds a window with the shot's aspect ratio, scaled by the plot's share of the largest
        /// screen size. Example: maximum height 50 mm, aspect 2, no kept scale, plot height half
        /// the maximum gives bottom = top + 25. With `keepScale` the height is divided by the
        /// current Y zoom. `centerWindow` centres the window horizontally on the middle of the shot
        /// that starts at `left`.
        /// </summary>
        protected void SetProportionVisualLimits(double top, double left, bool keepScale = true,
            bool centerWindow = true)
        {
            var bounds = MaxAreaUnit;
            var proportion = (double) SaftConfig.ImageWidth / SaftConfig.ImageHeight;

            var scaleY = Plot.ViewPortHandler.ScaleY;

            var height = keepScale ? bounds.Height() / scaleY : bounds.Height();
            var width = height * proportion;

            var bottom = top + height * Plot.Height / MainApplication.MaxSize.Height;
            var right = left + width * Plot.Width / MainApplication.MaxSize.Width;

            if (centerWindow)
            {
                var config = Config;
                var cx = config.PxToMm(config.MmToPx(left) + (SaftConfig.ImageWidth * 0.5f));
                var w = (right - left) * 0.5;
                left = cx - w;
                right = cx + w;
            }

            SetVisualLimits(left, right, top, bottom);
        }

        /// <summary>
        /// Takes pixels. Updates `_maxRect`, both plot axes in the display unit and the A-scan
        /// ranges. When the area actually changed, the cursor size is clamped again, and each
        /// cursor coordinate is assigned to itself so its clamping setter runs against the new
        /// bounds.
        /// </summary>
        protected void SetAbsoluteLimits(int left, int right, int top, int bottom)
        {
            var unit = Unit;
            var config = Config;

            _matrix.Set(Plot.ViewPortHandler.MatrixTouch);

            var oldMax = MaxArea;
            _maxRect[0] = left;
            _maxRect[1] = top;
            _maxRect[2] = right;
            _maxRect[3] = bottom;

            var newMaxLeft = config.PxToMm(left);
            var newMaxRight = config.PxToMm(right);
            var newMaxTop = config.PxToMm(top, true);
            var newMaxBottom = config.PxToMm(bottom, true);

            Plot.XAxis.AxisMinimum = (float) MathHelper.ToMeasureValue(newMaxLeft, unit);
            Plot.XAxis.AxisMaximum = (float) MathHelper.ToMeasureValue(newMaxRight, unit);
            Plot.AxisLeft.AxisMinimum = (float) MathHelper.ToMeasureValue(newMaxTop, unit);
            Plot.AxisLeft.AxisMaximum = (float) MathHelper.ToMeasureValue(newMaxBottom, unit);

            Plot.NotifyDataSetChanged();

            SetAscanLimits(newMaxLeft, newMaxRight, newMaxTop, newMaxBottom);

            // set default cursor area
            if (!Jalbetor.Utils.MathHelper.Equal(oldMax, MaxArea))
            {
                SetCursorArea(_cursorData[2], _cursorData[3], _cursorData[4]);
                CursorX = CursorX;
                CursorY = CursorY;

                UpdateAscanArea();
            }
        }

        /// <summary>
        /// Reads the content rectangle's corners back as chart values and converts them, via
        /// millimetres, to image pixels in `_visRect`. Every pan and zoom path calls this before
        /// the surface renders.
        /// </summary>
        protected void StoreAxisTransform()
        {
            RefreshPlot();

            // store new axis params
            var unit = Unit;
            var config = Config;
            var rect = Plot.ContentRect;
            var boundsLeftTop = Plot.GetValuesByTouchPoint(rect.Left, rect.Top, YAxis.AxisDependency.Left);
            var boundsRightBottom = Plot.GetValuesByTouchPoint(rect.Right, rect.Bottom, YAxis.AxisDependency.Left);

            _visRect[0] = (int) config.MmToPx(MathHelper.ToMeasureValueRevert(boundsLeftTop.X, unit));
            _visRect[1] = (int) config.MmToPx(MathHelper.ToMeasureValueRevert(boundsLeftTop.Y, unit), true);
            _visRect[2] = (int) config.MmToPx(MathHelper.ToMeasureValueRevert(boundsRightBottom.X, unit));
            _visRect[3] = (int) config.MmToPx(MathHelper.ToMeasureValueRevert(boundsRightBottom.Y, unit), true);
        }

        private void ApplyAxesTransform()
        {
            UpdateAscanArea();
            ApplyAscanAxisTransform();
        }

        /// <summary>
        /// Deltas are image pixels. The start and end points are mapped to screen pixels and the
        /// viewport is moved by their difference, with Y negated on the inverted axis; the visible
        /// rectangle, A-scans and surface are then updated.
        /// </summary>
        public void Pan(double xDelta, double yDelta)
        {
            // transform bscan px to map chart px
            var unit = Unit;
            var from_x = (float) MathHelper.ToMeasureValue(_visRect[0], unit);
            var from_y = (float) MathHelper.ToMeasureValue(_visRect[1], unit);
            var to_x = (float) MathHelper.ToMeasureValue(_visRect[0] + xDelta, unit);
            var to_y = (float) MathHelper.ToMeasureValue(_visRect[1] + yDelta, unit);
            var from = Plot.GetPixelForValues(from_x, from_y, YAxis.AxisDependency.Left);
            var to = Plot.GetPixelForValues(to_x, to_y, YAxis.AxisDependency.Left);

            // calculate delta
            var deltaX = from.X - to.X;
            var deltaY = from.Y - to.Y;
            deltaY *= Plot.AxisLeft.Inverted ? -1 : 1;

            _matrix.Reset();
            _matrix.Set(Plot.ViewPortHandler.MatrixTouch);
            _matrix.PostTranslate((float) deltaX, (float) deltaY);

            Plot.ViewPortHandler.Refresh(_matrix, Plot, false);
            MPPointD.RecycleInstance(from);
            MPPointD.RecycleInstance(to);

            StoreAxisTransform();
            ApplyAxesTransform();
            RefreshSurface();
        }

        /// <summary>
        /// Takes millimetres and applies the full chain: viewport, A-scans, surface.
        /// </summary>
        protected void Zoom(double left, double right, double top, double bottom)
        {
            SetVisualLimits(left, right, top, bottom);
            ApplyAxesTransform();
            RefreshSurface();
        }

        /// <summary>
        /// Shows the whole data area, or in true-size fit a window in the shot's proportion from
        /// its top-left corner.
        /// </summary>
        protected void ZoomToOrigin()
        {
            var bounds = MaxAreaUnit;
            if (FitMode == ConfigFitMode.TrueSize)
            {
                SetProportionVisualLimits(bounds.Top, bounds.Left, false);
            }
            else SetVisualLimits(bounds.Left, bounds.Right, bounds.Top, bounds.Bottom);

            ApplyAxesTransform();
            RefreshSurface();
        }

        /// <summary>
        /// Takes millimetres. The tolerance is 1/30 of the visible extent: a view 90 mm wide
        /// accepts taps within 3 mm of the cursor line. A standard cursor hits on either line, a
        /// centre cursor needs both, an area cursor needs a point inside its rectangle.
        /// </summary>
        public bool IsCursorTouched(double x, double y)
        {
            var cursorW = VisualAreaUnit.Width() / 30;
            var cursorH = VisualAreaUnit.Height() / 30;
            var cX = CursorXUnit;
            var cY = CursorYUnit;

            switch (Config.CursorType)
            {
                case ConfigCursorType.Standard:
                    return ((x >= cX - cursorW) && (x <= cX + cursorW)) || ((y >= cY - cursorH) && (y <= cY + cursorH));

                case ConfigCursorType.Center:
                    return ((x >= cX - cursorW) && (x <= cX + cursorW)) && ((y >= cY - cursorH) && (y <= cY + cursorH));

                case ConfigCursorType.Area:
                    var rect = CursorAreaUnit;
                    return (x >= rect.Left && x <= rect.Right && y >= rect.Top && y <= rect.Bottom);
            }

            return false;
        }

        /// <summary>
        /// Only for area cursors. The search timer is restarted after the resize, so the search
        /// runs `CURSOR_DELAY` ms after the last pinch event.
        /// </summary>
        public void ZoomCursorArea(double width, double height)
        {
            if (Config.CursorType != ConfigCursorType.Area) return;

            _cursorTimer.Stop();
            SetCursorArea(width, height);
            UpdateCursors(CursorX, CursorY);
            _cursorTimer.Start();
        }

        /// <summary>
        /// Positions pass through the clamping setters, and the found-maximum offset is cleared so
        /// the real cursor equals the cursor until the next search. A-scans, the search timer and
        /// the event react only when the clamped position changed; a move that clamps back to the
        /// same pixel does nothing more.
        /// </summary>
        public void UpdateCursors(int cursorX, int cursorY, bool fireEvent = true)
        {
            var lastX = CursorX;
            var lastY = CursorY;

            CursorX = cursorX;
            CursorY = cursorY;

            _cursorData[0] = 0;
            _cursorData[1] = 0;
            RefreshPlot();

            if ((lastX != CursorX) || (lastY != CursorY))
            {
                if (Config.CursorType == ConfigCursorType.Area) _cursorTimer.Stop();
                UpdateAscanArea();
                UpdateAscanByCursor();
                if (Config.CursorType == ConfigCursorType.Area) _cursorTimer.Start();

                if (fireEvent) CursorChanged?.Invoke();
            }
        }

        /// <summary>
        /// Millimetres are rounded to the nearest pixel, not truncated.
        /// </summary>
        public void UpdateCursorsFromUnit(double cursorX, double cursorY, bool fireEvent = true)
        {
            var config = Config;
            UpdateCursors((int) Math.Round(config.MmToPx(cursorX)), (int) Math.Round(config.MmToPx(cursorY, true)),
                fireEvent);
        }

        /// <summary>
        /// A two-dimensional size from a gesture: its second value becomes the height in C-scan and
        /// the depth otherwise; the other value is kept.
        /// </summary>
        private void SetCursorArea(double width, double height)
        {
            SetCursorArea(
                width,
                Projection != ConfigProjectionView.CScan ? _cursorData[3] : height,
                Projection != ConfigProjectionView.CScan ? height : _cursorData[4]);
        }

        /// <summary>
        /// Width is clamped to 10..300 px and depth to 10..140 px. The height is bounded so it
        /// cannot exceed the maximum area's height.
        /// </summary>
        private void SetCursorArea(double width, double height, double depth)
        {
            var max = MaxArea;
            _cursorData[2] = (int) MathHelper.Clamp(width, 10, 300);
            _cursorData[3] = (int) MathHelper.Clamp(height, Math.Min(5, max.Height()),
                Math.Min(CURSOR_DELAY, max.Height()));
            _cursorData[4] = (int) MathHelper.Clamp(depth, 10, 140);
        }

        /// <summary>
        /// Replaces workers still winding down, then starts each loop only if it is not already
        /// running, so repeated loads never run a loop twice.
        /// </summary>
        private void SurfaceOnLoaded()
        {
            _plotTask = Renewed(_plotTask, PlotTaskOnDoWork);
            _sliceUpdateTask = Renewed(_sliceUpdateTask, SliceUpdateTaskOnDoWork);

            // limits saver loop
            if (!_plotTask.IsBusy) _plotTask.RunWorkerAsync();

            // slice saver loop
            if (!_sliceUpdateTask.IsBusy) _sliceUpdateTask.RunWorkerAsync();

            _initiated = true;
            Loaded?.Invoke();
        }

        /// <summary>
        /// A loop still winding down from an unload is not reused: a new worker takes over.
        /// </summary>
        private static BackgroundWorker Renewed(BackgroundWorker worker, DoWorkEventHandler work)
        {
            // Returned unchanged when idle, or when running and not asked to stop.
            if (!worker.IsBusy || !worker.CancellationPending) return worker;
            worker = new BackgroundWorker {WorkerReportsProgress = false, WorkerSupportsCancellation = true};
            worker.DoWork += work;
            return worker;
        }

        /// <summary>
        /// Asks both loops to stop; each exits at its next cancellation check, the slice loop
        /// within its one-second wait.
        /// </summary>
        private void SurfaceOnUnloaded()
        {
            if (_plotTask.IsBusy) _plotTask.CancelAsync();
            if (_sliceUpdateTask.IsBusy) _sliceUpdateTask.CancelAsync();

            Clear();
        }

        /// <summary>
        /// Polls the chart's content rectangle. When it differs from the plot area's layout and the
        /// view is visible with a non-empty size, the new layout is stored and the one-shot timer
        /// started. Otherwise the timer is stopped and the loop sleeps `PLOT_DELAY` ms.
        /// </summary>
        private void PlotTaskOnDoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker) sender;
            while (!worker.CancellationPending)
            {
                var rect = Plot.ContentRect;
                var plotParams =
                    (RelativeLayout.LayoutParams) PlotArea.LayoutParameters;
                var layout = new RelativeLayout.LayoutParams(plotParams)
                {
                    Width = (int) rect.Width(), Height = (int) rect.Height(), LeftMargin = (int) rect.Left,
                    TopMargin = (int) rect.Top
                };

                var equals = (layout.Width == plotParams.Width) && (layout.Height == plotParams.Height) &&
                             (layout.TopMargin == plotParams.TopMargin) &&
                             (layout.LeftMargin == plotParams.LeftMargin);

                if ((Visibility != ViewStates.Visible) || equals || (layout.Width <= 0) || (layout.Height <= 0))
                {
                    _plotTimer.Stop();
                    Thread.Sleep(PLOT_DELAY);
                }
                else
                {
                    _plotLayoutParams = layout;
                    _plotTimer.Start();
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread: the plot area and surface take the chart's content rectangle. For
        /// map grids with horizontal steps the current window is re-fitted; otherwise the view
        /// returns to the whole data area.
        /// </summary>
        private void PlotTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ((MainActivity) Context).RunOnUiThread(() =>
            {
                if (PlotArea != null) PlotArea.LayoutParameters = _plotLayoutParams;
                if (Surface != null) Surface.LayoutParameters = _plotLayoutParams;
                // The map configuration is read before the mode check, so a current map must exist
                // in every mode.
                var gridType = MainApplication.CurrentMap.Config.GridType;
                if ((AppSettings.Mode == ModeOption.Map) &&
                    ((gridType == ConfigMapGrid.Multi) || (gridType == ConfigMapGrid.Horizontal)))
                {
                    var bounds = VisualAreaUnit;
                    if (FitMode == ConfigFitMode.TrueSize)
                    {
                        SetProportionVisualLimits(bounds.Top, bounds.Left, true, false);
                    }
                    else
                    {
                        SetVisualLimits(bounds.Left, bounds.Right, bounds.Top, bounds.Bottom);
                    }

                    ApplyAxesTransform();
                    RefreshSurface();
                }
                else ZoomToOrigin();
            });
        }

        /// <summary>
        /// Fractions are dropped: 3.7 becomes 3.
        /// </summary>
        private void SeekbarViewOnValueChanged(double min, double max) => RangeChanged?.Invoke((int) min, (int) max);

        /// <summary>
        /// Runs on the timer thread. The area is clamped to the data, the strongest sample is
        /// searched, and the real-cursor offset is stored. Example: cursor (100, 50), maximum at
        /// (112, 47) gives offsets 12 and -3. With no maximum the offsets reset and nothing is
        /// redrawn.
        /// </summary>
        private void CursorTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var area = CursorArea;
            var max = MaxArea;
            area.Left = MathHelper.Clamp(area.Left, max.Left, max.Right - 1);
            area.Right = MathHelper.Clamp(area.Right, max.Left, max.Right - 1);
            area.Top = MathHelper.Clamp(area.Top, max.Top, max.Bottom - 1);
            area.Bottom = MathHelper.Clamp(area.Bottom, max.Top, max.Bottom - 1);

            var amplitude = FindAmplitude(area.Left, area.Top, area.Right, area.Bottom);
            if (double.IsNaN(amplitude.X) || double.IsNaN(amplitude.Y))
            {
                _cursorData[0] = 0;
                _cursorData[1] = 0;
                return;
            }

            _cursorData[0] = (int) amplitude.X - CursorX;
            _cursorData[1] = (int) amplitude.Y - CursorY;

            ((MainActivity) Context).RunOnUiThread(() =>
            {
                RefreshPlot();
                UpdateAscanByCursor();
                CursorAmplitudeFound?.Invoke();
            });
        }

        /// <summary>
        /// Waits up to one second for a slice request so cancellation is seen within that time.
        /// Each request stops the area search, reads a slice or range from the surface into `Data`
        /// and a buffer, notifies the UI, then loads the buffer and renders without waiting. Render
        /// modes other than slice and range leave the result null and the request is dropped.
        /// </summary>
        private void SliceUpdateTaskOnDoWork(object sender, DoWorkEventArgs e)
        {
            // Its own event, separate from `_sync`, since this loop waits on the surface from its
            // own thread.
            var sync = new ManualResetEvent(false);
            var context = (MainActivity) Context;
            var worker = (BackgroundWorker) sender;
            while (!worker.CancellationPending)
            {
                // The flag is cleared right away, so requests made during the read trigger one
                // more pass.
                if (_sliceUpdateSync.WaitOne(1000))
                {
                    _sliceUpdateSync.Reset();
                    var config = Config;

                    if (config.CursorType == ConfigCursorType.Area) _cursorTimer.Stop();

                    float[] shot = null;
                    StorageBufferObject shotBuffer = null;
                    Surface.QueueEvent(() =>
                    {
                        switch (config.RenderMode)
                        {
                            case ConfigRenderMode2D.Slice:
                                Surface.ReceiveSlice(out shotBuffer, out shot, _sliceOffset);
                                break;
                            case ConfigRenderMode2D.Range:
                                Surface.ReceiveRange(out shotBuffer, out shot, _sliceOffset);
                                break;
                        }
                    }, () => sync.Set());
                    sync.WaitOne();
                    sync.Reset();

                    if (shot == null) continue;

                    Data = shot;
                    context.RunOnUiThread(() =>
                    {
                        DataReady?.Invoke();
                        UpdateAscanByCursor();
                    });

                    Surface.QueueEvent(() =>
                    {
                        Surface.LoadBuffer(shotBuffer);
                        RefreshSurface();
                    });

                    if (config.CursorType == ConfigCursorType.Area) _cursorTimer.Start();
                }
            }
        }

        #endregion
    }
}
