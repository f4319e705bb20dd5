// Stand-in for Android.Support.V4.App.ActivityCompat: permission requests, which the host grants.
using Android.Content.PM;
using Android.OS;

namespace Android.Support.V4.App
{
    /// <summary>Activity helpers.</summary>
    public partial class ActivityCompat : Java.Lang.Object
    {
        /// <summary>Whether to explain a permission first; never here.</summary>
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;

        /// <summary>Grants the permissions; the answer comes to OnRequestPermissionsResult on the main thread.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            var results = new Permission[permissions.Length];
            new Handler(Looper.MainLooper).Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}
