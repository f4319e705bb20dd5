// Stand-in for Java.Lang.ClassLoader: only passed along (Parcel.ReadValue).
namespace Java.Lang
{
    /// <summary>Loads classes; only passed along here.</summary>
    public partial class ClassLoader : Object
    {
    }
}
