// Stand-in for Android.Views.GestureDetector: turns touch events into down, scroll, tap, double-tap and long-press calls of a listener.
using System;
using Android.Content;
using Android.OS;

namespace Android.Views
{
    /// <summary>Detects gestures in the touch events it is given.</summary>
    public partial class GestureDetector : Java.Lang.Object
    {
        /// <summary>
        /// These values are fixed. Android's GestureDetector reads its timeouts and slops from
        /// ViewConfiguration for the device.
        /// </summary>
        private const long LongPressTimeout = 500, DoubleTapTimeout = 300;
        private const float TouchSlop = 16f, DoubleTapSlop = 200f;

        private readonly IOnGestureListener _listener;
        private MotionEvent _down, _previousUp;
        private float _lastX, _lastY;
        private bool _scrolling, _longPressed, _inDoubleTap;
        private int _tapId;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            _listener = listener;
            DoubleTapListener = listener as IOnDoubleTapListener;
        }

        /// <summary>Gets the double-tap calls (the listener itself when it takes them).</summary>
        public IOnDoubleTapListener DoubleTapListener { get; set; }

        /// <summary>Feeds a touch event; true if the listener took it.</summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            var handled = false;
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    var previousDown = _down;
                    var isDoubleTap = DoubleTapListener != null && _previousUp != null && previousDown != null
                        && e.EventTime - _previousUp.EventTime <= DoubleTapTimeout
                        && Math.Abs(e.GetX() - previousDown.GetX()) < DoubleTapSlop && Math.Abs(e.GetY() - previousDown.GetY()) < DoubleTapSlop;
                    _tapId++;
                    if (isDoubleTap)
                    {
                        _inDoubleTap = true;
                        handled |= DoubleTapListener.OnDoubleTap(previousDown);
                        handled |= DoubleTapListener.OnDoubleTapEvent(e);
                    }
                    _down = MotionEvent.Obtain(e);
                    _lastX = e.GetX();
                    _lastY = e.GetY();
                    _scrolling = _longPressed = false;
                    handled |= _listener.OnDown(e);
                    break;
                case MotionEventActions.Move:
                    if (_down == null || _longPressed) break;
                    if (_inDoubleTap)
                    {
                        handled |= DoubleTapListener.OnDoubleTapEvent(e);
                        break;
                    }
                    var dx = _lastX - e.GetX();
                    var dy = _lastY - e.GetY();
                    if (!_scrolling && Math.Abs(e.GetX() - _down.GetX()) < TouchSlop && Math.Abs(e.GetY() - _down.GetY()) < TouchSlop)
                    {
                        // A long press is noticed only when a later move or up event arrives after
                        // the timeout. Android fires it from a timer while the finger rests.
                        if (e.EventTime - _down.EventTime >= LongPressTimeout) LongPress();
                        break;
                    }
                    _scrolling = true;
                    handled |= _listener.OnScroll(_down, e, dx, dy);
                    _lastX = e.GetX();
                    _lastY = e.GetY();
                    break;
                // This stub never calls OnFling or OnShowPress. Android calls OnShowPress shortly
                // after a still down, and OnFling on an up after a fast scroll.
                case MotionEventActions.Up:
                    if (_down == null) break;
                    if (_inDoubleTap)
                    {
                        handled |= DoubleTapListener.OnDoubleTapEvent(e);
                    }
                    else if (!_scrolling && !_longPressed)
                    {
                        if (e.EventTime - _down.EventTime >= LongPressTimeout)
                        {
                            LongPress();
                        }
                        else
                        {
                            handled |= _listener.OnSingleTapUp(e);
                            if (DoubleTapListener != null) ConfirmSingleTapLater(_tapId, _down);
                        }
                    }
                    _inDoubleTap = false;
                    _previousUp = MotionEvent.Obtain(e);
                    break;
                case MotionEventActions.Cancel:
                    _tapId++;
                    _down = null;
                    _scrolling = _longPressed = _inDoubleTap = false;
                    break;
            }
            return handled;
        }

        private void LongPress()
        {
            _longPressed = true;
            _tapId++;
            _listener.OnLongPress(_down);
        }

        /// <summary>A tap with no second tap within the double-tap time is confirmed on the main thread.</summary>
        private void ConfirmSingleTapLater(int tapId, MotionEvent down)
        {
            var listener = DoubleTapListener;
            new Handler(Looper.MainLooper).PostDelayed(() =>
            {
                if (tapId == _tapId) listener.OnSingleTapConfirmed(down);
            }, DoubleTapTimeout);
        }

        /// <summary>Gets the basic gesture calls.</summary>
        public partial interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        /// <summary>Gets the double-tap calls.</summary>
        public partial interface IOnDoubleTapListener
        {
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
            bool OnSingleTapConfirmed(MotionEvent e);
        }

        /// <summary>A listener that takes nothing; override what you need.</summary>
        public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnDoubleTapEvent(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }
}
