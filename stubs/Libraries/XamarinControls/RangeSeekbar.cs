// Stands in for the range seek bar control: a bar with a low and a high thumb over a value range.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace XamarinControls
{
    /// <summary>
    /// Keeps a range and the two selected values inside it; dragging a thumb moves the value under
    /// the finger and raises ValueChanged when the finger is lifted.
    /// </summary>
    public class RangeSeekbar : View
    {
        private double _min;
        private double _max = 100;
        private double _low;
        private double _high = 100;
        private bool _dragLow;
        private bool _changed;

        public RangeSeekbar(Context context) : base(context)
        {
        }

        public RangeSeekbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Raised with the selected low and high values after the user moved a thumb.
        /// </summary>
        public event Action<double, double> ValueChanged;

        /// <summary>
        /// When set, one thumb selects a single value (low and high move together).
        /// </summary>
        public bool SingleThumb { get; set; }

        /// <summary>
        /// Sets the range and keeps the selected values inside it.
        /// </summary>
        public void SetRange(double min, double max)
        {
            _min = Math.Min(min, max);
            _max = Math.Max(min, max);
            SetValues(_low, _high);
        }

        /// <summary>
        /// Sets the selected values, limited to the range; raises no event.
        /// </summary>
        public void SetValues(double low, double high)
        {
            _low = Clamp(Math.Min(low, high));
            _high = SingleThumb ? _low : Clamp(Math.Max(low, high));
        }

        private double Clamp(double value) => Math.Max(_min, Math.Min(_max, value));

        /// <summary>
        /// The value under a horizontal position in the view, rounded to a whole step.
        /// </summary>
        private double ValueAt(float x)
        {
            var fraction = Width <= 0 ? 0 : Math.Max(0, Math.Min(1, x / Width));
            return Math.Round(_min + fraction * (_max - _min));
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
                return false;
            var value = ValueAt(e.GetX());
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    // The thumb nearer to the finger is dragged; on a tie the one that can move
                    // toward it.
                    _dragLow = Math.Abs(value - _low) < Math.Abs(value - _high) || (value < _low);
                    _changed = false;
                    Move(value);
                    return true;
                case MotionEventActions.Move:
                    Move(value);
                    return true;
                case MotionEventActions.Up:
                    Move(value);
                    if (_changed)
                        ValueChanged?.Invoke(_low, _high);
                    return true;
            }
            return base.OnTouchEvent(e);
        }

        private void Move(double value)
        {
            var low = _low;
            var high = _high;
            if (SingleThumb)
                low = high = value;
            else if (_dragLow)
                low = Math.Min(value, _high);
            else
                high = Math.Max(value, _low);
            if (low == _low && high == _high)
                return;
            _low = low;
            _high = high;
            _changed = true;
            Invalidate();
        }
    }
}
