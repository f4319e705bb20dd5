/*
 * Android view that hosts an OxyPlot PlotModel and draws it with a custom canvas render context.
 * InvalidatePlot marks the model dirty and schedules a redraw. OnDraw then updates the model if it
 * is marked dirty, and renders it at a size divided by the display density. Key and touch input go
 * to the base view first; when the base does not handle them, they go to the plot controller.
 * Touch points are scaled the same way, and the previous points are kept so moves become deltas.
 */
using System;
using System.Diagnostics;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using CoreLibrary.Classes;
using CoreLibrary.Utils;
using OxyPlot;
using OxyPlot.Xamarin.Android;

namespace CoreLibrary.Controls
{
    public class CustomPlotView : View, IPlotView
    {
        /// <summary>
        /// Display density, set on the first draw. It divides pixel sizes and touch coordinates
        /// into the units the model is rendered in.
        /// </summary>
        public double Scale;

        /// <summary>
        /// Guards _isModelInvalidated and _updateDataFlag, which InvalidatePlot sets and OnDraw
        /// clears.
        /// </summary>
        private readonly object _invalidateLock = new object();

        private readonly Stopwatch _timeWatcher = new Stopwatch();

        /// <summary>
        /// Starts true so the first model update also refreshes the data.
        /// </summary>
        private bool _updateDataFlag = true;

        private readonly object _renderingLock = new object();

        private bool _isModelInvalidated;

        private PlotModel _model;

        private IPlotController _defaultController;

        /// <summary>
        /// Created once on the first draw, then pointed at each new canvas.
        /// </summary>
        private CustomCanvasRenderContext _rc;

        private long _totalTime;

        private long _drawCycles;

        /// <summary>
        /// Points from the last Down or Move event. The next Move uses them to compute its delta.
        /// </summary>
        private ScreenPoint[] _previousTouchPoints;

        public CustomPlotView(Context context) : base(context)
        {
        }

        public CustomPlotView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CustomPlotView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public bool LogEnabled { get; set; }

        public PlotModel Model
        {
            get => _model;
            set
            {
                // The old model is detached before the new one is attached. A newly assigned model
                // always triggers a full data update.
                if (_model != value)
                {
                    if (_model != null)
                    {
                        ((IPlotModel) _model).AttachPlotView(null);
                        _model = null;
                    }

                    if (value != null)
                    {
                        ((IPlotModel) value).AttachPlotView(this);
                        _model = value;
                    }

                    InvalidatePlot(true);
                }
            }
        }

        public IPlotController Controller { get; set; }

        Model IView.ActualModel => Model;

        public PlotModel ActualModel => Model;

        IController IView.ActualController => ActualController;

        public OxyRect ClientArea => new OxyRect(0, 0, Width, Height);

        /// <summary>
        /// Falls back to a PlotController that is created lazily and reused when no Controller is
        /// assigned.
        /// </summary>
        public IPlotController ActualController => Controller ?? _defaultController ?? (_defaultController = new PlotController());

        /// <summary>
        /// These IPlotView members have empty bodies, so tracker, zoom rectangle, cursor and
        /// clipboard requests have no effect.
        /// </summary>
        public void HideTracker()
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void InvalidatePlot(bool updateData = true)
        {
            lock (_invalidateLock)
            {
                _isModelInvalidated = true;
                // ORed in so that a pending data update survives later calls. For example,
                // InvalidatePlot(true) followed by InvalidatePlot(false) before a draw still
                // updates the data.
                _updateDataFlag |= updateData;
            }

            Invalidate();
        }

        public void SetCursorType(CursorType cursorType)
        {
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }

        public void SetClipboardText(string text)
        {
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            var result = base.OnKeyDown(keyCode, e);
            if (!result)
            {
                // The controller sees the key only if the base view did not handle it.
                result = ((IController) ActualController).HandleKeyDown(this, e.ToKeyEventArgs());
            }

            return result;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            var result = base.OnTouchEvent(e);
            if (!result)
            {
                // Only the exact Down, Move and Up action values are routed. Any other action
                // keeps the base result.
                switch (e.Action)
                {
                    case MotionEventActions.Down:
                        result = OnTouchDownEvent(e);
                        break;
                    case MotionEventActions.Move:
                        result = OnTouchMoveEvent(e);
                        break;
                    case MotionEventActions.Up:
                        result = OnTouchUpEvent(e);
                        break;
                }
            }

            return result;
        }

        protected override void OnDraw(Canvas canvas)
        {
            var model = ActualModel;

            if (model == null)
            {
                return;
            }

            if (LogEnabled)
            {
                _timeWatcher.Restart();
            }

            // clear the background
            var background = model.Background;

            if (background.IsVisible())
            {
                canvas.DrawColor(model.Background.ToColor());
            }
            

            // render the plot
            lock (_invalidateLock)
            {
                // The model is updated only when it was invalidated since the last draw. After
                // that, both flags are cleared.
                if (_isModelInvalidated)
                {
                    ((IPlotModel) model).Update(_updateDataFlag);
                    _updateDataFlag = false;
                    _isModelInvalidated = false;
                }
            }

            lock (_renderingLock)
            {
                if (_rc == null)
                {
                    var metrics = Context.Resources.DisplayMetrics;

                    Scale = metrics.Density;

                    _rc = new CustomCanvasRenderContext(Scale, metrics.ScaledDensity);
                }

                _rc.SetTarget(canvas);
                ((IPlotModel) model).Render(_rc,  Width / Scale, Height / Scale);
            }

            if (LogEnabled)
            {
                var duration = _timeWatcher.ElapsedMilliseconds;
                _totalTime += duration;
                _drawCycles++;
                // Integer division gives a whole-millisecond mean. For example, a total of 50 ms
                // over 3 cycles logs 16.
                var averageTime = _totalTime / _drawCycles;
                Utils.Log.Info("Draw time: " + duration + " ms, average: " + averageTime + " ms, cycles: " + _drawCycles);
            }
        }

        /// <summary>
        /// Clears the timing totals so the logged average starts over.
        /// </summary>
        public void ResetTracking()
        {
            _totalTime = 0;
            _drawCycles = 0;
        }

        private bool OnTouchDownEvent(MotionEvent e)
        {
            var args = e.ToTouchEventArgs(Scale);
            var result = ((IController) ActualController).HandleTouchStarted(this, args);
            // Saved so the first Move event can compute its delta from the Down position.
            _previousTouchPoints = e.GetTouchPoints(Scale);
            return result;
        }

        private bool OnTouchMoveEvent(MotionEvent e)
        {
            var touchPoints = e.GetTouchPoints(Scale);

            // Builds a delta event from the previous to the current points. The current points
            // then replace the previous ones.
            var args = new OxyTouchEventArgs(touchPoints, _previousTouchPoints);

            var result = ((IController) ActualController).HandleTouchDelta(this, args);
            _previousTouchPoints = touchPoints;
            return result;
        }

        private bool OnTouchUpEvent(MotionEvent e)
        {
            var args = e.ToTouchEventArgs(Scale);
            var result = ((IController) ActualController).HandleTouchCompleted(this, args);
            return result;
        }
    }
}
