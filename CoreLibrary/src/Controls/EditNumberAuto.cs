/*
 * Number field whose decimal count follows the app's measurement unit: two decimals for inches,
 * otherwise one.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace CoreLibrary.Controls
{
    public class EditNumberAuto : EditNumber
    {
        public EditNumberAuto(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EditNumberAuto(Context context) : base(context)
        {
        }

        public EditNumberAuto(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Runs after the base constructor, so it overrides any decimals attribute from the
            // layout.
            Decimals = AppSettings.Unit == MeasureUnit.Inch ? 2 : 1;
        }

        public EditNumberAuto(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }
}
