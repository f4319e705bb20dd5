// Stand-in for Android.Text.Method: key listeners of text fields (imported by the app; no member is called).
namespace Android.Text.Method
{
    /// <summary>Takes the keys of a text field that are numbers.</summary>
    public abstract partial class NumberKeyListener : Java.Lang.Object
    {
    }
}
