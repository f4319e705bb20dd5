// Stand-in for Android.Support.V4.Graphics.Drawable.DrawableCompat: tints kept on the drawable.
namespace Android.Support.V4.Graphics.Drawable
{
    public partial class DrawableCompat : Java.Lang.Object
    {
        /// <summary>The drawable itself, ready to take a tint.</summary>
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;

        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint)
        {
            if (drawable != null) drawable.Tint = tint;
        }
    }
}
