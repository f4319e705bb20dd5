// Stand-in for Android.Widget.Button and ScrollView: a clickable text view, and a frame whose child may be taller than it.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>A text view that acts as a button (clickable).</summary>
    public partial class Button : TextView
    {
        public Button(Context context) : base(context) => Clickable = true;

        public Button(Context context, IAttributeSet attrs) : base(context, attrs) => Clickable = true;

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) => Clickable = true;

        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) => Clickable = true;

        protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) => Clickable = true;
    }

    /// <summary>A frame whose one child can be taller than the frame; only the scroll offset is kept.</summary>
    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ScrollView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The vertical scroll offset.</summary>
        public int ScrollY { get; private set; }

        public void ScrollTo(int x, int y) => ScrollY = y;

        /// <summary>Takes every touch that reaches it, as a scrolling view does, so the gesture's later events come here.</summary>
        public override bool OnTouchEvent(MotionEvent e) => Enabled;
    }
}
