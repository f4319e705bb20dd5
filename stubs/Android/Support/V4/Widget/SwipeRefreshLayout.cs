// Stand-in for Android.Support.V4.Widget.SwipeRefreshLayout: a frame whose pull-down gesture starts a refresh (Refresh event, Refreshing state).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
    /// <summary>A group that refreshes its content when pulled down.</summary>
    public partial class SwipeRefreshLayout : ViewGroup
    {
        /// <summary>How far (px) a pull goes before it refreshes (64dp at density 2).</summary>
        private const float TriggerDistance = 128f;

        private float _downY = float.NaN;

        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SwipeRefreshLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Raised when a pull-down asks for a refresh.</summary>
        public event EventHandler Refresh;

        /// <summary>Whether the refresh indicator shows; setting it raises nothing.</summary>
        public bool Refreshing { get; set; }

        /// <summary>A pull down of TriggerDistance from a touch, when not refreshing already, shows the indicator and raises Refresh.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _downY = e.GetY();
                    break;
                case MotionEventActions.Move:
                    if (!Enabled || Refreshing || float.IsNaN(_downY) || e.GetY() - _downY < TriggerDistance) break;
                    _downY = float.NaN;
                    Refreshing = true;
                    Refresh?.Invoke(this, EventArgs.Empty);
                    base.DispatchTouchEvent(e.WithAction(MotionEventActions.Cancel));
                    return true;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    _downY = float.NaN;
                    break;
            }
            return base.DispatchTouchEvent(e);
        }
    }
}
