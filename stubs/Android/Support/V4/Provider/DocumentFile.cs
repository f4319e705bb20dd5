// Stand-in for Android.Support.V4.Provider: the namespace the report sidebar imports; documents are opened through ContentResolver.
namespace Android.Support.V4.Provider
{
    /// <summary>A document (none is used here).</summary>
    public abstract partial class DocumentFile : Java.Lang.Object
    {
    }
}
