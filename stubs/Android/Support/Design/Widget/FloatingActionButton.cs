// Stand-in for Android.Support.Design.Widget.FloatingActionButton: a round image button over the content.
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    /// <summary>A floating action button.</summary>
    public partial class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }

        /// <summary>
        /// In this stub the attributes go only to ImageButton, unlike the support library, which
        /// also reads its own, such as fabSize.
        /// </summary>
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FloatingActionButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected FloatingActionButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Shows the button.</summary>
        public void Show() => Visibility = ViewStates.Visible;

        /// <summary>Hides the button.</summary>
        public void Hide() => Visibility = ViewStates.Gone;
    }
}
