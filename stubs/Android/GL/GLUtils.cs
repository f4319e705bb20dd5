// Stand-in for Android's GLUtils: uploads a Bitmap's pixels as an RGBA texture image.
using Android.Graphics;
using OpenTK.Graphics.ES31;

namespace Android.Opengl
{
    public static class GLUtils
    {
        /// <summary>
        /// Uploads the bitmap into the bound texture, first row first, as 8-bit RGBA.
        /// </summary>
        public static void TexImage2D(int target, int level, Bitmap bitmap, int border)
        {
            var width = bitmap.Width;
            var height = bitmap.Height;
            var argb = new int[width * height];
            bitmap.GetPixels(argb, 0, width, 0, 0, width, height);

            var rgba = new byte[argb.Length * 4];
            for (int i = 0; i < argb.Length; i++)
            {
                rgba[4 * i] = (byte)(argb[i] >> 16);
                rgba[4 * i + 1] = (byte)(argb[i] >> 8);
                rgba[4 * i + 2] = (byte)argb[i];
                rgba[4 * i + 3] = (byte)(argb[i] >> 24);
            }

            GL.TexImage2D((TextureTarget)target, level, PixelInternalFormat.Rgba, width, height, border, PixelFormat.Rgba, PixelType.UnsignedByte, rgba);
        }
    }
}
