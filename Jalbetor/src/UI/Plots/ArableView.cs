/*
 * Shows a chart (ArableChart) and an image surface (ArableImage) stacked in one inflated layout,
 * and keeps both aligned on the same data range. The view tracks an absolute area (_maxRect) and a
 * visible area (_visRect) in data units. It also tracks a cursor pair that is clamped into the
 * absolute area. Create must run before anything that reads Plot, Surface, MaxArea or VisualArea,
 * because only Create fills them. Every zoom or pan rewrites the chart's touch matrix, reads the
 * visible area back through StoreAxisTransform, and pushes it to the surface through
 * RefreshSurface. Touch input goes through the nested PlotTouchListener, which either pans and
 * zooms horizontally or moves the cursors, depending on TouchMode.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Jalbetor.Classes;
using Jalbetor.Classes.Plot;
using Jalbetor.Classes.Plot.Data;
using Jalbetor.Classes.Plot.Renderer;
using MikePhil.Charting.Components;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;

namespace Jalbetor.UI.Plots
{
    public class ArableView : RelativeLayout
    {
        /// <summary>
        /// Index of the cursor data set inside the chart's LineData. InitDataSets adds that set
        /// first, and SetTouchMode reads it back by this index.
        /// </summary>
        private const int CURSOR_DATASET_INDEX = 0;
        /// <summary>
        /// Initial mode. InitPlot applies it through SetTouchMode, and after that double taps and
        /// long presses switch it.
        /// </summary>
        protected AscanPlotTouchMode TouchMode = AscanPlotTouchMode.Plot;

        private int _cursorX;
        private int _cursorY;
        /// <summary>
        /// Visible area as left, top, right, bottom in data units. Create fills it first, and
        /// StoreAxisTransform rewrites it after each zoom or pan.
        /// </summary>
        private float[] _visRect;
        /// <summary>
        /// Absolute area as left, top, right, bottom. It starts as 0, 0, 4096, MaxHeight and is
        /// replaced by SetAbsoluteLimits.
        /// </summary>
        private int[] _maxRect;
        /// <summary>
        /// Becomes true only when the surface raises Loaded. Create returns early while it is true,
        /// and RemoveAllViews removes children only when it is true.
        /// </summary>
        private bool _initiated;

        public event Action<AscanPlotTouchMode> TouchModeChanged;

        public event Action<RectF> VisualAreaChanged;

        public event Action CursorChanged;

        public event Action Loaded;

        public ArableChart Plot { get; private set; }

        public ArableImage Surface { get; private set; }

        protected Dictionary<string, Color> Colors = new Dictionary<string, Color>();
        /// <summary>
        /// Scratch matrix. SetAbsoluteLimits copies the chart's touch matrix into it, and
        /// SetVisualLimits builds the new zoom and translation on top of it.
        /// </summary>
        private readonly Matrix _matrix = new Matrix();

        public ArableView(Context context) : base(context) { }

        public ArableView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public AscanConfig Config => MainApplication.ConfigAscan;

        /// <summary>
        /// Built anew on each read. Before Create has filled _visRect, the array is null and
        /// reading this throws.
        /// </summary>
        public RectF VisualArea => new RectF(_visRect[0], _visRect[1], _visRect[2], _visRect[3]);

        public Rect MaxArea => new Rect(_maxRect[0], _maxRect[1], _maxRect[2], _maxRect[3]);

        public int CursorX
        {
            get => _cursorX;

            // Clamps to the range Left to Right - 1. With the default 0..4096 area, 5000 becomes
            // 4095 and -3 becomes 0.
            protected set
            {
                var range = MaxArea;
                _cursorX = CoreLibrary.Utils.MathHelper.Clamp(value, range.Left, range.Right - 1);
            }
        }

        public int CursorY
        {
            get => _cursorY;

            // Clamps to the range Top to Bottom - 1. With a Single connection (height 32), Y stays
            // within 0..31.
            protected set
            {
                var range = MaxArea;

                _cursorY = CoreLibrary.Utils.MathHelper.Clamp(value, range.Top, range.Bottom - 1);
            }
        }

        /// <summary>
        /// Row count of the absolute area, taken from the connection type: 32 for Single, 64 for
        /// Horizontal, and 1 for Vertical or any other type.
        /// </summary>
        private int MaxHeight
        {
            get
            {
                var SIZE_SINGLE = 32;
                var SIZE_H_PAIR = 64;
                var SIZE_V_PAIR = 1;
                var max = SIZE_V_PAIR;

                switch (MainApplication.ConfigConnection.Type)
                {
                    case ConfigConnectionType.Single: max = SIZE_SINGLE; break;
                    case ConfigConnectionType.Horizontal: max = SIZE_H_PAIR; break;
                    case ConfigConnectionType.Vertical: max = SIZE_V_PAIR; break;
                }

                return max;
            }
        }

        /// <summary>
        /// Children are removed only after the surface has loaded, but the flag is cleared either
        /// way, so a later Create inflates the layout again.
        /// </summary>
        public override void RemoveAllViews()
        {
            if (_initiated)
            {
                base.RemoveAllViews();
            }

            _initiated = false;
        }

        public void Dispose()
        {
            this.Surface?.Dispose();
            this.Plot?.Dispose();
        }

        /// <summary>
        /// Pauses the surface before hiding it. Show reverses the order and makes the view visible
        /// before resuming the surface.
        /// </summary>
        public void Hide()
        {
            this.OnPause();
            this.Surface.Visibility = ViewStates.Gone;
            this.Visibility = ViewStates.Gone;
        }

        public void Show()
        {
            this.Visibility = ViewStates.Visible;
            this.Surface.Visibility = ViewStates.Visible;
            this.OnResume();
        }

        public void Create()
        {
            if (this._initiated)
            {
                return;
            }

            var config = this.Config;

            Inflate(this.Context, Resource.Layout.viewArable, this);

            this.Plot = this.FindViewById<ArableChart>(Resource.Id.achart);
            this.Surface = this.FindViewById<ArableImage>(Resource.Id.aimage);
            // The old dictionary is cleared and then replaced. The "cursor" entry must exist
            // before InitPlot, because InitDataSets indexes it.
            this.Colors.Clear();

            this.Colors = this.GeneratePlotColors();

            // Existing areas are kept when Create runs again after RemoveAllViews, so the previous
            // absolute and visible ranges survive a re-inflate.
            if (this._maxRect == null)
            {
                this._maxRect = new[]
                {
                    0, 0, 4096, this.MaxHeight
                };
            }

            if (this._visRect == null)
            {
                // The initial visible area spans the full height and runs horizontally from Left
                // up to config.ViewGate, matching ZoomToOrigin.
                this._visRect = new float[]
                {
                    _maxRect[0], _maxRect[1], config.ViewGate, _maxRect[3]
                };
            }
            
            // Receiver is used as one-based, so Receiver 1 gives row 0. The field is written
            // directly, so the CursorY clamp is not applied here.
            _cursorY = config.Receiver - 1;

            this.InitPlot();
            // _initiated turns true only when this handler runs, in SurfaceOnLoaded.
            this.Surface.Loaded += this.SurfaceOnLoaded;
        }

        public void Destroy()
        {
            this.RemoveAllViews();
            // Dispose(true) resolves to the inherited Dispose(bool) overload, not to the
            // parameterless Dispose declared above.
            Dispose(true);
        }

        public void Refresh()
        {
            this.RefreshPlot();
            this.RefreshSurface();
        }

        protected void InitPlot()
        {
            var max = this.MaxArea;
            var rect = this.VisualArea;

            // The listener receives the chart's own MatrixTouch object, so its drags and pinches
            // write straight into the chart's transform.
            this.Plot.SetOnTouchListener(new PlotTouchListener(this, this.Plot.ViewPortHandler.MatrixTouch));
            this.Plot.Renderer = new ArableDataRenderer(this);

            var axisLeft = this.Plot.AxisLeft;
            axisLeft.AxisMinimum = max.Top;
            axisLeft.AxisMaximum = max.Bottom;
            // The left axis is inverted, so row Top (0) is drawn at the top. Labels, grid and axis
            // lines are hidden on both axes.
            axisLeft.SetPosition(YAxis.YAxisLabelPosition.InsideChart);
            axisLeft.SetDrawGridLines(false);
            axisLeft.SetDrawAxisLine(false);
            axisLeft.SetDrawLabels(false);
            axisLeft.Inverted = true;

            var xAxis = this.Plot.XAxis;
            xAxis.AxisMinimum = max.Left;
            xAxis.AxisMaximum = max.Right;
            xAxis.Position = XAxis.XAxisPosition.TopInside;
            xAxis.SetDrawGridLines(false);
            xAxis.SetDrawAxisLine(false);
            xAxis.SetDrawLabels(false);

            var dataSets = this.InitDataSets();

            this.Plot.Data = new MikePhil.Charting.Data.LineData(dataSets);

            // Data must be set before SetTouchMode, which reads the cursor data set out of
            // Plot.Data.
            this.SetTouchMode(this.TouchMode);
            // Applies the stored visible horizontal range on top of the full-area axes set above.
            this.Zoom(rect.Left, rect.Right);
            RefreshSurface();
        }

        protected IList<MikePhil.Charting.Interfaces.Datasets.ILineDataSet> InitDataSets()
        {
            // The only data set is the cursor set. It starts opaque, and SetTouchMode then lowers
            // its alpha when the mode is not Cursor.
            var cursorDataSet = new ArableCursorDataSet("Cursors");
            cursorDataSet.SetColor((int)this.Colors["cursor"], 255);
            cursorDataSet.AxisDependency = YAxis.AxisDependency.Left;

            var dataSets = new List<MikePhil.Charting.Interfaces.Datasets.ILineDataSet>();

            dataSets.Add(cursorDataSet);

            return dataSets;
        }

        /// <summary>
        /// Subclasses can add entries but must keep the "cursor" key, which InitDataSets and
        /// SetTouchMode look up.
        /// </summary>
        protected virtual Dictionary<string, Color> GeneratePlotColors()
        {
            return new Dictionary<string, Color>
            {
                { "cursor", new Color(ContextCompat.GetColor(Context, Resource.Color.ultra_light_orange)) }
            };
        }

        public void Shot(float[] data)
        {
            // Accepts only a full frame whose length is width times height of MaxArea. With a
            // Single connection that is 4096 × 32 = 131072 values; any other length, or null, is
            // ignored.
            var maxArea = MaxArea;
            if (data == null || data.Length != maxArea.Width() * maxArea.Height())
            {
                return;
            }

            // Render asynchronously
            this.Surface.QueueEvent(() => Surface.LoadData(data), RefreshSurface);
        }

        public void OnResume()
        {
            this.Surface.OnResume();
        }

        public void OnPause()
        {
            this.Surface.OnPause();
        }

        /// <summary>
        /// Gives the surface the same data range the chart shows, so the rendered image stays
        /// aligned with the chart and cursors.
        /// </summary>
        protected void RefreshSurface()
        {
            Surface.Rect = VisualArea;
            Surface.Render();
        }

        protected void ClearSurface()
        {
            this.Surface.Clear();
        }

        /// <summary>
        /// Recomputes the height from the current connection type while keeping Left, Right and
        /// Top. For example, switching Single to Horizontal turns a 4096 × 32 area into 4096 × 64.
        /// It then resets the zoom.
        /// </summary>
        public void RefreshConnection()
        {
            var max = this.MaxArea;
            SetAbsoluteLimits(max.Left, max.Right, max.Top, this.MaxHeight);
            this.ZoomToOrigin();
        }

        /// <summary>
        /// Changes only the horizontal range and keeps the current visible top and bottom.
        /// </summary>
        public void Zoom(float left, float right)
        {
            var visual = VisualArea;
            SetVisualLimits(left, right, visual.Top, visual.Bottom);
            ApplyAxesTransform();
            RefreshSurface();
        }

        /// <summary>
        /// Restores the start-up view: full height, with X running from Left to Config.ViewGate.
        /// </summary>
        protected void ZoomToOrigin()
        {
            var max = MaxArea;
            SetVisualLimits(max.Left, Config.ViewGate, max.Top, max.Bottom);
            ApplyAxesTransform();
            RefreshSurface();
        }

        protected void RefreshPlot()
        {
            this.Plot.Invalidate();
        }

        protected void SetAbsoluteLimits(float left, float right, float top, float bottom)
        {
            // The current touch matrix is captured first, so the SetVisualLimits call that follows
            // (via ZoomToOrigin) builds on the present transform.
            this._matrix.Set(this.Plot.ViewPortHandler.MatrixTouch);

            var beforeSwitchArea = MaxArea;

            this._maxRect[0] = (int)Math.Round(left);
            this._maxRect[1] = (int)Math.Round(top);
            this._maxRect[2] = (int)Math.Round(right);
            this._maxRect[3] = (int)Math.Round(bottom);

            this.Plot.XAxis.AxisMinimum = left;
            this.Plot.XAxis.AxisMaximum = right;
            this.Plot.AxisLeft.AxisMinimum = top;
            this.Plot.AxisLeft.AxisMaximum = bottom;

            this.Plot.NotifyDataSetChanged();

            // if connection switched, need to update cursors ranges as well, which are inside
            //  maximum detectable area
            if (!Jalbetor.Utils.MathHelper.Equal(beforeSwitchArea, MaxArea))
            {
                this.CursorX = CursorX;
                this.CursorY = CursorY;
            }
        }

        protected void SetVisualLimits(float left, float right, float top, float bottom)
        {
            var max = MaxArea;
            // The zoom factor is the absolute size divided by the requested size. A width of 4096
            // with range 0..1024 gives scaleX 4, and a height of 32 with range 0..32 gives scaleY
            // 1. Equal bounds make the float divisor zero.
            var scaleX = max.Width() / (right - left);
            var scaleY = max.Height() / (bottom - top);

            this.Plot.ViewPortHandler.SetZoom(scaleX, scaleY, this._matrix);
            // The zoom is copied into the touch matrix before GetPixelForValues, so the pixel
            // position of (left, top) is computed at the new scale.
            this.Plot.ViewPortHandler.MatrixTouch.Set(this._matrix);

            var translate = this.Plot.GetPixelForValues(left, top, YAxis.AxisDependency.Left);
            // Shifts the view so (left, top) sits at the content origin. Y is negated because the
            // left axis is inverted.
            this.Plot.ViewPortHandler.Translate(new[]
            {
                (float) translate.X,
                (float) (this.Plot.AxisLeft.Inverted ? -translate.Y : translate.Y)
            }, this._matrix);
            this.Plot.ViewPortHandler.Refresh(this._matrix, this.Plot, false);
            // The point comes from the library's pool and is returned to it once used.
            MPPointD.RecycleInstance(translate);

            // Reads the visible area back from the chart, because the applied transform decides
            // what is actually shown.
            this.StoreAxisTransform();
        }

        protected void StoreAxisTransform()
        {
            this.RefreshPlot();

            // Maps the content rectangle's corners back to data values. Each edge is rounded to a
            // whole unit, so 1023.6 becomes 1024.
            var rect = this.Plot.ContentRect;
            var leftTop = this.Plot.GetValuesByTouchPoint(rect.Left, rect.Top, YAxis.AxisDependency.Left);
            var rightBottom = this.Plot.GetValuesByTouchPoint(rect.Right, rect.Bottom, YAxis.AxisDependency.Left);

            this._visRect[0] = (int)Math.Round(leftTop.X);
            // With the inverted axis the top-left corner carries the smaller Y, so Top comes from
            // leftTop and Bottom from rightBottom. Otherwise the corners swap.
            this._visRect[1] = (int)Math.Round(!this.Plot.AxisLeft.Inverted ? rightBottom.Y : leftTop.Y);
            this._visRect[2] = (int)Math.Round(rightBottom.X);
            this._visRect[3] = (int)Math.Round(!this.Plot.AxisLeft.Inverted ? leftTop.Y : rightBottom.Y);

            VisualAreaChanged?.Invoke(VisualArea);
        }

        public void SetTouchMode(AscanPlotTouchMode mode)
        {
            this.TouchMode = mode;

            var cursorsDataSet = (ArableCursorDataSet)this.Plot.Data.GetDataSetByIndex(CURSOR_DATASET_INDEX);
            // Cursor lines are drawn with alpha 255 in Cursor mode and 127 in any other mode.
            cursorsDataSet.SetColor((int)this.Colors["cursor"], mode == AscanPlotTouchMode.Cursor ? 255 : 127);

            TouchModeChanged?.Invoke(mode);
        }

        /// <summary>
        /// Only re-renders the surface. The touch listener calls it after StoreAxisTransform, so
        /// the image follows the new VisualArea.
        /// </summary>
        private void ApplyAxesTransform()
        {
            RefreshSurface();
        }

        public bool IsCursorTouched(double x, double y)
        {
            var limits = this.VisualArea;
            // The hit tolerance is 1/30 of the visible width and 1/25 of the visible height. With
            // a visible width of 1024 and CursorX 500, any x from about 465.9 to 534.1 counts,
            // whatever y is.
            var cursorShiftX = limits.Width() / 30;
            var cursorShiftY = limits.Height() / 25;

            var cursorX = CursorX;
            var cursorY = CursorY;

            // Being near either cursor line is enough, because the two tests are joined by OR.
            return x >= cursorX - cursorShiftX && x <= cursorX + cursorShiftX || y >= cursorY - cursorShiftY && y <= cursorY + cursorShiftY;
        }

        public void UpdateCursors(int cursorX, int cursorY, bool fireEvent = true)
        {
            var prevCursorX = _cursorX;
            var prevCursorY = _cursorY;

            // Values pass through the clamping setters. The comparison below therefore uses
            // clamped values, so a tap past the edge while the cursor already sits there raises no
            // event.
            CursorX = cursorX;
            CursorY = cursorY;

            // The chart redraws even when the cursors did not move.
            RefreshPlot();

            if (prevCursorX != _cursorX ||
                prevCursorY != _cursorY)
            {
                if (fireEvent)
                {
                    CursorChanged?.Invoke();
                }
            }
        }

        private void SurfaceOnLoaded()
        {
            _initiated = true;
            Loaded?.Invoke();
        }

        /// <summary>
        /// Consumes raw touch events itself for gesture-start bookkeeping (Down, PointerDown, Up)
        /// and forwards each one to a GestureDetector. The detector's tap, long-press and scroll
        /// callbacks then act on the view.
        /// </summary>
        internal class PlotTouchListener : GestureDetector.SimpleOnGestureListener, View.IOnTouchListener
        {
            private readonly ArableView _view;
            /// <summary>
            /// Snapshot taken at gesture start. Drag and zoom rebuild the matrix from it on every
            /// step, so the total displacement applies once instead of accumulating.
            /// </summary>
            private readonly Matrix _savedMatrix = new Matrix();
            private readonly MPPointF _touchStartPoint = MPPointF.GetInstance(0, 0);
            /// <summary>
            /// Start point in data units, used to offset the cursors during a cursor drag.
            /// </summary>
            private MPPointD _touchStartPointUnit = MPPointD.GetInstance(0, 0);
            private readonly MPPointF _touchPointCenter = MPPointF.GetInstance(0, 0);
            /// <summary>
            /// Cursor position at Down. Cursor drags add the data-unit offset to it.
            /// </summary>
            private readonly MPPointD _cursorTouchStart = MPPointD.GetInstance(0, 0);
            /// <summary>
            /// The initial value of 1 keeps the ratio in PerformZoom finite before a two-finger
            /// distance is recorded.
            /// </summary>
            private float _distanceStart = 1f;
            /// <summary>
            /// Starts as the chart's touch matrix. PerformDrag and PerformZoom reassign it from
            /// ViewPortHandler.Refresh.
            /// </summary>
            private Matrix _matrix;
            private readonly GestureDetector _gestureDetector;
            /// <summary>
            /// Tracks which gesture is under way. It is reset at Down and Up, so the first scroll
            /// event of each gesture captures fresh start state.
            /// </summary>
            private TouchAction _savedAction= TouchAction.None;

            public PlotTouchListener(ArableView view, Matrix matrix)
            {
                this._view = view;
                this._matrix = matrix;
                this._gestureDetector = new GestureDetector(view.Context, this);
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                switch (e.ActionMasked)
                {
                    case MotionEventActions.Down:
                        this._savedAction = TouchAction.None;

                        if (this._view.TouchMode == AscanPlotTouchMode.Plot)
                        {
                            // Disables the chart's own scrolling so only this listener moves the
                            // view. Up re-enables it in Plot mode.
                            this._view.Plot.DisableScroll();
                            this._savedMatrix.Set(_matrix);
                        }
                        else if (this._view.TouchMode == AscanPlotTouchMode.Cursor)
                        {
                            this._cursorTouchStart.X = this._view.CursorX;
                            this._cursorTouchStart.Y = this._view.CursorY;
                        }

                        this._touchStartPoint.X = e.GetX();
                        this._touchStartPoint.Y = e.GetY();

                        // In Cursor mode, OnScroll overwrites this on the first scroll event, so
                        // the cursor offset is measured from where scrolling began.
                        this._touchStartPointUnit = this._view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);

                        break;
                    // Records the initial pinch distance and midpoint. OnScroll records them again
                    // on its first zoom step.
                    case MotionEventActions.PointerDown:
                        if (this._view.TouchMode == AscanPlotTouchMode.Plot &&
                            e.PointerCount >= 2)
                        {
                            var dx = e.GetX(0) - e.GetX(1);
                            var dy = e.GetY(0) - e.GetY(1);
                            this._distanceStart = (float)Math.Sqrt(dx * dx + dy * dy);

                            this._touchPointCenter.X = (e.GetX(0) + e.GetX(1)) / 2.0f;
                            this._touchPointCenter.Y = (e.GetY(0) + e.GetY(1)) / 2.0f;
                        }
                        break;
                }

                _gestureDetector.OnTouchEvent(e);

                if (e.ActionMasked == MotionEventActions.Up)
                {
                    _savedAction = TouchAction.None;
                    if (this._view.TouchMode == AscanPlotTouchMode.Plot)
                    {
                        this._view.Plot.EnableScroll();
                    }
                }

                // Always consumes the event, so no other touch handling on the chart receives it.
                return true;
            }

            /// <summary>
            /// Moves the cursors only in Cursor mode. Data values are truncated, so 812.7 becomes
            /// 812, and then clamped by UpdateCursors.
            /// </summary>
            public override bool OnSingleTapConfirmed(MotionEvent e)
            {
                var touchPoint = this._view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);

                if (this._view.TouchMode == AscanPlotTouchMode.Cursor)
                {
                    var touchX = touchPoint.X;
                    var touchY = touchPoint.Y;

                    this._view.UpdateCursors((int)touchX, (int)touchY, true);
                }

                return true;
            }

            /// <summary>
            /// Switches to Cursor mode from any mode and places both cursors at the pressed point.
            /// </summary>
            public override void OnLongPress(MotionEvent e)
            {
                var touchPoint = this._view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);

                this._view.SetTouchMode(AscanPlotTouchMode.Cursor);
                var touchX = touchPoint.X;
                var touchY = touchPoint.Y;

                this._view.UpdateCursors((int)touchX, (int)touchY, true);
            }

            /// <summary>
            /// Near a cursor, switches to Cursor mode. Elsewhere, it leaves Cursor mode if active,
            /// or otherwise resets the zoom to the origin view.
            /// </summary>
            public override bool OnDoubleTap(MotionEvent e)
            {
                var touchPoint = this._view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);
                var touchX = touchPoint.X;
                var touchY = touchPoint.Y;

                if (this._view.IsCursorTouched(touchX, touchY))
                {
                    // set Touch Mode to Cursor
                    this._view.SetTouchMode(AscanPlotTouchMode.Cursor);
                    this._view.RefreshPlot();
                }
                else
                {
                    if (this._view.TouchMode == AscanPlotTouchMode.Cursor)
                    {
                        // set Touch Mode to Plot
                        this._view.SetTouchMode(AscanPlotTouchMode.Plot);
                        this._view.RefreshPlot();
                    }
                    else
                    {
                        this._view.ZoomToOrigin();

                        // Copies the reset transform into the listener's matrix, so the next drag
                        // or pinch starts from the origin view.
                        this._matrix.Set(this._view.Plot.ViewPortHandler.MatrixTouch);
                    }
                }

                return true;
            }

            /// <summary>
            /// In Plot mode, two fingers pinch horizontally, and one finger pans horizontally only
            /// when the chart is zoomed in or offset. In Cursor mode, both cursors move together.
            /// </summary>
            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                var pointerSize = e2.PointerCount;
                var touchPoint = this._view.Plot.GetValuesByTouchPoint(e2.GetX(), e2.GetY(), YAxis.AxisDependency.Left);
                var hasMultitouch = pointerSize > 1;

                var plotTouchMode = this._view.TouchMode == AscanPlotTouchMode.Plot;
                var cursorTouchMode = this._view.TouchMode == AscanPlotTouchMode.Cursor;

                if (plotTouchMode)
                {
                    if (hasMultitouch)
                    {
                        if (this._view.Plot.ScaleXEnabled)
                        {
                            var dx = e2.GetX(0) - e2.GetX(1);
                            var dy = e2.GetY(0) - e2.GetY(1);

                            // On the first zoom step of a gesture, the snapshot, start distance
                            // and centre are captured from this event.
                            if (this._savedAction != TouchAction.Zoom)
                            {
                                _savedMatrix.Set(this._matrix);

                                this._distanceStart = (float)Math.Sqrt(dx * dx + dy * dy);

                                this._touchPointCenter.X = (e2.GetX(0) + e2.GetX(1)) / 2.0f;
                                this._touchPointCenter.Y = (e2.GetY(0) + e2.GetY(1)) / 2.0f;

                                _savedAction = TouchAction.Zoom;
                            }

                            PerformZoom(dx, dy);
                        }
                    }
                    else if (this._view.Plot.DragXEnabled && (!this._view.Plot.IsFullyZoomedOut || !this._view.Plot.HasNoDragOffset))
                    {
                        if (this._savedAction != TouchAction.Pan)
                        {
                            _savedMatrix.Set(this._matrix);
                            this._touchStartPoint.X = e2.GetX();
                            this._touchStartPoint.Y = e2.GetY();
                            _savedAction = TouchAction.Pan;
                        }
                        // DragXEnabled is already true in this branch, so dx is the finger's
                        // horizontal displacement. Y is fixed at 0, so panning is horizontal only.
                        var dx = this._view.Plot.DragXEnabled ? e2.GetX() - this._touchStartPoint.X : 0f;
                        PerformDrag(dx, 0.0f);
                    }
                }
                else if(cursorTouchMode)
                {
                    if (this._savedAction != TouchAction.Pan)
                    {
                        _touchStartPointUnit = touchPoint;
                        _savedAction = TouchAction.Pan;
                    }

                    // For example, with the cursor starting at (500, 10) and the finger moving
                    // from (300, 5) to (340, 7) in data units, UpdateCursors receives (540, 12).
                    var dx = touchPoint.X - _touchStartPointUnit.X;
                    var dy = touchPoint.Y - _touchStartPointUnit.Y;

                    this._view.UpdateCursors((int)(_cursorTouchStart.X + dx), (int)(_cursorTouchStart.Y + dy), true);
                }

                return true;
            }

            private void PerformDrag(float dx, float dy)
            {
                // The transform is rebuilt as snapshot plus total displacement from the pan start.
                this._matrix.Set(this._savedMatrix);
                dy *= this._view.Plot.AxisLeft.Inverted ? -1 : 1;
                this._matrix.PostTranslate(dx, dy);
                this._matrix = this._view.Plot.ViewPortHandler.Refresh(this._matrix, this._view.Plot, false);

                this._view.StoreAxisTransform();

                this._view.ApplyAxesTransform();
            }

            private void PerformZoom(float dx, float dy)
            {
                // The pinch midpoint, converted to content-area coordinates, is the pivot of the
                // scaling.
                var trans = this.GetTrans(_touchPointCenter.X, _touchPointCenter.Y);
                var handler = this._view.Plot.ViewPortHandler;

                float scaleX = 1f;

                bool isZoomingOut = false;
                float length = (float)Math.Sqrt(dx * dx + dy * dy);
                if (length >= 0)
                {
                    // The scale is current finger distance over starting distance. 300 px against
                    // 200 px gives 1.5 (zoom in), and 100 against 200 gives 0.5 (zoom out).
                    scaleX = length / _distanceStart;
                    isZoomingOut = scaleX < 1;
                }

                var canZoomMoreX = isZoomingOut ? handler.CanZoomOutMoreX() : handler.CanZoomInMoreX();

                scaleX = this._view.Plot.ScaleXEnabled ? scaleX : 1f;

                // Past the chart's zoom limit the matrix is not rescaled, but it is still
                // refreshed and the visible area re-read.
                if (canZoomMoreX)
                {
                    this._matrix.Set(_savedMatrix);
                    // Only X is scaled; the Y factor stays 1.
                    this._matrix.PostScale(scaleX, 1f, trans.X, trans.Y);
                }

                MPPointF.RecycleInstance(trans);
                this._matrix = this._view.Plot.ViewPortHandler.Refresh(this._matrix, this._view.Plot, false);

                this._view.StoreAxisTransform();

                this._view.ApplyAxesTransform();
            }

            private MPPointF GetTrans(float x, float y)
            {
                var handler = this._view.Plot.ViewPortHandler;

                // With OffsetLeft 20, a touch at x 220 gives a pivot x of 200.
                var xTrans = x - handler.OffsetLeft();
                float yTrans;

                // With the inverted axis, Y is the negated distance below the top offset.
                // Otherwise it is the negated distance above the bottom offset.
                if (this._view.Plot.AxisLeft.Inverted)
                {
                    yTrans = -(y - handler.OffsetTop());
                }
                else
                {
                    yTrans = -(this._view.Plot.MeasuredHeight - y - handler.OffsetBottom());
                }

                return MPPointF.GetInstance(xTrans, yTrans);
            }

            /// <summary>
            /// None between gestures, Zoom during a two-finger pinch, and Pan during a one-finger
            /// drag in either mode.
            /// </summary>
            private enum TouchAction
            {
                None,
                Zoom,
                Pan
            }
        }
    }
}
