// Stand-in for Android.Locations.LocationManager: the location service, always on.
using Android.Content;

namespace Android.Locations
{
    public partial class LocationManager : Java.Lang.Object
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() => Android.App.AppHost.SystemServices[Context.LocationService] = c => new LocationManager();

        /// <summary>Whether location is switched on (it is).</summary>
        public bool IsLocationEnabled => true;
    }
}
