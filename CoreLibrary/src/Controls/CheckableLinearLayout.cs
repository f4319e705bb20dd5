/*
 * A LinearLayout that holds a checked flag and reports it as the platform's checked drawable
 * state, so state-based backgrounds can show it. Setting Checked or calling Toggle calls
 * RefreshDrawableState, which leads the framework to call OnCreateDrawableState again.
 */
namespace CoreLibrary.Controls
{
    using Android.Content;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;

    public class CheckableLinearLayout : LinearLayout, ICheckable
    {
        private static readonly int[] CHECKED_STATE_SET = {
            Android.Resource.Attribute.StateChecked
        };

        private bool _checked;

        public CheckableLinearLayout(Context context) : base(context)
        {
        }
        public CheckableLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        public CheckableLinearLayout(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CheckableLinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected override int[] OnCreateDrawableState(int extraSpace)
        {
            // One extra slot is requested so that merging the single checked state fits; without
            // it, MergeDrawableStates would have no room for the entry.
            int[] drawableState = base.OnCreateDrawableState(extraSpace + 1);
            if (Checked)
            {
                View.MergeDrawableStates(drawableState, CHECKED_STATE_SET);
            }
            return drawableState;
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                // An unchanged value returns early, so no needless drawable refresh happens.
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

    }

}
