/*
 * Makes a FrameLayout checkable. The flag lives in a private field, and each real change calls
 * RefreshDrawableState. Android then rebuilds the drawable state through OnCreateDrawableState,
 * which adds the checked state so state-list drawables on this view can show it. Toggle flips the
 * flag through the same setter.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace CoreLibrary.Controls
{
    public class CheckableFrameLayout : FrameLayout, ICheckable
    {
        private static readonly int[] CHECKED_STATE_SET = {Android.Resource.Attribute.StateChecked};

        private bool _checked;

        public CheckableFrameLayout(Context context) : base(context)
        {
        }

        public CheckableFrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CheckableFrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CheckableFrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected override int[] OnCreateDrawableState(int extraSpace)
        {
            // Asks the base for one spare slot so that MergeDrawableStates has room for the single
            // checked entry.
            var drawableState = base.OnCreateDrawableState(extraSpace + 1);

            if (Checked)
            {
                MergeDrawableStates(drawableState, CHECKED_STATE_SET);
            }

            return drawableState;
        }

        #region ICheckable Support

        public bool Checked
        {
            get => _checked;
            set
            {
                // Returning early on an unchanged value avoids an extra drawable-state rebuild and
                // redraw.
                if (_checked == value)
                {
                    return;
                }

                _checked = value;
                RefreshDrawableState();
            }
        }

        public void Toggle()
        {
            Checked = !Checked;
        }

        #endregion
    }
}
