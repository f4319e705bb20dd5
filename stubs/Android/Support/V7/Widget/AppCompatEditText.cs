// Stand-in for Android.Support.V7.Widget.AppCompatEditText: the support text field.
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    /// <summary>The support library's text field.</summary>
    public partial class AppCompatEditText : EditText
    {
        /// <summary>
        /// Adds nothing to EditText; the support class also applies background tinting.
        /// </summary>
        public AppCompatEditText(Context context) : base(context)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatEditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
