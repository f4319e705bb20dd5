// Stand-in for Android.Graphics.Bitmap: an image of real ARGB pixels; PNG/JPEG files written with StbImageWriteSharp.
using System;
using System.IO;
using StbImageWriteSharp;

namespace Android.Graphics
{
    /// <summary>An image: Width x Height ARGB pixels, row by row.</summary>
    public sealed partial class Bitmap : Java.Lang.Object
    {
        /// <summary>The pixels as ARGB ints, row by row.</summary>
        internal int[] Pixels;

        private Bitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            Width = width;
            Height = height;
            BitmapConfig = config;
            Pixels = new int[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        public bool IsRecycled { get; private set; }

        internal Config BitmapConfig { get; }

        public Config GetConfig() => BitmapConfig;

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);

        /// <summary>A copy of the source's pixels.</summary>
        public static Bitmap CreateBitmap(Bitmap src) => src.Copy(src.BitmapConfig, true);

        /// <summary>The source scaled to the size, nearest pixel or (filter) bilinear.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            src.CheckAlive();
            var dst = new Bitmap(dstWidth, dstHeight, src.BitmapConfig);
            for (var y = 0; y < dstHeight; y++)
            {
                var sy = (y + 0.5f) * src.Height / dstHeight - 0.5f;
                for (var x = 0; x < dstWidth; x++)
                {
                    var sx = (x + 0.5f) * src.Width / dstWidth - 0.5f;
                    dst.Pixels[y * dstWidth + x] = filter ? src.Sample(sx, sy) : src.Pixels[Clamp((int) Math.Round(sy), src.Height) * src.Width + Clamp((int) Math.Round(sx), src.Width)];
                }
            }
            return dst;
        }

        public Bitmap Copy(Config config, bool isMutable)
        {
            CheckAlive();
            // The copy is always mutable, whatever isMutable says; Android returns an immutable
            // bitmap when it is false, and SetPixel on that throws IllegalStateException.
            var copy = new Bitmap(Width, Height, config);
            Array.Copy(Pixels, copy.Pixels, Pixels.Length);
            return copy;
        }

        public int GetPixel(int x, int y)
        {
            CheckAlive();
            return Pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, int color)
        {
            CheckAlive();
            Pixels[Index(x, y)] = color;
        }

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            CheckAlive();
            // Only the first pixel of each row is checked, so a width past the right edge copies
            // on into the next row; Android throws IllegalArgumentException when x + width exceeds
            // Width.
            for (var row = 0; row < height; row++) Array.Copy(Pixels, Index(x, y + row), pixels, offset + row * stride, width);
        }

        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            CheckAlive();
            // As in GetPixels, only each row's start is checked, so an overlong width writes into
            // the next row.
            for (var row = 0; row < height; row++) Array.Copy(pixels, offset + row * stride, Pixels, Index(x, y + row), width);
        }

        public void EraseColor(int color)
        {
            CheckAlive();
            Array.Fill(Pixels, color);
        }

        /// <summary>Writes the image file (PNG, or JPEG at the quality) to the stream.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            CheckAlive();
            var writer = new ImageWriter();
            var rgba = ToRgba();
            if (format == CompressFormat.Jpeg) writer.WriteJpg(rgba, Width, Height, ColorComponents.RedGreenBlueAlpha, stream, quality);
            else writer.WritePng(rgba, Width, Height, ColorComponents.RedGreenBlueAlpha, stream);
            // This always returns true and passes quality on unchecked; Android throws
            // IllegalArgumentException for a quality outside 0 to 100.
            return true;
        }

        /// <summary>Frees the pixels; the bitmap can't be used after.</summary>
        public void Recycle()
        {
            IsRecycled = true;
            Pixels = Array.Empty<int>();
        }

        /// <summary>The pixels as R, G, B, A bytes.</summary>
        internal byte[] ToRgba()
        {
            var rgba = new byte[Pixels.Length * 4];
            for (var i = 0; i < Pixels.Length; i++)
            {
                var p = Pixels[i];
                rgba[i * 4] = (byte) (p >> 16);
                rgba[i * 4 + 1] = (byte) (p >> 8);
                rgba[i * 4 + 2] = (byte) p;
                rgba[i * 4 + 3] = (byte) (p >> 24);
            }
            return rgba;
        }

        /// <summary>A bitmap from R, G, B, A bytes.</summary>
        internal static Bitmap FromRgba(byte[] rgba, int width, int height, Config config)
        {
            var bitmap = new Bitmap(width, height, config ?? Config.Argb8888);
            for (var i = 0; i < bitmap.Pixels.Length; i++)
                bitmap.Pixels[i] = (rgba[i * 4 + 3] << 24) | (rgba[i * 4] << 16) | (rgba[i * 4 + 1] << 8) | rgba[i * 4 + 2];
            return bitmap;
        }

        private int Index(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height) throw new Java.Lang.IllegalArgumentException("x and y must be inside the bitmap");
            return y * Width + x;
        }

        private void CheckAlive()
        {
            if (IsRecycled) throw new Java.Lang.IllegalStateException("Can't use a recycled bitmap");
        }

        private static int Clamp(int v, int size) => v < 0 ? 0 : v >= size ? size - 1 : v;

        private int Sample(float sx, float sy)
        {
            int x0 = Clamp((int) Math.Floor(sx), Width), y0 = Clamp((int) Math.Floor(sy), Height);
            int x1 = Clamp(x0 + 1, Width), y1 = Clamp(y0 + 1, Height);
            float fx = Math.Clamp(sx - x0, 0, 1), fy = Math.Clamp(sy - y0, 0, 1);
            var result = 0;
            for (var shift = 0; shift < 32; shift += 8)
            {
                float Channel(int p) => (p >> shift) & 0xFF;
                var top = Channel(Pixels[y0 * Width + x0]) * (1 - fx) + Channel(Pixels[y0 * Width + x1]) * fx;
                var bottom = Channel(Pixels[y1 * Width + x0]) * (1 - fx) + Channel(Pixels[y1 * Width + x1]) * fx;
                result |= (int) Math.Round(top * (1 - fy) + bottom * fy) << shift;
            }
            return result;
        }

        /// <summary>How pixels are stored (all are kept as ARGB here).</summary>
        public sealed partial class Config : Java.Lang.Object
        {
            /// <summary>
            /// This is the only config here, and pixels are stored as ARGB whatever the config;
            /// Android also offers RGB_565, ALPHA_8 and others.
            /// </summary>
            public static readonly Config Argb8888 = new Config();

            private Config()
            {
            }
        }

        /// <summary>Image file formats.</summary>
        public sealed partial class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Png = new CompressFormat();
            public static readonly CompressFormat Jpeg = new CompressFormat();

            private CompressFormat()
            {
            }
        }
    }
}
