// Stand-in for Android.Support.V7.Widget.AppCompatImageButton: the support image button.
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    /// <summary>The support library's image button.</summary>
    public partial class AppCompatImageButton : ImageButton
    {
        /// <summary>
        /// Adds nothing to ImageButton; the support class also tints its image and background.
        /// </summary>
        public AppCompatImageButton(Context context) : base(context)
        {
        }

        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatImageButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
