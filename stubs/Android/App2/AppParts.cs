// Stand-in for the Android parts only the app's own files name: namespaces the app imports without using a type of them.
namespace Android.Gestures
{
    /// <summary>A drawn gesture.</summary>
    public partial class Gesture : Java.Lang.Object
    {
    }
}

namespace Android.Preferences
{
    /// <summary>Preferences of the platform (the app uses the support library's).</summary>
    public partial class PreferenceManager : Java.Lang.Object
    {
    }
}
