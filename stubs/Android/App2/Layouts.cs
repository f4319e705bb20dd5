// Stand-in for the layout widgets' parts that the app uses: LinearLayout and RelativeLayout params, ScrollView, GridLayout.
using System.Collections.Generic;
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

    /// <summary>Where a linear layout shows its divider.</summary>
    [System.Flags]
    public enum ShowDividers
    {
        None = 0,
        Beginning = 1,
        Middle = 2,
        End = 4
    }

    /// <summary>Rules that place a child of a relative layout.</summary>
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
        CenterVertical = 15
    }

    public partial class LinearLayout
    {
        public Orientation Orientation { get; set; }

        public ShowDividers ShowDividers { get; set; }

        public Drawable DividerDrawable { get; private set; }

        public GravityFlags Gravity { get; private set; }

        public void SetDividerDrawable(Drawable divider) => DividerDrawable = divider;

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        /// <summary>Layout params of a linear layout's child: size, margins and weight.</summary>
        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height) => Weight = weight;

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; }
        }
    }

    public partial class RelativeLayout
    {
        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        /// <summary>Layout params of a relative layout's child: size, margins and placement rules.</summary>
        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            /// <summary>Layout attribute names and their rules.</summary>
            internal static readonly Dictionary<string, LayoutRules> RuleNames = new Dictionary<string, LayoutRules>
            {
                ["layout_toLeftOf"] = LayoutRules.LeftOf, ["layout_toRightOf"] = LayoutRules.RightOf, ["layout_above"] = LayoutRules.Above,
                ["layout_below"] = LayoutRules.Below, ["layout_alignLeft"] = LayoutRules.AlignLeft, ["layout_alignTop"] = LayoutRules.AlignTop,
                ["layout_alignRight"] = LayoutRules.AlignRight, ["layout_alignBottom"] = LayoutRules.AlignBottom,
                ["layout_alignParentLeft"] = LayoutRules.AlignParentLeft, ["layout_alignParentTop"] = LayoutRules.AlignParentTop,
                ["layout_alignParentRight"] = LayoutRules.AlignParentRight, ["layout_alignParentBottom"] = LayoutRules.AlignParentBottom,
                ["layout_centerInParent"] = LayoutRules.CenterInParent, ["layout_centerHorizontal"] = LayoutRules.CenterHorizontal,
                ["layout_centerVertical"] = LayoutRules.CenterVertical,
            };

            private readonly int[] _rules = new int[16];

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            /// <summary>A rule that needs no sibling (true).</summary>
            public void AddRule(LayoutRules verb) => _rules[(int) verb] = -1;

            /// <summary>A rule relative to the sibling with this id.</summary>
            public void AddRule(LayoutRules verb, int subject) => _rules[(int) verb] = subject;

            public void RemoveRule(LayoutRules verb) => _rules[(int) verb] = 0;

            /// <summary>The rules by LayoutRules index: 0 none, -1 true, else the sibling's id.</summary>
            public int[] GetRules() => (int[]) _rules.Clone();
        }
    }

    /// <summary>A layout that scrolls its one child.</summary>
    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>A layout of children in a grid.</summary>
    public partial class GridLayout : ViewGroup
    {
        public GridLayout(Context context) : base(context)
        {
        }

        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ColumnCount { get; set; }

        /// <summary>Layout params of a grid child.</summary>
        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams() : base(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
            }
        }
    }
}
