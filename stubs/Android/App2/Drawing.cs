// Stand-in for Android.Graphics.Bitmap, BitmapFactory and the canvas calls the app's screenshots and reports make: ARGB pixels in memory, PNG files written and read with plain code, a canvas that fills bitmaps and records what it drew.
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    public sealed partial class Bitmap
    {
        private int[] _pixels;

        private Bitmap(int width, int height, Config config)
        {
            Width = width;
            Height = height;
            BitmapConfig = config;
            _pixels = new int[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        public Config BitmapConfig { get; }

        public bool IsRecycled { get; private set; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);

        public static Bitmap CreateBitmap(Bitmap src) => CreateBitmap(src, 0, 0, src.Width, src.Height);

        public static Bitmap CreateBitmap(Bitmap src, int x, int y, int width, int height)
        {
            var bitmap = new Bitmap(width, height, src.BitmapConfig);
            for (var row = 0; row < height; row++) Array.Copy(src._pixels, (y + row) * src.Width + x, bitmap._pixels, row * width, width);
            return bitmap;
        }

        /// <summary>A copy resized by nearest pixels.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var bitmap = new Bitmap(dstWidth, dstHeight, src.BitmapConfig);
            for (var y = 0; y < dstHeight; y++)
            for (var x = 0; x < dstWidth; x++)
                bitmap._pixels[y * dstWidth + x] = src._pixels[y * src.Height / dstHeight * src.Width + x * src.Width / dstWidth];
            return bitmap;
        }

        public int GetPixel(int x, int y) => _pixels[y * Width + x];

        public void SetPixel(int x, int y, int color) => _pixels[y * Width + x] = color;

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (var row = 0; row < height; row++) Array.Copy(_pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
        }

        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (var row = 0; row < height; row++) Array.Copy(pixels, offset + row * stride, _pixels, (y + row) * Width + x, width);
        }

        public void EraseColor(int color) => Array.Fill(_pixels, color);

        public void EraseColor(Color color) => EraseColor(color.ToArgb());

        internal void Fill(RectF rect, Color color)
        {
            int left = Math.Max(0, (int) rect.Left), top = Math.Max(0, (int) rect.Top);
            int right = Math.Min(Width, (int) rect.Right), bottom = Math.Min(Height, (int) rect.Bottom);
            for (var y = top; y < bottom; y++)
            for (var x = left; x < right; x++)
                _pixels[y * Width + x] = color.ToArgb();
        }

        internal void Draw(Bitmap src, RectF dst)
        {
            var scaled = CreateScaledBitmap(src, Math.Max(1, (int) dst.Width()), Math.Max(1, (int) dst.Height()), false);
            for (var y = 0; y < scaled.Height; y++)
            for (var x = 0; x < scaled.Width; x++)
            {
                int tx = (int) dst.Left + x, ty = (int) dst.Top + y;
                if (tx >= 0 && ty >= 0 && tx < Width && ty < Height) _pixels[ty * Width + tx] = scaled._pixels[y * scaled.Width + x];
            }
        }

        public void Recycle()
        {
            IsRecycled = true;
            _pixels = new int[Width * Height];
        }

        /// <summary>Writes the image as PNG (any format asked for is written as PNG).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            Png.Write(stream, Width, Height, _pixels);
            return true;
        }

        internal static Bitmap FromPixels(int width, int height, int[] pixels)
        {
            var bitmap = new Bitmap(width, height, Config.Argb8888);
            bitmap._pixels = pixels;
            return bitmap;
        }

        /// <summary>Pixel formats.</summary>
        public sealed partial class Config : Java.Lang.Object
        {
            private Config()
            {
            }

            public static readonly Config Argb8888 = new Config();
            public static readonly Config Rgb565 = new Config();
        }

        /// <summary>Image file formats.</summary>
        public sealed partial class CompressFormat : Java.Lang.Object
        {
            private CompressFormat()
            {
            }

            public static readonly CompressFormat Png = new CompressFormat();
            public static readonly CompressFormat Jpeg = new CompressFormat();
        }
    }

    /// <summary>Reads images from files.</summary>
    public static partial class BitmapFactory
    {
        /// <summary>Decoding settings.</summary>
        public partial class Options : Java.Lang.Object
        {
            public Bitmap.Config InPreferredConfig { get; set; }

            public bool InScaled { get; set; } = true;
        }

        /// <summary>The image of a PNG file, or null when it can't be read.</summary>
        public static Bitmap DecodeFile(string pathName, Options opts = null)
        {
            try
            {
                using (var stream = File.OpenRead(pathName)) return DecodeStream(stream);
            }
            catch (IOException)
            {
                return null;
            }
        }

        public static Bitmap DecodeStream(Stream stream) => Png.Read(stream);

        public static Bitmap DecodeFileDescriptor(Java.IO.FileDescriptor fd) => DecodeFile(fd.Path);

        /// <summary>The image of a drawable or raw resource; drawables are blank placeholders.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts = null) => Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
    }

    /// <summary>PNG files of 8-bit grey, RGB or RGBA pixels, not interlaced.</summary>
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static void Write(Stream stream, int width, int height, int[] pixels)
        {
            stream.Write(Signature, 0, 8);
            var header = new byte[13];
            PutInt(header, 0, width);
            PutInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(stream, "IHDR", header);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 4];
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        var p = pixels[y * width + x];
                        row[1 + x * 4] = (byte) (p >> 16);
                        row[2 + x * 4] = (byte) (p >> 8);
                        row[3 + x * 4] = (byte) p;
                        row[4 + x * 4] = (byte) (p >> 24);
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            Chunk(stream, "IDAT", raw.ToArray());
            Chunk(stream, "IEND", new byte[0]);
        }

        public static Bitmap Read(Stream stream)
        {
            var reader = new BinaryReader(stream);
            if (reader.ReadBytes(8).AsSpan().SequenceEqual(Signature) == false) return null;
            int width = 0, height = 0, colorType = 0;
            var data = new MemoryStream();
            while (true)
            {
                var length = GetInt(reader.ReadBytes(4), 0);
                var type = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(4));
                var body = reader.ReadBytes(length);
                reader.ReadBytes(4);
                if (type == "IHDR")
                {
                    width = GetInt(body, 0);
                    height = GetInt(body, 4);
                    colorType = body[9];
                    if (body[8] != 8 || body[12] != 0 || (colorType != 0 && colorType != 2 && colorType != 4 && colorType != 6)) return null;
                }
                else if (type == "IDAT") data.Write(body, 0, body.Length);
                else if (type == "IEND") break;
            }
            var channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : 4;
            var stride = width * channels;
            var raw = new MemoryStream();
            data.Position = 0;
            using (var z = new ZLibStream(data, CompressionMode.Decompress)) z.CopyTo(raw);
            var bytes = raw.ToArray();
            var pixels = new int[width * height];
            var prev = new byte[stride];
            var cur = new byte[stride];
            for (var y = 0; y < height; y++)
            {
                var filter = bytes[y * (stride + 1)];
                Array.Copy(bytes, y * (stride + 1) + 1, cur, 0, stride);
                for (var i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    switch (filter)
                    {
                        case 1: cur[i] += (byte) a; break;
                        case 2: cur[i] += (byte) b; break;
                        case 3: cur[i] += (byte) ((a + b) / 2); break;
                        case 4:
                            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                            cur[i] += (byte) (pa <= pb && pa <= pc ? a : pb <= pc ? b : c);
                            break;
                    }
                }
                for (var x = 0; x < width; x++)
                {
                    int o = x * channels, r, g, bl, al = 255;
                    if (channels <= 2) r = g = bl = cur[o];
                    else
                    {
                        r = cur[o];
                        g = cur[o + 1];
                        bl = cur[o + 2];
                    }
                    if (channels == 2) al = cur[o + 1];
                    if (channels == 4) al = cur[o + 3];
                    pixels[y * width + x] = al << 24 | r << 16 | g << 8 | bl;
                }
                (prev, cur) = (cur, prev);
            }
            return Bitmap.FromPixels(width, height, pixels);
        }

        private static void Chunk(Stream stream, string type, byte[] body)
        {
            var head = new byte[8];
            PutInt(head, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            stream.Write(head, 0, 8);
            stream.Write(body, 0, body.Length);
            var crc = Crc(Crc(0xFFFFFFFF, head, 4, 4), body, 0, body.Length) ^ 0xFFFFFFFF;
            var tail = new byte[4];
            PutInt(tail, 0, (int) crc);
            stream.Write(tail, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data, int offset, int count)
        {
            for (var i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }

        private static void PutInt(byte[] b, int o, int v)
        {
            b[o] = (byte) (v >> 24);
            b[o + 1] = (byte) (v >> 16);
            b[o + 2] = (byte) (v >> 8);
            b[o + 3] = (byte) v;
        }

        private static int GetInt(byte[] b, int o) => b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3];
    }
}

namespace Java.IO
{
    /// <summary>An open file, by its path.</summary>
    public sealed partial class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path) => Path = path;

        internal string Path { get; }
    }
}

namespace Android.OS
{
    /// <summary>An open file handed over by a content resolver.</summary>
    public partial class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(string path) => FileDescriptor = new Java.IO.FileDescriptor(path);

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public void Close()
        {
        }
    }
}

namespace Android.Graphics
{
    public partial class Canvas
    {
        private float _dx, _dy;
        private readonly int _width, _height;

        /// <summary>A canvas drawing into a bitmap.</summary>
        public Canvas(Bitmap bitmap) => Bitmap = bitmap;

        internal Canvas(int width, int height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>The bitmap drawn into, or null.</summary>
        public Bitmap Bitmap { get; private set; }

        public int Width => Bitmap?.Width ?? _width;

        public int Height => Bitmap?.Height ?? _height;

        /// <summary>The rectangles, bitmaps and laid-out texts drawn, in canvas coordinates.</summary>
        public System.Collections.Generic.List<DrawOp> Ops { get; } = new System.Collections.Generic.List<DrawOp>();

        /// <summary>One recorded drawing call.</summary>
        public sealed class DrawOp
        {
            public string Kind;
            public RectF Rect;
            public string Text;
            public Bitmap Bitmap;
            public Color Color;
            public bool Stroke;
            public bool Bold;
            public float TextSize;
        }

        public void Translate(float dx, float dy)
        {
            _dx += dx;
            _dy += dy;
        }

        /// <summary>Goes back to no translation (Save keeps only the clip).</summary>
        public void Restore()
        {
            _dx = 0;
            _dy = 0;
        }

        /// <summary>A filled (or outlined) rectangle: filled into the bitmap, and recorded.</summary>
        public void DrawRect(Rect r, Paint paint)
        {
            var rect = new RectF(r.Left + _dx, r.Top + _dy, r.Right + _dx, r.Bottom + _dy);
            var stroke = paint.GetStyle() == Paint.Style.Stroke;
            Ops.Add(new DrawOp { Kind = "rect", Rect = rect, Color = paint.Color, Stroke = stroke });
            if (!stroke) Bitmap?.Fill(rect, paint.Color);
        }

        /// <summary>A bitmap at its size: drawn into the bitmap, and recorded.</summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            var rect = new RectF(left + _dx, top + _dy, left + _dx + bitmap.Width, top + _dy + bitmap.Height);
            Ops.Add(new DrawOp { Kind = "bitmap", Rect = rect, Bitmap = Bitmap.CreateBitmap(bitmap) });
            Bitmap?.Draw(bitmap, rect);
        }

        /// <summary>Records a line of laid-out text.</summary>
        internal void RecordText(string text, float x, float y, Paint paint) =>
            Ops.Add(new DrawOp { Kind = "text", Rect = new RectF(x + _dx, y + _dy, x + _dx, y + _dy), Text = text, Color = paint.Color, TextSize = paint.TextSize, Bold = paint.Typeface?.IsBold == true });
    }

    public partial class Typeface
    {
        /// <summary>Whether the face is bold.</summary>
        public bool IsBold { get; private set; }

        public static readonly Typeface Default = new Typeface();
        public static readonly Typeface DefaultBold = new Typeface { IsBold = true };

        public static Typeface DefaultFromStyle(TypefaceStyle style) => (style & TypefaceStyle.Bold) != 0 ? DefaultBold : Default;
    }

    public partial class Paint
    {
        /// <summary>A copy of a paint.</summary>
        public Paint(Paint paint)
        {
            Color = paint.Color;
            StrokeWidth = paint.StrokeWidth;
            TextSize = paint.TextSize;
            TextAlign = paint.TextAlign;
            _style = paint._style;
            _typeface = paint._typeface;
            _pathEffect = paint._pathEffect;
        }

        public Typeface Typeface => _typeface;

        /// <summary>The width of a text: half the text size per character.</summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.5f;
    }
}
