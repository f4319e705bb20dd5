/*
 * Hosts an inflated MapChart inside a RelativeLayout and turns it into a zoomable map with a pair
 * of cursor lines and a series of shots. The visible window and the full range are kept as integer
 * rectangles in data units. SetVisualLimits turns a window into a viewport scale and translation,
 * and StoreAxisTransform reads the window back after each drag or pan. Cursor coordinates live on
 * MainApplication.CurrentMap, so every read and write goes to that shared object, and
 * UpdateCursors raises CursorChanged when they move. PlotTouchListener sends touches either to
 * panning the chart or to moving the cursors, depending on TouchMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Jalbetor.Classes;
using Jalbetor.Classes.Plot;
using Jalbetor.Classes.Plot.Data;
using Jalbetor.Classes.Plot.Renderer;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Util;
using XamarinControls;

namespace Jalbetor.UI.Plots
{
    // Inside the namespace, so that it is found before the namespace Jalbetor.Utils.
    using Utils = MikePhil.Charting.Util.Utils;

    public class MapView : RelativeLayout
    {
        #region Internal Classes

        /// <summary>
        /// Consumes every touch on the chart. Raw events handle the drag start, the matrix refresh
        /// and the release, while the GestureDetector built on this same object delivers the double
        /// tap, long press, single tap and scroll callbacks.
        /// </summary>
        internal class PlotTouchListener : Android.Views.GestureDetector.SimpleOnGestureListener, View.IOnTouchListener
        {
            #region Constructors

            /// <summary>
            /// matrix is the viewport's touch matrix, so changes made to it act on the chart once
            /// ViewPortHandler.Refresh is called with it.
            /// </summary>
            public PlotTouchListener(MapView view, Matrix matrix)
            {
                _view = view;
                _matrix = matrix;
                _gestureDetector = new Android.Views.GestureDetector(view.Context, this);
            }

            #endregion

            #region Interface implementations

            public bool OnTouch(View v, MotionEvent e)
            {
                // On press, the matrix, the pixel position, the data-space position and the cursor
                // position are captured, because drags and cursor moves are computed as offsets
                // from this start rather than from the previous event.
                if (e.ActionMasked == MotionEventActions.Down)
                {
                    // DisableScroll keeps ancestor views from taking over the gesture while a
                    // finger is down; EnableScroll on release undoes it.
                    _view.Plot.DisableScroll();
                    _savedMatrix.Set(_matrix);
                    _touchStartPoint.X = e.GetX();
                    _touchStartPoint.Y = e.GetY();
                    _touchStartPointUnit = _view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);
                    _cursorTouchStart.X = _view.CursorX;
                    _cursorTouchStart.Y = _view.CursorY;
                }
                _gestureDetector.OnTouchEvent(e);
                // The touch matrix is pushed to the viewport only after a drag has started; the
                // returned matrix is kept and the visible rectangle is re-stored.
                if (_isDragAction)
                {
                    _matrix = _view.Plot.ViewPortHandler.Refresh(_matrix, _view.Plot, false);
                    _view.InternalApplyAxesTransform();
                }
                if (e.ActionMasked == MotionEventActions.Up)
                {
                    _isDragAction = false;
                    _view.Plot.EnableScroll();
                }
                // Returning true for every event keeps the whole gesture stream, so the chart's
                // own touch handling never sees it.
                return true;
            }

            public override bool OnDoubleTap(MotionEvent e)
            {
                var mpp = _view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);
                // A double tap near either cursor line enters cursor mode. Otherwise it leaves
                // cursor mode, or, when already in plot mode, moves the window back to the origin
                // while keeping its size: a window spanning 40..59 by 10..29 becomes 0..19 by
                // 0..19.
                if (_view.IsCursorsTouched(mpp.X, mpp.Y))
                {
                    _view.SetTouchMode(PlotTouchMode.Cursor);
                }
                else if (_view.TouchMode == PlotTouchMode.Cursor)
                {
                    _view.SetTouchMode(PlotTouchMode.Plot);
                }
                else
                {
                    var va = _view.VisualArea;
                    _view.SetVisualLimits(0f, va.Width(), 0f, va.Height());
                }
                _view.Refresh();
                return true;
            }

            public override void OnLongPress(MotionEvent e)
            {
                var mpp = _view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);
                // A long press anywhere enters cursor mode, whatever was pressed.
                _view.SetTouchMode(PlotTouchMode.Cursor);
                _view.Refresh();
            }

            public override bool OnSingleTapConfirmed(MotionEvent e)
            {
                var mpp = _view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);
                // Single taps do nothing in plot mode; in cursor mode they jump the cursors to the
                // tapped data point.
                if (_view.TouchMode == PlotTouchMode.Cursor)
                {
                    PerformCursorsUpdate(mpp.X, mpp.Y);
                }
                return true;
            }

            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                var mpp = _view.Plot.GetValuesByTouchPoint(e2.GetX(), e2.GetY(), YAxis.AxisDependency.Left);
                if (_view.TouchMode == PlotTouchMode.Plot)
                {
                    // Dragging is skipped when the chart disallows it, or when the chart is fully
                    // zoomed out with no drag offset.
                    if (_view.Plot.DragEnabled && (!_view.Plot.IsFullyZoomedOut || !_view.Plot.HasNoDragOffset))
                    {
                        // Deltas run from the press point, not from the previous scroll event, so
                        // PerformDrag restores the saved matrix before translating. An axis with
                        // drag disabled gets zero.
                        var dx = _view.Plot.DragXEnabled ? e2.GetX() - _touchStartPoint.X : 0;
                        var dy = _view.Plot.DragYEnabled ? e2.GetY() - _touchStartPoint.Y : 0;
                        PerformDrag(dx, dy);
                    }
                }
                else if (_view.TouchMode == PlotTouchMode.Cursor)
                {
                    // Cursor moves are offsets in data units from the press, added to the cursor
                    // position captured then. Pressing at x 12.0 with cursor 30 and scrolling to x
                    // 15.4 gives 33.4, which UpdateCursors rounds to 33.
                    var dx = mpp.X - _touchStartPointUnit.X;
                    var dy = mpp.Y - _touchStartPointUnit.Y;
                    PerformCursorsUpdate(_cursorTouchStart.X + dx, _cursorTouchStart.Y + dy);
                }
                return true;
            }

            #endregion

            #region Private methods

            /// <summary>
            /// Sets the flag that OnTouch checks, so the translated matrix reaches the viewport on
            /// this same event.
            /// </summary>
            private void PerformDrag(float dx, float dy)
            {
                _isDragAction = true;
                _matrix.Set(_savedMatrix);
#pragma warning disable
                // InitPlot inverts the left axis, so the vertical pixel delta is negated before
                // the translation.
                dy *= _view.Plot.AxisLeft.Inverted ? -1 : 1;
#pragma warning restore
                _matrix.PostTranslate(dx, dy);
            }

            private void PerformCursorsUpdate(double x, double y)
            {
                // In Vertical grid mode x is pinned to the current cursor, so only y moves;
                // Horizontal pins y the same way.
                var config = _view.GridMode;
                if (config == ConfigMapGrid.Vertical) x = _view.CursorX;
                if (config == ConfigMapGrid.Horizontal) y = _view.CursorY;
                _view.UpdateCursors(x, y);
            }

            #endregion

            #region Private variables

            MapView _view;
            Matrix _matrix;
            readonly Android.Views.GestureDetector _gestureDetector;
            /// <summary>
            /// True from the first drag translation until the finger lifts.
            /// </summary>
            bool _isDragAction;

            readonly Matrix _savedMatrix = new Matrix();
            readonly MPPointF _touchStartPoint = MPPointF.GetInstance(0, 0);
            /// <summary>
            /// Not readonly because OnTouch replaces it on each press with the instance that
            /// GetValuesByTouchPoint returns.
            /// </summary>
            MPPointD _touchStartPointUnit = MPPointD.GetInstance(0, 0);
            readonly MPPointD _cursorTouchStart = MPPointD.GetInstance(0, 0);

            #endregion
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Widths and text size are in dp and are converted to pixels with Utils.ConvertDpToPixel
        /// where they are used.
        /// </summary>
        private const float CURSOR_LINE_WIDTH = 1f;
        private const float AXIS_LINE_WIDTH = 1f;
        private const float GRID_LINE_WIDTH = 0.5f;
        private const float AXIS_TEXT_SIZE = 6.5f;

        /// <summary>
        /// Indices into the chart's LineData; they depend on InitDataSets listing the cursor set
        /// first and the shot set second.
        /// </summary>
        private const int CURSOR_DATASET_INDEX = 0;
        private const int DATA_DATASET_INDEX = 1;

        /// <summary>
        /// Scratch matrix reused by the limit and pan methods; each use resets or overwrites it
        /// first.
        /// </summary>
        private readonly Matrix _matrix = new Matrix();

        #endregion

        #region Protected fields

        /// <summary>
        /// Change it through SetTouchMode so that the cursor colour alpha follows the mode.
        /// </summary>
        protected PlotTouchMode TouchMode;
        protected enum PlotTouchMode
        {
            Plot,
            Cursor
        }

        /// <summary>
        /// Both rectangles are stored as left, top, right, bottom in data units, rounded to whole
        /// numbers.
        /// </summary>
        private int[] _visRect;
        private int[] _maxRect;

        private MapChart _plot;
        /// <summary>
        /// Set by InitView and cleared by RemoveAllViews, so a view emptied that way inflates again
        /// on the next InitView.
        /// </summary>
        private bool _initiated;

        /// <summary>
        /// Filled from GeneratePlotColors. InitPlot, InitDataSets and SetTouchMode index it by key,
        /// so a missing key throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, Color> Colors = new Dictionary<string, Color>();

        #endregion


        #region Constructors

        protected MapView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public MapView(Context context) : base(context)
        {
        }

        public MapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        #endregion
        #region Public properties

        /// <summary>
        /// Read from the current map on every access, so a change to that map's configuration
        /// applies from the next cursor update.
        /// </summary>
        public ConfigMapGrid GridMode => MainApplication.CurrentMap.Config.GridType;

        public MapChart Plot => _plot;

        /// <summary>
        /// A new Rect is built on each call, so changing the returned Rect leaves the stored window
        /// unchanged.
        /// </summary>
        public Rect VisualArea => new Rect(_visRect[0], _visRect[1], _visRect[2], _visRect[3]);

        public Rect MaxArea => new Rect(_maxRect[0], _maxRect[1], _maxRect[2], _maxRect[3]);

        /// <summary>
        /// Backed by MainApplication.CurrentMap rather than by this view, so anything else reading
        /// the same map sees the same cursor.
        /// </summary>
        public int CursorX
        {
            get { return MainApplication.CurrentMap.CursorX; }
            protected set { MainApplication.CurrentMap.CursorX = value; }
        }
        public int CursorY
        {
            get { return MainApplication.CurrentMap.CursorY; }
            protected set { MainApplication.CurrentMap.CursorY = value; }
        }

        public bool IsCursorsInArea
        {
            get
            {
                // Converts the content area's corners to data values and treats the top-left
                // corner as the lower bound on both axes, which matches the inverted left axis.
                var r = _plot.ContentRect;
                var o1 = _plot.GetValuesByTouchPoint(r.Left, r.Top, YAxis.AxisDependency.Left);
                var o2 = _plot.GetValuesByTouchPoint(r.Right, r.Bottom, YAxis.AxisDependency.Left);
                return (CursorX >= o1.X)
                       && (CursorX <= o2.X)
                       && (CursorY >= o1.Y)
                       && (CursorY <= o2.Y);
            }
        }

        #endregion
        #region Public events

        public event Action CursorChanged;
        #endregion


        /// <summary>
        /// Views are removed only after an InitView, and the flag is cleared so the next InitView
        /// inflates the layout again.
        /// </summary>
        public override void RemoveAllViews()
        {
            if (_initiated) base.RemoveAllViews();
            _initiated = false;
        }

        public new void Dispose()
        {
            _plot?.Dispose();
            base.Dispose();
        }

        public void OnCreate()
        {
            InitView();
        }

        public void OnDestroy()
        {
            // Views are removed first so the chart is detached before Dispose(true) runs.
            RemoveAllViews();
            Dispose(true);
        }

        #region Protected methods

        protected void InitView()
        {
            // Guards against inflating the layout twice into this view.
            if (_initiated) return;
            Inflate(Context, Resource.Layout.map, this);
            _plot = FindViewById<MapChart>(Resource.Id.plot);
            Colors.Clear();
            // Colors must be ready before InitPlot, which reads them immediately.
            Colors = GeneratePlotColors();
            // Existing rectangles survive a RemoveAllViews followed by a re-init. The first run
            // gets a 0..100 range and a window spanning 0..19 on both axes.
            if (_maxRect == null) _maxRect = new[] { 0, 0, 100, 100 };
            if (_visRect == null) _visRect = new[] { _maxRect[0], _maxRect[1], _maxRect[0] + 19, _maxRect[1] + 19 };
            InitPlot();

            LayoutChange += OnLayoutChange;
            _initiated = true;

        }

        protected void InitPlot()
        {
            // The chart's size highlight takes the size colour, not the cursor colour.
            var axisColor = Colors["axis"];
            var gridColor = Colors["grid"];
            var cursorColor = Colors["size"];

            var maxRect = MaxArea;
            var visRect = VisualArea;

            var axisTextSizePixels = Utils.ConvertDpToPixel(AXIS_TEXT_SIZE);
            var axisLineWidthPixels = Utils.ConvertDpToPixel(AXIS_LINE_WIDTH);
            var gridLineWidthPixels = Utils.ConvertDpToPixel(GRID_LINE_WIDTH);

            // The listener is given the viewport's own touch matrix, so its translations act on
            // the chart directly.
            _plot.SetOnTouchListener(new PlotTouchListener(this, _plot.ViewPortHandler.MatrixTouch));
            _plot.SetBorderColor((int)axisColor);
            _plot.SetBorderWidth(axisLineWidthPixels);
            _plot.SizeHighlightColor = (int)cursorColor;
            _plot.Renderer = new MapDataRenderer(this);

            var xAxis = _plot.XAxis;
            xAxis.AxisMinimum = maxRect.Left;
            xAxis.AxisMaximum = maxRect.Right;
            xAxis.YOffset = Utils.ConvertDpToPixel(2f);
            xAxis.Position = XAxis.XAxisPosition.Top;
            xAxis.TextColor = (int)axisColor;
            xAxis.TextSize = axisTextSizePixels;
            xAxis.SetDrawAxisLine(false);
            xAxis.AxisLineColor = (int)axisColor;
            xAxis.AxisLineWidth = axisLineWidthPixels;
            xAxis.SetDrawGridLines(true);
            xAxis.GridColor = (int)gridColor;
            xAxis.GridLineWidth = gridLineWidthPixels;
            xAxis.ValueFormatter = new DefaultAxisValueFormatter(0);

            _plot.SetXAxisRenderer(new MapXAxisRenderer(_plot)
            {
                TickColor = (int)axisColor,
                MinorTicksStrokeWidth = gridLineWidthPixels,
                MajorTicksStrokeWidth = axisLineWidthPixels
            });

            var leftY = _plot.AxisLeft;
            leftY.AxisMinimum = maxRect.Top;
            leftY.AxisMaximum = maxRect.Bottom;
            leftY.SetPosition(YAxis.YAxisLabelPosition.OutsideChart);
            leftY.TextColor = (int)axisColor;
            leftY.TextSize = axisTextSizePixels;
            leftY.SetDrawAxisLine(false);
            leftY.AxisLineColor = (int)axisColor;
            leftY.AxisLineWidth = axisLineWidthPixels;
            leftY.SetDrawGridLines(true);
            leftY.GridColor = (int)gridColor;
            leftY.GridLineWidth = gridLineWidthPixels;
            // Inverting puts the axis minimum, maxRect.Top, at the top of the chart. Drag, Pan and
            // SetVisualLimits flip their vertical pixel offsets to match.
            leftY.Inverted = true;
            leftY.ValueFormatter = new DefaultAxisValueFormatter(0);

            _plot.RendererLeftYAxis = new MapYAxisRenderer(_plot)
            {
                TickColor = (int)axisColor,
                MinorTicksStrokeWidth = gridLineWidthPixels,
                MajorTicksStrokeWidth = axisLineWidthPixels
            };

            // Data must be attached before SetTouchMode, which recolours dataset 0. The axis range
            // must be set before SetVisualLimits, which scales against it.
            var data = InitDataSets();
            _plot.Data = new LineData(data);

            SetTouchMode(TouchMode);
            SetVisualLimits(visRect.Left, visRect.Right, visRect.Top, visRect.Bottom);
        }

        protected IList<ILineDataSet> InitDataSets()
        {
            // The cursor set is filled with the cursor colour at alpha 25; SetTouchMode later
            // resets its line alpha.
            var dataSet = new MapCursorDataSet("Cursor") { AxisDependency = YAxis.AxisDependency.Left, LineWidth = Utils.ConvertDpToPixel(CURSOR_LINE_WIDTH) };
            dataSet.SetColor((int)Colors["cursor"], 255);
            dataSet.SetFillColor(Colors["cursor"], 25);

            var dataSet1 = new MapShotDataSet("Data") { AxisDependency = YAxis.AxisDependency.Left };
            dataSet1.SetColor((int)Colors["series"], 255);

            // This order fixes the dataset indices that CURSOR_DATASET_INDEX and
            // DATA_DATASET_INDEX refer to.
            var data = new List<ILineDataSet> { dataSet, dataSet1 };
            return data;
        }

        /// <summary>
        /// An override must still provide the keys axis, grid, series, cursor and size.
        /// </summary>
        protected virtual Dictionary<string, Color> GeneratePlotColors()
        {
            var colors = new Dictionary<string, Color>();
            colors.Add("axis", new Color(ContextCompat.GetColor(Context, Resource.Color.plot_axis)));
            colors.Add("grid", new Color(ContextCompat.GetColor(Context, Resource.Color.plot_grid)));
            colors.Add("series", new Color(ContextCompat.GetColor(Context, Resource.Color.plot_series)));
            colors.Add("cursor", new Color(ContextCompat.GetColor(Context, Resource.Color.plot_cursor)));
            colors.Add("size", new Color(ContextCompat.GetColor(Context, Resource.Color.plot_size)));

            return colors;
        }

        #endregion

        #region Plot manipulation

        /// <summary>
        /// This and the following item methods cast dataset 1 and do not redraw; Refresh must
        /// follow for the change to show.
        /// </summary>
        public void AddItem(MapShot shot)
        {
            ((MapShotDataSet)_plot.Data.GetDataSetByIndex(DATA_DATASET_INDEX)).AddEntry(shot);
        }

        public void RemoveItem(MapShot shot)
        {
            ((MapShotDataSet)_plot.Data.GetDataSetByIndex(DATA_DATASET_INDEX)).RemoveEntry(shot);
        }

        public void ClearItems()
        {
            ((MapShotDataSet)_plot.Data.GetDataSetByIndex(DATA_DATASET_INDEX)).Clear();
        }

        /// <summary>
        /// Replaces the shot set's values with a new list of the map's items, in the order
        /// Items.Values yields them.
        /// </summary>
        public void LoadItems(MeasureMap map)
        {
            ((MapShotDataSet)_plot.Data.GetDataSetByIndex(DATA_DATASET_INDEX)).Values = map.Items.Values.ToList();
        }

        public void Refresh()
        {
            _plot.Invalidate();
        }

        /// <summary>
        /// Cursor lines are drawn at full alpha 255 in cursor mode and dimmed to 63 in plot mode.
        /// </summary>
        protected void SetTouchMode(PlotTouchMode mode)
        {
            TouchMode = mode;
            ((MapCursorDataSet)_plot.Data.GetDataSetByIndex(CURSOR_DATASET_INDEX)).SetColor((int)Colors["cursor"], TouchMode == PlotTouchMode.Cursor ? 255 : 63);
        }

        /// <summary>
        /// Stores the new full range, then re-applies the scale and translation read before the
        /// axes changed. It uses two viewport refreshes, so the translation is limited against the
        /// already scaled matrix.
        /// </summary>
        protected void SetAbsoluteLimits(float left, float right, float top, float bottom)
        {
            _maxRect[0] = (int)Math.Round(left);
            _maxRect[1] = (int)Math.Round(top);
            _maxRect[2] = (int)Math.Round(right);
            _maxRect[3] = (int)Math.Round(bottom);
            _plot.XAxis.AxisMinimum = left;
            _plot.XAxis.AxisMaximum = right;
            _plot.AxisLeft.AxisMinimum = top;
            _plot.AxisLeft.AxisMaximum = bottom;
            // These must be read before the first Refresh, which overwrites them.
            float scaleX = _plot.ViewPortHandler.ScaleX;
            float scaleY = _plot.ViewPortHandler.ScaleY;
            float transX = _plot.ViewPortHandler.TransX;
            float transY = _plot.ViewPortHandler.TransY;
            _matrix.Reset();
            _matrix.SetScale(scaleX, scaleY);
            _plot.ViewPortHandler.Refresh(_matrix, _plot, false);
            _matrix.Reset();
            _matrix.Set(_plot.ViewPortHandler.MatrixTouch);
            _matrix.PostTranslate(transX, transY);
            _plot.ViewPortHandler.Refresh(_matrix, _plot, false);
            // Notifies the chart of the new range and recomputes its offsets once the matrix is
            // set.
            _plot.NotifyDataSetChanged();
            _plot.CalculateOffsets();
        }

        /// <summary>
        /// Turns a data window into a viewport: the scale is the full range divided by the window
        /// size, and the matrix is then translated so (left, top) sits at the content area's
        /// top-left. A range 100 wide with a window of 0..19 gives fx = 100/19 ≈ 5.26.
        /// </summary>
        protected void SetVisualLimits(float left, float right, float top, float bottom)
        {
            _visRect[0] = (int)Math.Round(left);
            _visRect[1] = (int)Math.Round(top);
            _visRect[2] = (int)Math.Round(right);
            _visRect[3] = (int)Math.Round(bottom);
            var maxRect = MaxArea;
            // The scale uses the unrounded float window, even though _visRect keeps rounded
            // values.
            var fx = ((float) maxRect.Width()/(right - left));
            var fy = ((float) maxRect.Height()/(bottom - top));
            _matrix.Reset();
            _matrix.SetScale(fx, fy);
            _plot.ViewPortHandler.Refresh(_matrix, _plot, false);

            //Pan to the first needed zero point
            var initial = _plot.GetPixelForValues(left, top, YAxis.AxisDependency.Left);
            // Subtracting the offsets turns the pixel of (left, top) into its distance from the
            // content corner, which the translation then removes.
            var px = (float) (initial.X - _plot.ViewPortHandler.OffsetLeft());
            var py = (float) (initial.Y - _plot.ViewPortHandler.OffsetTop());
            // Negated because the left axis is inverted.
            py *= _plot.AxisLeft.Inverted ? -1 : 1;
            _matrix.Reset();
            _matrix.Set(_plot.ViewPortHandler.MatrixTouch);
            _matrix.PostTranslate(-px, -py);
            _plot.ViewPortHandler.Refresh(_matrix, _plot, false);
            // Returns the point to MPPointD's pool; it must not be used after this.
            MPPointD.RecycleInstance(initial);
        }

        /// <summary>
        /// Reads the window back from the chart's content corners and rounds it into _visRect, so
        /// VisualArea follows drags and pans.
        /// </summary>
        protected void StoreAxisTransform()
        {
            var contentRect = _plot.ContentRect;
            var leftTop = _plot.GetValuesByTouchPoint(contentRect.Left, contentRect.Top, YAxis.AxisDependency.Left);
            var rightBottom = _plot.GetValuesByTouchPoint(contentRect.Right, contentRect.Bottom, YAxis.AxisDependency.Left);
            _visRect[0] = (int)Math.Round(leftTop.X);
            _visRect[1] = (int)Math.Round(leftTop.Y);
            _visRect[2] = (int)Math.Round(rightBottom.X);
            _visRect[3] = (int)Math.Round(rightBottom.Y);
        }

        /// <summary>
        /// Invalidates the chart, then stores the resulting window.
        /// </summary>
        private void InternalApplyAxesTransform()
        {
            Refresh();
            StoreAxisTransform();
        }

        /// <summary>
        /// Sets fixed viewport offsets, restrains the viewport to them and recomputes the dependent
        /// offsets.
        /// </summary>
        private void SetPlotOffsets(float left, float top, float right, float bottom)
        {
            _plot.SetViewPortOffsets(left, top, right, bottom);
            _plot.ViewPortHandler.RestrainViewPort(left, top, right, bottom);
            _plot.CalculateOffsets();
        }
        #endregion

        #region Controls

        /// <summary>
        /// Pans by a delta in data units. The window corner and the corner shifted by the delta are
        /// converted to pixels, and the matrix is moved by their difference, so a positive xDelta
        /// shows larger x values.
        /// </summary>
        public void Pan(float xDelta, float yDelta)
        {
            var p = _plot.GetPixelForValues(_visRect[0], _visRect[1], YAxis.AxisDependency.Left);
            var p1 = _plot.GetPixelForValues(_visRect[0] + xDelta, _visRect[1] + yDelta, YAxis.AxisDependency.Left);
            double px = p.X - p1.X;
            double py = p.Y - p1.Y;

            py *= _plot.AxisLeft.Inverted ? -1 : 1;
            _matrix.Reset();
            _matrix.Set(_plot.ViewPortHandler.MatrixTouch);
            _matrix.PostTranslate((float)px, (float)py);
            _plot.ViewPortHandler.Refresh(_matrix, _plot, false);
            // Both points go back to the pool only after their coordinates have been copied into
            // px and py.
            MPPointD.RecycleInstance(p);
            MPPointD.RecycleInstance(p1);
            InternalApplyAxesTransform();
        }

        /// <summary>
        /// Shifts the window just enough to bring the cursors inside with one unit of margin,
        /// keeping its size. A window of 0..19 with CursorX 25 gives right 26 and left 7; a cursor
        /// already inside leaves that axis unchanged.
        /// </summary>
        public void MoveToCursors()
        {
            var va = VisualArea;
            var width = va.Width();
            var height = va.Height();
            var cX = CursorX;
            var cY = CursorY;
            int left, right, top, bottom;
            if (cX > va.Right)
            {
                right = cX + 1;
                left = right - width;
            }
            else if (cX < va.Left)
            {
                left = cX - 1;
                right = left + width;
            }
            else
            {
                left = va.Left;
                right = va.Right;
            }
            if (cY > va.Bottom)
            {
                bottom = cY + 1;
                top = bottom - height;
            }
            else if (cY < va.Top)
            {
                top = cY - 1;
                bottom = top + height;
            }
            else
            {
                top = va.Top;
                bottom = va.Bottom;
            }
            SetVisualLimits(left, right, top, bottom);
            Refresh();
        }

        /// <summary>
        /// True when the point lies within one unit of either cursor line, on x or on y. With
        /// cursors at (10, 20), the point (10.5, 70) counts as touched through x alone.
        /// </summary>
        public bool IsCursorsTouched(double x, double y)
        {
            var cX = CursorX;
            var cY = CursorY;
            return (cX + 1 >= x && cX - 1 <= x) || (cY + 1 >= y && cY - 1 <= y);
        }
        /// <summary>
        /// Moves by whole units from the stored cursor position; UpdateCursors fires CursorChanged
        /// if the position changed.
        /// </summary>
        public void PanCursors(int deltaX, int deltaY)
        {
            var o1 = CursorX + deltaX;
            var o2 = CursorY + deltaY;
            UpdateCursors(o1, o2);
        }

        public void PanCursors_Auto(int deltaX, int deltaY, MapActionType option)
        {
           // Enters cursor mode first so the lines are drawn at full alpha, then pans.
           if (TouchMode != PlotTouchMode.Cursor) SetTouchMode(PlotTouchMode.Cursor);
                PanCursors(deltaX, deltaY);
        }

        /// <summary>
        /// Stores the values first and always redraws. The event fires only when a coordinate
        /// changed and fireEvent is true, so repeated identical updates stay silent.
        /// </summary>
        public void UpdateCursors(int cursorX, int cursorY, bool fireEvent = true)
        {
            int x = CursorX, y = CursorY;
            CursorX = cursorX;
            CursorY = cursorY;
            Refresh();
            if (x != CursorX || y != CursorY)
                if (fireEvent)
#pragma warning disable IDE1005 // Delegate invocation can be simplified.
                    CursorChanged?.Invoke();
#pragma warning restore IDE1005 // Delegate invocation can be simplified.
        }
        /// <summary>
        /// Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public void UpdateCursors(double cursorX, double cursorY, bool fireEvent = true) => UpdateCursors((int)Math.Round(cursorX), (int)Math.Round(cursorY), fireEvent);

        /// <summary>
        /// On each layout change the window keeps its top-left corner, becomes 19 units wide, and
        /// gets a height matching the view's pixel aspect ratio. A 400 by 600 pixel view gives
        /// 19*600/400 = 28.5, which Math.Round makes 28.
        /// </summary>
        private void OnLayoutChange(object sender, LayoutChangeEventArgs e)
        {
            var rw = Math.Abs(e.Right -e.Left);
            var rh = Math.Abs(e.Bottom - e.Top);
            var va = VisualArea;
            SetVisualLimits(va.Left, va.Left + 19, va.Top, va.Top + (int)Math.Round((float)(19*rh)/(float)rw));
            Refresh();
        }
        #endregion
    }
}
