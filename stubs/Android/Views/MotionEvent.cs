// Stand-in for Android.Views.MotionEvent: a touch with its action and pointer positions.
namespace Android.Views
{
    /// <summary>Touch actions.</summary>
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255
    }

    /// <summary>A touch event.</summary>
    public sealed partial class MotionEvent : Java.Lang.Object
    {
        private float[] _x, _y;

        private MotionEvent()
        {
        }

        /// <summary>A one-pointer event.</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _x = new[] { x }, _y = new[] { y } };

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        /// <summary>The action, with the pointer index in the upper bits.</summary>
        public MotionEventActions Action { get; private set; }

        /// <summary>The action without the pointer index.</summary>
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        public int PointerCount => _x.Length;

        public float GetX() => _x[0];

        public float GetY() => _y[0];

        public float GetX(int pointerIndex) => _x[pointerIndex];

        public float GetY(int pointerIndex) => _y[pointerIndex];
    }
}
