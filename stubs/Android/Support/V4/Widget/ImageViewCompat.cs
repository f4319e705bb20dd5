// Stand-in for Android.Support.V4.Widget.ImageViewCompat: sets an image view's tint.
using Android.Content.Res;
using Android.Widget;

namespace Android.Support.V4.Widget
{
    /// <summary>Image view helpers of the support library.</summary>
    public static partial class ImageViewCompat
    {
        /// <summary>Sets the tint of the image view's image.</summary>
        public static void SetImageTintList(ImageView view, ColorStateList tintList) => view.ImageTintList = tintList;
    }
}
