// Stand-in for Android.Support.V7.Preferences.PreferenceFragmentCompat: a fragment showing a preference screen.
using System;

namespace Android.Support.V7.Preferences
{
    /// <summary>A fragment with a preference screen.</summary>
    public abstract partial class PreferenceFragmentCompat : Android.Support.V4.App.Fragment
    {
        protected PreferenceFragmentCompat()
        {
        }

        protected PreferenceFragmentCompat(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
