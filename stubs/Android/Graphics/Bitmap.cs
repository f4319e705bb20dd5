// Stand-in for Android.Graphics.Bitmap: an image.
namespace Android.Graphics
{
    /// <summary>An image.</summary>
    public sealed partial class Bitmap : Java.Lang.Object
    {
    }
}
