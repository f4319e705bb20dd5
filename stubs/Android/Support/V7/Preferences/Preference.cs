// Stand-in for Android.Support.V7.Preferences.Preference: a settings entry with key, title, summary and change event, stored in the default preferences.
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Java.Lang;

namespace Android.Support.V7.Preferences
{
    /// <summary>One settings entry.</summary>
    public partial class Preference : Java.Lang.Object
    {
        private ICharSequence _summary;

        public Preference(Context context) => Context = context;

        /// <summary>Reads key, title and summary from the attributes.</summary>
        public Preference(Context context, IAttributeSet attrs) : this(context)
        {
            for (var i = 0; attrs != null && i < attrs.AttributeCount; i++)
            {
                var name = attrs.GetAttributeName(i);
                var value = context.Resources.Resolve(attrs.GetAttributeValue(i));
                switch (name.Substring(name.IndexOf(':') + 1))
                {
                    case "key": Key = value; break;
                    case "title": Title = value; break;
                    case "summary": _summary = new Java.Lang.String(value); break;
                }
            }
        }

        public Preference(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public Preference(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected Preference(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; }

        /// <summary>The key the value is stored under.</summary>
        public string Key { get; set; }

        public string Title { get; set; }

        /// <summary>The summary text.</summary>
        public virtual ICharSequence SummaryFormatted
        {
            get => _summary;
            set => _summary = value;
        }

        /// <summary>The summary as a string.</summary>
        public string Summary
        {
            get => SummaryFormatted?.ToString();
            set => SummaryFormatted = value == null ? null : new Java.Lang.String(value);
        }

        /// <summary>Raised before a new value is stored.</summary>
        public event EventHandler<PreferenceChangeEventArgs> PreferenceChange;

        /// <summary>Raises PreferenceChange; whether the value may be stored.</summary>
        public bool CallChangeListener(Java.Lang.Object newValue)
        {
            var args = new PreferenceChangeEventArgs(true, this, newValue);
            PreferenceChange?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>Stores a string under the key.</summary>
        protected bool PersistString(string value)
        {
            if (Key == null) return false;
            PreferenceManager.GetDefaultSharedPreferences(Context).Edit().PutString(Key, value).Apply();
            return true;
        }

        /// <summary>Arguments of PreferenceChange.</summary>
        public partial class PreferenceChangeEventArgs : EventArgs
        {
            public PreferenceChangeEventArgs(bool handled, Preference preference, Java.Lang.Object newValue)
            {
                Handled = handled;
                Preference = preference;
                NewValue = newValue;
            }

            /// <summary>Whether the new value is stored (true unless a handler says no).</summary>
            public bool Handled { get; set; }

            public Preference Preference { get; }

            public Java.Lang.Object NewValue { get; }
        }

        /// <summary>Saved state of a preference.</summary>
        public partial class BaseSavedState : Android.Views.AbsSavedState
        {
            public BaseSavedState(IParcelable superState) : base(superState)
            {
            }

            public BaseSavedState(Parcel source) : base(source)
            {
            }
        }
    }
}
