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
