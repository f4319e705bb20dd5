// Stand-in for Android.Support.V4.App.Fragment: a part of an activity with its own lifecycle.
using System;
using Android.OS;

namespace Android.Support.V4.App
{
    /// <summary>A part of an activity's screen.</summary>
    public partial class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}
