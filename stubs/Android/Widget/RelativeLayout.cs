// Stand-in for Android.Widget.RelativeLayout: a group that places children relative to each other (rules kept in the layout params).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>Rules of a relative layout (Android's verb indices).</summary>
    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignBaseline = 4,
        AlignLeft = 5,
        AlignTop = 6,
        AlignRight = 7,
        AlignBottom = 8,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
        StartOf = 16,
        EndOf = 17,
        AlignStart = 18,
        AlignEnd = 19,
        AlignParentStart = 20,
        AlignParentEnd = 21,
        TrueValue = -1
    }

    /// <summary>a group that places children relative to each other.</summary>
    public partial class RelativeLayout : ViewGroup
    {
        public const int True = -1;

        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected RelativeLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>How children are placed in the box.</summary>
        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams(width, height);

        /// <summary>A child's edges along one axis from its rules (parent edges and siblings, with margins), each null when no rule sets it.</summary>
        private (int? Start, int? End) Edges(View child, bool horizontal)
        {
            if (!(child.LayoutParameters is LayoutParams lp)) return (null, null);
            int? start = null, end = null;
            var size = horizontal ? Width : Height;
            int startMargin = horizontal ? lp.LeftMargin : lp.TopMargin, endMargin = horizontal ? lp.RightMargin : lp.BottomMargin;
            View Sibling(LayoutRules rule)
            {
                var id = lp.GetRule(rule);
                if (id == 0 || id == True) return null;
                for (var i = 0; i < ChildCount; i++)
                {
                    if (GetChildAt(i).Id == id && GetChildAt(i) != child) return GetChildAt(i);
                }
                return null;
            }
            var after = Sibling(horizontal ? LayoutRules.RightOf : LayoutRules.Below);
            var before = Sibling(horizontal ? LayoutRules.LeftOf : LayoutRules.Above);
            var alignStart = Sibling(horizontal ? LayoutRules.AlignLeft : LayoutRules.AlignTop);
            var alignEnd = Sibling(horizontal ? LayoutRules.AlignRight : LayoutRules.AlignBottom);
            if (after != null) start = (horizontal ? after.Right : after.Bottom) + startMargin;
            if (alignStart != null) start = (horizontal ? alignStart.Left : alignStart.Top) + startMargin;
            if (lp.GetRule(horizontal ? LayoutRules.AlignParentLeft : LayoutRules.AlignParentTop) == True) start = startMargin;
            if (before != null) end = (horizontal ? before.Left : before.Top) - endMargin;
            if (alignEnd != null) end = (horizontal ? alignEnd.Right : alignEnd.Bottom) - endMargin;
            if (lp.GetRule(horizontal ? LayoutRules.AlignParentRight : LayoutRules.AlignParentBottom) == True) end = size - endMargin;
            return (start, end);
        }

        /// <summary>A child bounded on both sides by rules, or match_parent, takes the room between its edges.</summary>
        internal override int? ChildSize(View child, bool width)
        {
            var (start, end) = Edges(child, width);
            var lp = child.LayoutParameters as LayoutParams;
            var matchParent = lp != null && (width ? lp.Width : lp.Height) == ViewGroup.LayoutParams.MatchParent;
            if (start == null || end == null)
            {
                if (!matchParent || start == null && end == null) return null;
                start = start ?? (width ? lp.LeftMargin : lp.TopMargin);
                end = end ?? (width ? Width - lp.RightMargin : Height - lp.BottomMargin);
            }
            return Math.Max(0, end.Value - start.Value);
        }

        /// <summary>A child sits at its start edge, else its end edge less its size, else centred or at its margin.</summary>
        internal override int ChildOffset(View child, bool left)
        {
            var (start, end) = Edges(child, left);
            if (start != null) return start.Value;
            var size = left ? child.Width : child.Height;
            if (end != null) return end.Value - size;
            if (child.LayoutParameters is LayoutParams lp
                && (lp.GetRule(LayoutRules.CenterInParent) == True || lp.GetRule(left ? LayoutRules.CenterHorizontal : LayoutRules.CenterVertical) == True))
            {
                return ((left ? Width : Height) - size) / 2;
            }
            return base.ChildOffset(child, left);
        }

        /// <summary>Layout params with placing rules: each verb holds a sibling id, True (-1) or 0 for none.</summary>
        public new partial class LayoutParams : MarginLayoutParams
        {
            private readonly int[] _rules = new int[22];

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams lp) Array.Copy(lp._rules, _rules, _rules.Length);
            }

            public LayoutParams(LayoutParams source) : this((ViewGroup.LayoutParams) source)
            {
            }

            /// <summary>Adds a rule with no sibling (such as AlignParentTop).</summary>
            public void AddRule(LayoutRules verb) => _rules[(int) verb] = True;

            /// <summary>Adds a rule with a sibling id (or True).</summary>
            public void AddRule(LayoutRules verb, int subject) => _rules[(int) verb] = subject;

            public void RemoveRule(LayoutRules verb) => _rules[(int) verb] = 0;

            /// <summary>The rule's value: a sibling id, True, or 0.</summary>
            public int GetRule(LayoutRules verb) => _rules[(int) verb];

            public int[] GetRules() => (int[]) _rules.Clone();
        }
    }
}
