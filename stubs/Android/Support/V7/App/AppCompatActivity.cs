// Stand-in for Android.Support.V7.App.AppCompatActivity: the support activity base.
using System;
using Android.Support.V4.App;

namespace Android.Support.V7.App
{
    /// <summary>The support library's activity.</summary>
    public partial class AppCompatActivity : FragmentActivity
    {
        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
