// Stand-in for Android.Widget.GridLayout: a group that puts its children in rows of ColumnCount cells.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>a group that puts its children in a grid.</summary>
    public partial class GridLayout : ViewGroup
    {
        public GridLayout(Context context) : base(context)
        {
        }

        public GridLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public GridLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            var columns = AttributeValues.Get(attrs, "columnCount");
            if (columns != null) ColumnCount = int.Parse(columns);
            var rows = AttributeValues.Get(attrs, "rowCount");
            if (rows != null) RowCount = int.Parse(rows);
        }

        protected GridLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Cells in a row (Undefined: one row).</summary>
        public int ColumnCount { get; set; } = Undefined;

        public int RowCount { get; set; } = Undefined;

        public const int Undefined = int.MinValue;

        public Orientation Orientation { get; set; }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams();

        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams { Width = width, Height = height };

        /// <summary>Layout params of a grid cell (wrap_content by default).</summary>
        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams() : base(WrapContent, WrapContent)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public GravityFlags Gravity { get; private set; }

            public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        }
    }
}
