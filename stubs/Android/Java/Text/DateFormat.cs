// Stand-in for Java.Text: the namespace the app imports; formatting itself is .NET's.
namespace Java.Text
{
    /// <summary>Formats dates (the app formats with .NET).</summary>
    public abstract partial class DateFormat : Java.Lang.Object
    {
    }
}
