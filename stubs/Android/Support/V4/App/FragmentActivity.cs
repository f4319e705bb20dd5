// Stand-in for Android.Support.V4.App.FragmentActivity: an activity that can host support fragments.
using System;

namespace Android.Support.V4.App
{
    /// <summary>An activity hosting support fragments.</summary>
    public partial class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity()
        {
        }

        protected FragmentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
