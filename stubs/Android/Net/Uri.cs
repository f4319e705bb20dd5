// Stand-in for Android.Net.Uri: a resource address.
namespace Android.Net
{
    /// <summary>A resource address.</summary>
    public abstract partial class Uri : Java.Lang.Object
    {
    }
}
