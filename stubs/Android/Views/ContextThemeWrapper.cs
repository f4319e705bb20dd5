// Stand-in for Android.Views.ContextThemeWrapper: a context wrapper with a theme (the base of Activity).
using System;
using Android.Content;

namespace Android.Views
{
    /// <summary>A context wrapper with its own theme.</summary>
    public partial class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base((Context) null)
        {
        }

        protected ContextThemeWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
