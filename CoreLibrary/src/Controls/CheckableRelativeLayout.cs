/*
 * Gives RelativeLayout checked behaviour that mirrors the other checkable controls. Setting
 * Checked to a new value stores it and calls RefreshDrawableState. That makes
 * OnCreateDrawableState run again, and it appends the checked state while the flag is true. Toggle
 * inverts the current value through the setter, so it also refreshes.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace CoreLibrary.Controls
{
    public class CheckableRelativeLayout : RelativeLayout, ICheckable
    {
        private static readonly int[] CHECKED_STATE_SET = {Android.Resource.Attribute.StateChecked};

        private bool _checked;

        public CheckableRelativeLayout(Context context) : base(context)
        {
        }

        public CheckableRelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CheckableRelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        public CheckableRelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs,
            defStyle)
        {
        }

        protected override int[] OnCreateDrawableState(int extraSpace)
        {
            // The extra slot reserved here is where the checked state is merged. Without it, the
            // merge would have no room in the array.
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
                // Assigning the same value does nothing, so no refresh is triggered.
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
