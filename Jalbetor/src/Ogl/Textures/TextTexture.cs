/*
 * Turns a string into a 2D texture by drawing it onto an Android bitmap with a Paint and uploading
 * that bitmap. The paint passed to the first upload is kept, so later UpdateFromText(text) calls
 * redraw new text in the same style. CreatePaint builds the default white, anti-aliased style.
 * Each upload resizes the texture to fit the measured text.
 */
using Android.Graphics;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Textures
{
    public class TextTexture : Texture
    {
        /// <summary>
        /// Set by the factory or by the two-argument UpdateFromText, and reused by every later
        /// text-only update.
        /// </summary>
        private Paint _paint;


        public void UpdateFromText(string text, Paint paint)
        {
            _paint = paint;
            UpdateFromText(text);
        }
        
        /// <summary>
        /// Null text is drawn as an empty string. A paint must already be stored from an earlier
        /// call, or DrawText has no paint to measure with.
        /// </summary>
        public void UpdateFromText(string text)
        {
            Bitmap bitmap = DrawText(text ?? "", _paint);
            UpdateFromBitmap(bitmap);
        }
        
        public static TextTexture CreateFromText(
            string text,
            float textSize = 18.0f, bool bold = false,
            TextureWrapMode wrapMode = TextureWrapMode.Repeat,
            TextureMinFilter minFilter = TextureMinFilter.Nearest,
            TextureMagFilter magFilter = TextureMagFilter.Linear)
        {
            return CreateFromText(text, CreatePaint(textSize, bold), wrapMode, minFilter, magFilter);
        }

        public static TextTexture CreateFromText(
            string text,
            Paint paint,
            TextureWrapMode wrapMode = TextureWrapMode.Repeat,
            TextureMinFilter minFilter = TextureMinFilter.Nearest,
            TextureMagFilter magFilter = TextureMagFilter.Linear)
        {
            TextTexture texture = new TextTexture();
            texture.Enable();
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)minFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)magFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)wrapMode);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)wrapMode);
            texture.UpdateFromText(text, paint);
            Disable();
            return texture;
        }

        public static Paint CreatePaint(float textSize, bool bold = false)
        {
            // The text size is clamped to 8–200, so a request for 4 yields 8.
            Paint paint = new Paint()
            {
                TextSize = CoreLibrary.Utils.MathHelper.Clamp(textSize, 8, 200),
                FakeBoldText = bold,
                TextAlign = Paint.Align.Left
            };
            // White opaque glyphs on a transparent background leave the colour to be applied
            // wherever the texture is used.
            paint.SetARGB(255, 255, 255, 255);
            paint.AntiAlias = true;
            paint.Hinting = PaintHinting.On;
            paint.SubpixelText = true;
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Screen));
            return paint;
        }
        

        private static Bitmap DrawText(string text, Paint paint)
        {
            // Leaves a one-pixel margin on each side. For TextSize 18, the bitmap is 20 pixels
            // high with the baseline at 1 + 18 × 0.75 = 14.5.
            int w = (int) (paint.MeasureText(text) + 2);
            int h = (int) (paint.TextSize + 2);
            Bitmap bitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
            // Clears to fully transparent so that only the glyph pixels carry alpha.
            bitmap.EraseColor(0);
            Canvas canvas = new Canvas(bitmap);
            canvas.DrawText(text, 1, 1+paint.TextSize*0.75f, paint);
            return bitmap;
        }

        private static Bitmap DrawText(string text, float textSize = 18.0f, bool bold = false)
        {
            Paint paint = CreatePaint(textSize, bold);
            return DrawText(text, paint);
        }
    }
}
