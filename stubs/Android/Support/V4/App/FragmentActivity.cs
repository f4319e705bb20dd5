// Stand-in for Android.Support.V4.App.FragmentActivity: an activity that hosts support fragments.
using System;

namespace Android.Support.V4.App
{
    /// <summary>An activity with a FragmentManager.</summary>
    public partial class FragmentActivity : Android.App.Activity
    {
        private FragmentManager _fragmentManager;

        public FragmentActivity()
        {
        }

        protected FragmentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The manager of this activity's fragments.</summary>
        public FragmentManager SupportFragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));
    }
}
