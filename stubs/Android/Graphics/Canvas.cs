// Stand-in for Android.Graphics.Canvas: a drawing surface; nothing is drawn here.
namespace Android.Graphics
{
    /// <summary>A drawing surface.</summary>
    public partial class Canvas : Java.Lang.Object
    {
        public Canvas()
        {
        }

        public void DrawColor(Color color)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
        }
    }
}
