/*
 * ViewPager whose paging can be switched off. When DisableSwipe is true, touch interception, touch
 * handling, horizontal scroll queries and key paging all return false without reaching the base
 * pager. The flag can come from the disableSwipe layout attribute or be set in code.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace CoreLibrary.Controls
{
    public class DisablableViewPager : Android.Support.V4.View.ViewPager
    {
        public DisablableViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public DisablableViewPager(Context context) : base(context)
        {
        }

        public DisablableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Only this constructor reads the disableSwipe attribute. The other constructors leave
            // the flag false.
            var a = context.Theme.ObtainStyledAttributes(
                attrs,
                Resource.Styleable.ViewPager,
                0,
                0);
            try
            {
                DisableSwipe = a.GetBoolean(Resource.Styleable.ViewPager_disableSwipe, false);
            }
            finally
            {
                // Recycling in finally returns the typed array even if reading the attribute
                // throws.
                a.Recycle();
            }
        }

        public bool DisableSwipe { get; set; }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // The short-circuit means the base is not consulted at all while swiping is disabled,
            // so the pager never takes a drag from its children.
            return !DisableSwipe && base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return !DisableSwipe && base.OnTouchEvent(e);
        }

        public override bool CanScrollHorizontally(int direction)
        {
            return !DisableSwipe && base.CanScrollHorizontally(direction);
        }

        /// <summary>
        /// Also blocks paging driven by keyboard keys.
        /// </summary>
        public override bool ExecuteKeyEvent(KeyEvent @event)
        {
            return !DisableSwipe && base.ExecuteKeyEvent(@event);
        }
    }
}
