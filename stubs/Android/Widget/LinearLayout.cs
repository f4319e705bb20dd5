// Stand-in for Android.Widget.LinearLayout: a group that lines its children up in a row or column; weighted children share the room left.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>Direction of a linear layout.</summary>
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    /// <summary>Where a linear layout draws dividers.</summary>
    [Flags]
    public enum ShowDividers
    {
        None = 0,
        Beginning = 1,
        Middle = 2,
        End = 4
    }

    /// <summary>a group that lines its children up in a row or column.</summary>
    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (AttributeValues.Get(attrs, "orientation") == "vertical") Orientation = Orientation.Vertical;
        }

        protected LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Row (Horizontal, the default) or column.</summary>
        public Orientation Orientation { get; set; }

        /// <summary>Where dividers are drawn.</summary>
        public ShowDividers ShowDividers { get; set; }

        /// <summary>The divider drawable.</summary>
        public Drawable DividerDrawable { get; private set; }

        public void SetDividerDrawable(Drawable divider) => DividerDrawable = divider;

        /// <summary>How children are placed in the box.</summary>
        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        /// <summary>The sum of weights (0: the children's sum).</summary>
        public float WeightSum { get; set; }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Horizontal ? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent) : new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams(width, height);

        /// <summary>A weighted child along the orientation takes its size plus its share of the room the other visible children leave.</summary>
        internal override int? ChildSize(View child, bool width)
        {
            if (!(child.LayoutParameters is LayoutParams lp) || lp.Weight <= 0 || width != (Orientation == Orientation.Horizontal)) return null;
            float total = 0;
            var used = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var other = GetChildAt(i);
                if (other.Visibility == ViewStates.Gone) continue;
                var olp = other.LayoutParameters as LayoutParams;
                if (olp != null && olp.Weight > 0)
                {
                    total += olp.Weight;
                    used += Math.Max(0, width ? olp.Width : olp.Height);
                }
                else
                {
                    used += width ? other.Width : other.Height;
                }
            }
            if (WeightSum > 0) total = WeightSum;
            var room = Math.Max(0, (width ? Width : Height) - used);
            return Math.Max(0, width ? lp.Width : lp.Height) + (int) (room * lp.Weight / total);
        }

        /// <summary>Along the orientation a child comes after the visible children before it.</summary>
        internal override int ChildOffset(View child, bool left) =>
            base.ChildOffset(child, left) + (left == (Orientation == Orientation.Horizontal) ? StackOffset(child, left) : 0);

        /// <summary>Layout params with a weight and a gravity.</summary>
        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height) => Weight = weight;

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams lp)
                {
                    Weight = lp.Weight;
                    Gravity = lp.Gravity;
                }
            }

            /// <summary>The child's share of the room left.</summary>
            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; } = (GravityFlags) (-1);
        }
    }
}
