// Stand-in for Android.Graphics.Pdf.PdfDocument: pages drawn through a Canvas, written as a PDF file with PDFsharp.
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;

namespace Android.Graphics.Pdf
{
    /// <summary>A PDF document made of pages drawn on canvases; sizes are in points.</summary>
    public partial class PdfDocument : Java.Lang.Object
    {
        private PdfSharp.Pdf.PdfDocument _document = new PdfSharp.Pdf.PdfDocument();
        private readonly List<PageInfo> _pages = new List<PageInfo>();
        private Page _current;

        public PdfDocument()
        {
        }

        public IList<PageInfo> Pages => _pages.AsReadOnly();

        /// <summary>Starts a page; the previous one must be finished.</summary>
        public Page StartPage(PageInfo pageInfo)
        {
            if (_document == null) throw new Java.Lang.IllegalStateException("document is closed!");
            if (_current != null) throw new Java.Lang.IllegalStateException("Previous page not finished!");
            var pdfPage = _document.AddPage();
            pdfPage.Width = XUnit.FromPoint(pageInfo.PageWidth);
            pdfPage.Height = XUnit.FromPoint(pageInfo.PageHeight);
            var target = new PdfTarget(XGraphics.FromPdfPage(pdfPage));
            _current = new Page(pageInfo, new Canvas(pageInfo.PageWidth, pageInfo.PageHeight, target), target);
            return _current;
        }

        public void FinishPage(Page page)
        {
            // A null page throws IllegalStateException here, where Android throws
            // IllegalArgumentException for null and keeps IllegalStateException for a page that is
            // not the current one.
            if (page == null || page != _current) throw new Java.Lang.IllegalStateException("invalid page");
            page.Target.Graphics.Dispose();
            _pages.Add(page.Info);
            _current = null;
        }

        /// <summary>Writes the finished pages as a PDF file.</summary>
        public void WriteTo(Stream @out)
        {
            if (_document == null) throw new Java.Lang.IllegalStateException("document is closed!");
            if (_current != null) throw new Java.Lang.IllegalStateException("Current page not finished!");
            _document.Save(@out, false);
        }

        public void Close()
        {
            // Closing twice is allowed here, while Android's close throws IllegalStateException
            // when the document is already closed.
            _document?.Dispose();
            _document = null;
        }

        /// <summary>A page being drawn.</summary>
        public sealed partial class Page : Java.Lang.Object
        {
            internal Page(PageInfo info, Canvas canvas, PdfTarget target)
            {
                Info = info;
                Canvas = canvas;
                Target = target;
            }

            public PageInfo Info { get; }

            public Canvas Canvas { get; }

            internal PdfTarget Target { get; }
        }

        /// <summary>A page's size and number.</summary>
        public sealed partial class PageInfo : Java.Lang.Object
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

            public sealed partial class Builder : Java.Lang.Object
            {
                private readonly PageInfo _info;

                public Builder(int pageWidth, int pageHeight, int pageNumber)
                {
                    // A negative page number is accepted here, while Android's builder rejects it
                    // with IllegalArgumentException.
                    if (pageWidth <= 0 || pageHeight <= 0) throw new Java.Lang.IllegalArgumentException("page size must be > 0");
                    _info = new PageInfo(pageWidth, pageHeight, pageNumber);
                }

                public PageInfo Create() => _info;
            }
        }
    }

    /// <summary>Draws a canvas's rectangles, lines, paths, text and bitmaps onto a PDFsharp page.</summary>
    internal sealed class PdfTarget : CanvasTarget
    {
        public PdfTarget(XGraphics graphics) => Graphics = graphics;

        public XGraphics Graphics { get; }

        private static XColor ToX(Color c) => XColor.FromArgb(c.A, c.R, c.G, c.B);

        /// <summary>
        /// Android draws stroke width 0 as a hairline one pixel wide at any scale; here it becomes
        /// a 0.1-point pen.
        /// </summary>
        private static XPen Pen(Paint paint) => new XPen(ToX(paint.Color), System.Math.Max(paint.StrokeWidth, 0.1f));

        private void Clipped(RectF clip, System.Action draw)
        {
            if (clip == null)
            {
                draw();
                return;
            }
            var state = Graphics.Save();
            Graphics.IntersectClip(new XRect(clip.Left, clip.Top, clip.Width(), clip.Height()));
            draw();
            Graphics.Restore(state);
        }

        private static XPoint[] Points(List<PointF> points) => points.ConvertAll(p => new XPoint(p.X, p.Y)).ToArray();

        public override void Fill(RectF rect, RectF clip, Color color) =>
            Clipped(clip, () => Graphics.DrawRectangle(new XSolidBrush(ToX(color)), rect.Left, rect.Top, rect.Width(), rect.Height()));

        public override void Polygon(List<PointF> points, bool closed, RectF clip, Paint paint)
        {
            if (points.Count < 2) return;
            Clipped(clip, () =>
            {
                if (closed) Graphics.DrawPolygon(Pen(paint), Points(points));
                else Graphics.DrawLines(Pen(paint), Points(points));
            });
        }

        public override void FillPolygon(List<PointF> points, RectF clip, Paint paint)
        {
            if (points.Count < 3) return;
            Clipped(clip, () => Graphics.DrawPolygon(new XSolidBrush(ToX(paint.Color)), Points(points), XFillMode.Winding));
        }

        public override void Text(string text, float x, float baseline, RectF clip, Paint paint)
        {
            // With no fonts available the text is dropped without error, where Android's canvas
            // would draw it.
            if (!Fonts.Available) return;
            Clipped(clip, () => Graphics.DrawString(text, Fonts.Font(paint), new XSolidBrush(ToX(paint.Color)), x, baseline, XStringFormats.BaseLineLeft));
        }

        public override void Image(Bitmap bitmap, Rect src, RectF dst, RectF clip)
        {
            var part = src.Left == 0 && src.Top == 0 && src.Width() == bitmap.Width && src.Height() == bitmap.Height ? bitmap : Crop(bitmap, src);
            var png = new MemoryStream();
            part.Compress(Bitmap.CompressFormat.Png, 100, png);
            png.Position = 0;
            var image = XImage.FromStream(png);
            Clipped(clip, () => Graphics.DrawImage(image, dst.Left, dst.Top, dst.Width(), dst.Height()));
        }

        private static Bitmap Crop(Bitmap bitmap, Rect src)
        {
            var part = Bitmap.CreateBitmap(src.Width(), src.Height(), Bitmap.Config.Argb8888);
            var pixels = new int[src.Width() * src.Height()];
            bitmap.GetPixels(pixels, 0, src.Width(), src.Left, src.Top, src.Width(), src.Height());
            part.SetPixels(pixels, 0, src.Width(), 0, 0, src.Width(), src.Height());
            return part;
        }
    }
}
