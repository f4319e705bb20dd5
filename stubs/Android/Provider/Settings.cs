// Stand-in for Android.Provider.Settings: the app may write system settings here.
using Android.Content;

namespace Android.Provider
{
    /// <summary>System settings.</summary>
    public sealed partial class Settings : Java.Lang.Object
    {
        /// <summary>The system settings table.</summary>
        public partial class System : Java.Lang.Object
        {
            /// <summary>Whether the app may change system settings (granted here).</summary>
            public static bool CanWrite(Context context) => true;
        }
    }
}
