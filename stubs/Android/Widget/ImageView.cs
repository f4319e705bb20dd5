// Stand-in for Android.Widget.ImageView: a view that shows an image.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>a view that shows an image.</summary>
    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The view's states followed by extraSpace empty slots.</summary>
        public new virtual int[] OnCreateDrawableState(int extraSpace) => base.OnCreateDrawableState(extraSpace);

        internal override int[] CreateDrawableState(int extraSpace) => OnCreateDrawableState(extraSpace);
    }
}
