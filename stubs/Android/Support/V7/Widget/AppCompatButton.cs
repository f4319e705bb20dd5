// Stand-in for Android.Support.V7.Widget.AppCompatButton: the support button.
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    /// <summary>The support library's button.</summary>
    public partial class AppCompatButton : Button
    {
        /// <summary>
        /// Adds nothing to Button; the support class also applies background tinting.
        /// </summary>
        public AppCompatButton(Context context) : base(context)
        {
        }

        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
