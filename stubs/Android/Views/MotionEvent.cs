// Stand-in for Android.Views.MotionEvent: a touch with its action, times and pointer positions.
using System.Linq;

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
        Pointer1Down = 5,
        Pointer2Down = 0x105,
        Pointer3Down = 0x205,
        Pointer1Up = 6,
        Pointer2Up = 0x106,
        Pointer3Up = 0x206,
        PointerIndexMask = 0xff00,
        PointerIndexShift = 8,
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

        /// <summary>An event of several pointers, at the given coordinates (the ids, states, precisions and flags are not kept).</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, int pointerCount, PointerProperties[] pointerProperties,
            PointerCoords[] pointerCoords, int metaState, int buttonState, float xPrecision, float yPrecision, int deviceId, int edgeFlags, int source, int flags) =>
            new MotionEvent
            {
                DownTime = downTime, EventTime = eventTime, Action = action,
                _x = pointerCoords.Take(pointerCount).Select(c => c.X).ToArray(), _y = pointerCoords.Take(pointerCount).Select(c => c.Y).ToArray()
            };

        /// <summary>A copy of another event.</summary>
        public static MotionEvent Obtain(MotionEvent other) => other.Offset(0, 0);

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        /// <summary>The action, with the pointer index in the upper bits.</summary>
        public MotionEventActions Action { get; private set; }

        /// <summary>The action without the pointer index.</summary>
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        /// <summary>The pointer that went down or up.</summary>
        public int ActionIndex => ((int) Action & (int) MotionEventActions.PointerIndexMask) >> 8;

        public int PointerCount => _x.Length;

        public float GetX() => _x[0];

        public float GetY() => _y[0];

        public float GetX(int pointerIndex) => _x[pointerIndex];

        public float GetY(int pointerIndex) => _y[pointerIndex];

        /// <summary>Where the first pointer is on the screen (the same as in the view here).</summary>
        public float RawX => _x[0];

        public float RawY => _y[0];

        /// <summary>Moves every pointer.</summary>
        public void OffsetLocation(float deltaX, float deltaY)
        {
            for (var i = 0; i < _x.Length; i++)
            {
                _x[i] += deltaX;
                _y[i] += deltaY;
            }
        }

        /// <summary>A copy with every pointer moved.</summary>
        internal MotionEvent Offset(float dx, float dy) => new MotionEvent
        {
            DownTime = DownTime, EventTime = EventTime, Action = Action, _x = _x.Select(x => x + dx).ToArray(), _y = _y.Select(y => y + dy).ToArray()
        };

        /// <summary>A copy with another action.</summary>
        internal MotionEvent WithAction(MotionEventActions action)
        {
            var copy = Offset(0, 0);
            copy.Action = action;
            return copy;
        }

        /// <summary>Gives the event back; nothing to do here.</summary>
        public void Recycle()
        {
        }

        /// <summary>Who a pointer is.</summary>
        public sealed class PointerProperties : Java.Lang.Object
        {
            public int Id { get; set; }
        }

        /// <summary>Where a pointer is.</summary>
        public sealed class PointerCoords : Java.Lang.Object
        {
            public float X { get; set; }

            public float Y { get; set; }
        }
    }
}
