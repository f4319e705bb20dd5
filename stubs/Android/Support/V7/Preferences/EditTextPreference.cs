// Stand-in for Android.Support.V7.Preferences.DialogPreference and EditTextPreference: a text setting stored under its key.
using System;
using Android.Content;
using Android.Util;

namespace Android.Support.V7.Preferences
{
    /// <summary>A preference edited in a dialog.</summary>
    public abstract partial class DialogPreference : Preference
    {
        protected DialogPreference(Context context) : base(context)
        {
        }

        protected DialogPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected DialogPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected DialogPreference(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected DialogPreference(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    /// <summary>A text setting.</summary>
    public partial class EditTextPreference : DialogPreference
    {
        private string _text;

        public EditTextPreference(Context context) : base(context)
        {
        }

        public EditTextPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditTextPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public EditTextPreference(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public EditTextPreference(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The text; setting it stores it under the key.</summary>
        public virtual string Text
        {
            get => _text;
            set
            {
                // Android's setter also notifies dependent preferences, and Android loads the
                // stored text on attach; here _text is only ever set by this setter.
                _text = value;
                PersistString(value);
            }
        }
    }
}
