// Stand-in for Android.Locations.LocationManager: the location service.
namespace Android.Locations
{
    /// <summary>The location service.</summary>
    public partial class LocationManager : Java.Lang.Object
    {
    }
}
