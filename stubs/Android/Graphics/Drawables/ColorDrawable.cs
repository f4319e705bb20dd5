// Stand-in for Android.Graphics.Drawables.ColorDrawable and BitmapDrawable: a colour or a bitmap drawn within the bounds.
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    /// <summary>Fills its bounds with a colour.</summary>
    public partial class ColorDrawable : Drawable
    {
        private int _alpha = 255;

        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color) => Color = color;

        public Color Color { get; set; }

        public override int Opacity => Color.A == 255 && _alpha == 255 ? (int) Format.Opaque : Color.A == 0 ? (int) Format.Transparent : (int) Format.Translucent;

        public override void Draw(Canvas canvas)
        {
            var c = Color;
            c.A = (byte) (c.A * _alpha / 255);
            canvas.DrawRect(Bounds, new Paint { Color = c });
        }

        public override void SetAlpha(int alpha) => _alpha = alpha;

        /// <summary>
        /// The filter is ignored here; Android's ColorDrawable applies it when drawing.
        /// </summary>
        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }

    /// <summary>Draws a bitmap scaled to its bounds.</summary>
    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }

        public override int Opacity => (int) Format.Translucent;

        public override void Draw(Canvas canvas) => canvas.DrawBitmap(Bitmap, null, Bounds, null);

        /// <summary>
        /// Alpha is ignored here, as is the colour filter; Android's BitmapDrawable applies both.
        /// </summary>
        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }
}
