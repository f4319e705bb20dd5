/*
 * Image view that reports a checked state to its drawables. Checked keeps a private flag, and each
 * change calls RefreshDrawableState. OnCreateDrawableState then appends the checked state when the
 * flag is set, so a selector image or background can switch appearance. Toggle inverts the flag
 * through that same setter.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace CoreLibrary.Controls
{
    public class CheckedImageView : ImageView, ICheckable
    {
        private static readonly int[] CheckedStateSet = {Android.Resource.Attribute.StateChecked};

        private bool _checked;

        public CheckedImageView(Context context) : base(context)
        {
        }

        public CheckedImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CheckedImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CheckedImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public override int[] OnCreateDrawableState(int extraSpace)
        {
            // Reserves one more slot than requested so the merged checked state fits.
            var drawableState = base.OnCreateDrawableState(extraSpace + 1);

            if (Checked)
            {
                MergeDrawableStates(drawableState, CheckedStateSet);
            }

            return drawableState;
        }

        #region ICheckable Support

        public bool Checked
        {
            get => _checked;
            set
            {
                // Skips the drawable-state refresh when the value does not change.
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
