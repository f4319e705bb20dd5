/*
 * Drawable that draws the Rect region of one bitmap, stretched to fill its own Bounds. It reports
 * itself as always opaque, and disposing the drawable also disposes the bitmap it was given.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace CoreLibrary.Classes
{
    public class BitmapRectDrawable : Drawable
    {
        public BitmapRectDrawable(Bitmap bitmap, Rect rect)
        {
            Bitmap = bitmap;
            Rect = rect;
        }

        public Bitmap Bitmap { get; protected set; }

        public Rect Rect { get; set; }

        public override int Opacity { get; } = (int) Format.Opaque;

        public override void Draw(Canvas canvas)
        {
            if (Bitmap != null)
            {
                // A null Rect draws the whole bitmap. No paint is passed, so the bitmap is drawn
                // with default filtering and alpha.
                canvas.DrawBitmap(Bitmap, Rect, Bounds, null);
            }
        }

        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }

        protected override void Dispose(bool disposing)
        {
            Bitmap?.Dispose();
            base.Dispose(disposing);
        }
    }
}
