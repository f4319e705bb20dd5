// Stand-in for Android.Graphics.Pdf.PdfDocument and Android.Text.StaticLayout: pages drawn on recording canvases, written as a plain PDF (rectangles, laid-out Helvetica text, images).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using Android.Graphics;

namespace Android.Graphics.Pdf
{
    /// <summary>A PDF of pages drawn on canvases.</summary>
    public partial class PdfDocument : Java.Lang.Object
    {
        private readonly List<Page> _pages = new List<Page>();

        /// <summary>The finished pages.</summary>
        public IReadOnlyList<Page> Pages => _pages;

        public Page StartPage(PageInfo pageInfo) => new Page(pageInfo);

        public void FinishPage(Page page) => _pages.Add(page);

        public void Close()
        {
        }

        /// <summary>Writes the finished pages as PDF 1.4.</summary>
        public void WriteTo(Stream output)
        {
            var objects = new List<byte[]>();
            int Add(string text) => Add2(Encoding.ASCII.GetBytes(text));
            int Add2(byte[] bytes)
            {
                objects.Add(bytes);
                return objects.Count;
            }

            Add("<< /Type /Catalog /Pages 2 0 R >>");
            Add("");
            var font = Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            var bold = Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>");
            var kids = new StringBuilder();
            foreach (var page in _pages)
            {
                var info = page.Info;
                var content = new StringBuilder();
                var images = new StringBuilder();
                foreach (var op in page.Canvas.Ops)
                {
                    var c = op.Color;
                    var rgb = F(c.R / 255f) + " " + F(c.G / 255f) + " " + F(c.B / 255f);
                    float Y(float y) => info.PageHeight - y;
                    switch (op.Kind)
                    {
                        case "rect":
                            content.Append(rgb).Append(op.Stroke ? " RG " : " rg ").Append(F(op.Rect.Left)).Append(' ').Append(F(Y(op.Rect.Bottom))).Append(' ')
                                .Append(F(op.Rect.Width())).Append(' ').Append(F(op.Rect.Height())).Append(op.Stroke ? " re S\n" : " re f\n");
                            break;
                        case "text":
                            content.Append("BT ").Append(rgb).Append(" rg ").Append(op.Bold ? "/F2" : "/F1").Append(' ').Append(F(op.TextSize)).Append(" Tf ")
                                .Append(F(op.Rect.Left)).Append(' ').Append(F(Y(op.Rect.Top))).Append(" Td (").Append(Escape(op.Text)).Append(") Tj ET\n");
                            break;
                        case "bitmap":
                            var image = Add2(Image(op.Bitmap));
                            images.Append("/Im").Append(image).Append(' ').Append(image).Append(" 0 R ");
                            content.Append("q ").Append(F(op.Rect.Width())).Append(" 0 0 ").Append(F(op.Rect.Height())).Append(' ')
                                .Append(F(op.Rect.Left)).Append(' ').Append(F(Y(op.Rect.Bottom))).Append(" cm /Im").Append(image).Append(" Do Q\n");
                            break;
                    }
                }
                var stream = Encoding.ASCII.GetBytes(content.ToString());
                var contents = Add2(Concat(Encoding.ASCII.GetBytes("<< /Length " + stream.Length + " >>\nstream\n"), stream, Encoding.ASCII.GetBytes("\nendstream")));
                var pageObject = Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + info.PageWidth + " " + info.PageHeight + "] /Contents " + contents +
                                     " 0 R /Resources << /Font << /F1 " + font + " 0 R /F2 " + bold + " 0 R >> /XObject << " + images + ">> >> >>");
                kids.Append(pageObject).Append(" 0 R ");
            }
            objects[1] = Encoding.ASCII.GetBytes("<< /Type /Pages /Kids [" + kids + "] /Count " + _pages.Count + " >>");

            var offsets = new List<long>();
            void Write(byte[] bytes) => output.Write(bytes, 0, bytes.Length);
            var start = output.CanSeek ? output.Position : 0;
            var written = 0L;
            void Put(byte[] bytes)
            {
                Write(bytes);
                written += bytes.Length;
            }
            Put(Encoding.ASCII.GetBytes("%PDF-1.4\n"));
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(written);
                Put(Encoding.ASCII.GetBytes((i + 1) + " 0 obj\n"));
                Put(objects[i]);
                Put(Encoding.ASCII.GetBytes("\nendobj\n"));
            }
            var xref = written;
            var table = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (var offset in offsets) table.Append(offset.ToString("D10")).Append(" 00000 n \n");
            table.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            Put(Encoding.ASCII.GetBytes(table.ToString()));
        }

        private static byte[] Image(Bitmap bitmap)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                for (var y = 0; y < bitmap.Height; y++)
                for (var x = 0; x < bitmap.Width; x++)
                {
                    var p = bitmap.GetPixel(x, y);
                    z.WriteByte((byte) (p >> 16));
                    z.WriteByte((byte) (p >> 8));
                    z.WriteByte((byte) p);
                }
            }
            var data = raw.ToArray();
            return Concat(Encoding.ASCII.GetBytes("<< /Type /XObject /Subtype /Image /Width " + bitmap.Width + " /Height " + bitmap.Height +
                                                  " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /FlateDecode /Length " + data.Length + " >>\nstream\n"),
                data, Encoding.ASCII.GetBytes("\nendstream"));
        }

        private static byte[] Concat(params byte[][] parts)
        {
            var result = new MemoryStream();
            foreach (var part in parts) result.Write(part, 0, part.Length);
            return result.ToArray();
        }

        private static string F(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);

        private static string Escape(string text)
        {
            var sb = new StringBuilder();
            foreach (var ch in text ?? "")
            {
                if (ch == '(' || ch == ')' || ch == '\\') sb.Append('\\');
                sb.Append(ch < 256 ? ch : '?');
            }
            return sb.ToString();
        }

        /// <summary>A page being drawn.</summary>
        public partial class Page : Java.Lang.Object
        {
            internal Page(PageInfo info)
            {
                Info = info;
                Canvas = new Canvas(info.PageWidth, info.PageHeight);
            }

            public PageInfo Info { get; }

            public Canvas Canvas { get; }
        }

        /// <summary>Size and number of a page.</summary>
        public partial class PageInfo : Java.Lang.Object
        {
            private PageInfo(int width, int height, int number)
            {
                PageWidth = width;
                PageHeight = height;
                PageNumber = number;
            }

            public int PageWidth { get; }

            public int PageHeight { get; }

            public int PageNumber { get; }

            public partial class Builder : Java.Lang.Object
            {
                private readonly int _width, _height, _number;

                public Builder(int pageWidth, int pageHeight, int pageNumber)
                {
                    _width = pageWidth;
                    _height = pageHeight;
                    _number = pageNumber;
                }

                public PageInfo Create() => new PageInfo(_width, _height, _number);
            }
        }
    }
}

namespace Android.Text
{
    /// <summary>Text drawing settings.</summary>
    public partial class TextPaint : Paint
    {
        public TextPaint()
        {
        }

        public TextPaint(Paint p) : base(p)
        {
        }
    }

    /// <summary>Text layout parts.</summary>
    public abstract partial class Layout : Java.Lang.Object
    {
        /// <summary>Alignment of the lines.</summary>
        public sealed partial class Alignment : Java.Lang.Object
        {
            private Alignment()
            {
            }

            public static readonly Alignment AlignNormal = new Alignment();
            public static readonly Alignment AlignCenter = new Alignment();
            public static readonly Alignment AlignOpposite = new Alignment();
        }
    }

    /// <summary>Text broken into lines of a width; drawn line by line.</summary>
    public partial class StaticLayout : Layout
    {
        private readonly List<string> _lines = new List<string>();
        private readonly TextPaint _paint;
        private readonly float _spacingMult, _spacingAdd;

        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
        {
            _paint = paint;
            _spacingMult = spacingmult;
            _spacingAdd = spacingadd;
            foreach (var paragraph in (source ?? "").Split('\n'))
            {
                var line = "";
                foreach (var word in paragraph.Split(' '))
                {
                    var next = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && paint.MeasureText(next) > width)
                    {
                        _lines.Add(line);
                        line = word;
                    }
                    else line = next;
                }
                _lines.Add(line);
            }
        }

        public int LineCount => _lines.Count;

        public int Height => (int) (_lines.Count * (_paint.TextSize * _spacingMult + _spacingAdd));

        public void Draw(Canvas canvas)
        {
            var step = _paint.TextSize * _spacingMult + _spacingAdd;
            for (var i = 0; i < _lines.Count; i++) canvas.RecordText(_lines[i], 0, (i + 1) * step, _paint);
        }

        /// <summary>Builds a static layout.</summary>
        public sealed partial class Builder : Java.Lang.Object
        {
            private readonly string _source;
            private readonly TextPaint _paint;
            private readonly int _width;
            private Alignment _align = Alignment.AlignNormal;
            private float _add, _mult = 1;

            private Builder(string source, TextPaint paint, int width)
            {
                _source = source;
                _paint = paint;
                _width = width;
            }

            public static Builder Obtain(string source, int start, int end, TextPaint paint, int width) => new Builder(source.Substring(start, end - start), paint, width);

            public Builder SetAlignment(Alignment alignment)
            {
                _align = alignment;
                return this;
            }

            public Builder SetLineSpacing(float spacingAdd, float spacingMult)
            {
                _add = spacingAdd;
                _mult = spacingMult;
                return this;
            }

            public StaticLayout Build() => new StaticLayout(_source, _paint, _width, _align, _mult, _add, false);
        }
    }
}
