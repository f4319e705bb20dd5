// Stand-in for Android.Manifest: the permission names the code asks for.
namespace Android
{
    /// <summary>Manifest constants.</summary>
    public sealed partial class Manifest
    {
        /// <summary>Permission names.</summary>
        public sealed partial class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
