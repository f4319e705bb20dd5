// Stand-in for Android.Content.PM enums: permission results and screen orientations.
namespace Android.Content.PM
{
    /// <summary>Whether a permission is granted.</summary>
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    /// <summary>Requested screen orientation of an activity.</summary>
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        SensorLandscape = 6,
        SensorPortrait = 7
    }
}
