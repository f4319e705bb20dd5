// Stand-in for Android.Graphics.ColorFilter and Format: a colour filter and pixel formats.
namespace Android.Graphics
{
    /// <summary>Changes the colours drawn.</summary>
    public partial class ColorFilter : Java.Lang.Object
    {
    }

    /// <summary>Pixel formats (opacity of a drawable).</summary>
    public enum Format
    {
        Unknown = 0,
        Translucent = -3,
        Transparent = -2,
        Opaque = -1
    }
}
