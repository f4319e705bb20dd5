// Stand-in for Android.Widget.FrameLayout: a group that stacks its children.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>a group that stacks its children.</summary>
    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams(width, height);

        /// <summary>Layout params with a gravity.</summary>
        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) => Gravity = gravity;

            /// <summary>
            /// Passing a FrameLayout.LayoutParams lands here and leaves Gravity unset, unlike
            /// Android, whose same-type copy constructor keeps the gravity.
            /// </summary>
            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public GravityFlags Gravity { get; set; } = (GravityFlags) (-1);
        }
    }
}
