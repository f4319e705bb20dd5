/*
 * Defines a keyboard button subclass that adds no behavior of its own; each of its three
 * constructors only forwards to KeyboardTextButton.
 */
using System;
using Android.Content;
using Android.Util;

namespace Jalbetor.UI.Controls
{
    public class SensorKeyboardButton : KeyboardTextButton
    {
        /// <summary>
        /// The Android runtime calls this to wrap an existing Java-side instance.
        /// </summary>
        protected SensorKeyboardButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        public SensorKeyboardButton(Context context) : base(context)
        {
        }

        /// <summary>
        /// Layout inflation from XML uses this overload.
        /// </summary>
        public SensorKeyboardButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

    }
}
