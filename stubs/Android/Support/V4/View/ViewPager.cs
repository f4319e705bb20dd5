// Stand-in for Android.Support.V4.View.ViewPager: a group that pages through its children.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    /// <summary>A group that pages through its children.</summary>
    public partial class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Arrow and tab keys page; no pages are laid out here, so nothing moves.</summary>
        public virtual bool ExecuteKeyEvent(KeyEvent @event) => false;
    }
}
