// Stand-in for Android.Views.InputMethods: the soft keyboard service; there is no soft keyboard here.
namespace Android.Views.InputMethods
{
    /// <summary>The soft keyboard service (imported by the app; no member is called).</summary>
    public partial class InputMethodManager : Java.Lang.Object
    {
    }
}
