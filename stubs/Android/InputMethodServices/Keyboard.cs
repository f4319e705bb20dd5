// Stand-in for Android.InputMethodServices.Keyboard: an on-screen keyboard layout.
namespace Android.InputMethodServices
{
    /// <summary>An on-screen keyboard layout.</summary>
    public partial class Keyboard : Java.Lang.Object
    {
    }
}
