// Stand-in for Android.Support.V4.Content.ContextCompat: permission checks (all permissions are granted).
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.Content
{
    /// <summary>Context helpers.</summary>
    public partial class ContextCompat : Java.Lang.Object
    {
        /// <summary>Whether the app holds a permission: granted.</summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }
}
