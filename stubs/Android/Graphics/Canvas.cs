// Stand-in for Android.Graphics.Canvas: keeps the translation and clip; draws into a bitmap's pixels or onto a PDF page, else nothing.
using System.Collections.Generic;

namespace Android.Graphics
{
    /// <summary>A drawing surface.</summary>
    public partial class Canvas : Java.Lang.Object
    {
        private readonly Stack<(float Dx, float Dy, RectF Clip)> _saved = new Stack<(float, float, RectF)>();
        private readonly int _width, _height;
        private float _dx, _dy;
        private RectF _clip;

        public Canvas()
        {
        }

        /// <summary>A canvas that draws into the bitmap's pixels.</summary>
        public Canvas(Bitmap bitmap)
        {
            Target = new BitmapTarget(bitmap);
            _width = bitmap.Width;
            _height = bitmap.Height;
        }

        internal Canvas(int width, int height, CanvasTarget target)
        {
            _width = width;
            _height = height;
            Target = target;
        }

        /// <summary>Where drawing goes (null: nowhere).</summary>
        internal CanvasTarget Target { get; }

        public int Width => _width;

        public int Height => _height;

        public int SaveCount => _saved.Count + 1;

        /// <summary>Saves translation and clip; returns the save count before.</summary>
        public int Save()
        {
            _saved.Push((_dx, _dy, _clip == null ? null : new RectF(_clip)));
            return _saved.Count;
        }

        public void Restore()
        {
            if (_saved.Count == 0) throw new Java.Lang.IllegalStateException("Underflow in restore");
            (_dx, _dy, _clip) = _saved.Pop();
        }

        /// <summary>
        /// A saveCount below 1 just restores everything here; Android throws
        /// IllegalArgumentException for it.
        /// </summary>
        public void RestoreToCount(int saveCount)
        {
            while (_saved.Count >= saveCount && _saved.Count > 0) Restore();
        }

        public void Translate(float dx, float dy)
        {
            _dx += dx;
            _dy += dy;
        }

        public bool ClipRect(RectF rect) => ClipRect(rect.Left, rect.Top, rect.Right, rect.Bottom);

        public bool ClipRect(Rect rect) => ClipRect(rect.Left, rect.Top, rect.Right, rect.Bottom);

        /// <summary>Narrows the clip to the rectangle; false when nothing is left.</summary>
        public bool ClipRect(float left, float top, float right, float bottom)
        {
            var r = new RectF(left + _dx, top + _dy, right + _dx, bottom + _dy);
            if (_clip != null) r.Set(System.Math.Max(r.Left, _clip.Left), System.Math.Max(r.Top, _clip.Top), System.Math.Min(r.Right, _clip.Right), System.Math.Min(r.Bottom, _clip.Bottom));
            _clip = r;
            return !r.IsEmpty;
        }

        public void DrawColor(Color color) => Target?.Fill(new RectF(0, 0, _width, _height), _clip, color);

        public void DrawRect(Rect r, Paint paint) => DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);

        public void DrawRect(RectF r, Paint paint) => DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            var r = new RectF(left + _dx, top + _dy, right + _dx, bottom + _dy);
            // Only Stroke draws an outline; FillAndStroke fills the rectangle alone, where Android
            // also grows it by the stroke width.
            if (paint.CurrentStyle == Paint.Style.Stroke) Target?.Polygon(Corners(r), true, _clip, paint);
            else Target?.Fill(r, _clip, paint.Color);
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) =>
            Target?.Polygon(new List<PointF> { new PointF(startX + _dx, startY + _dy), new PointF(stopX + _dx, stopY + _dy) }, false, _clip, paint);

        /// <summary>Strokes or fills the path's figures.</summary>
        public void DrawPath(Path path, Paint paint)
        {
            if (Target == null) return;
            foreach (var (points, closed) in path.Figures)
            {
                var moved = points.ConvertAll(p => new PointF(p.X + _dx, p.Y + _dy));
                // Fills always use the even-odd rule of BitmapTarget, while an Android path fills
                // by the non-zero winding rule unless told otherwise.
                if (paint.CurrentStyle == Paint.Style.Stroke) Target.Polygon(moved, closed, _clip, paint);
                else Target.FillPolygon(moved, _clip, paint);
            }
        }

        /// <summary>Text with its baseline at y, aligned to x by the paint.</summary>
        public void DrawText(string text, float x, float y, Paint paint)
        {
            if (Target == null || string.IsNullOrEmpty(text)) return;
            var width = paint.MeasureText(text);
            if (paint.TextAlign == Paint.Align.Center) x -= width / 2;
            else if (paint.TextAlign == Paint.Align.Right) x -= width;
            Target.Text(text, x + _dx, y + _dy, _clip, paint);
        }

        /// <summary>
        /// This and the other DrawBitmap overloads ignore the paint, so its alpha and filtering
        /// have no effect, unlike Android.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) =>
            Target?.Image(bitmap, new Rect(0, 0, bitmap.Width, bitmap.Height), new RectF(left + _dx, top + _dy, left + _dx + bitmap.Width, top + _dy + bitmap.Height), _clip);

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) => DrawBitmap(bitmap, src, new RectF(dst), paint);

        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) =>
            Target?.Image(bitmap, src ?? new Rect(0, 0, bitmap.Width, bitmap.Height), new RectF(dst.Left + _dx, dst.Top + _dy, dst.Right + _dx, dst.Bottom + _dy), _clip);

        private static List<PointF> Corners(RectF r) =>
            new List<PointF> { new PointF(r.Left, r.Top), new PointF(r.Right, r.Top), new PointF(r.Right, r.Bottom), new PointF(r.Left, r.Bottom) };
    }

    /// <summary>What a canvas draws into; coordinates are already translated.</summary>
    internal abstract class CanvasTarget
    {
        public abstract void Fill(RectF rect, RectF clip, Color color);

        public abstract void Polygon(List<PointF> points, bool closed, RectF clip, Paint paint);

        public abstract void FillPolygon(List<PointF> points, RectF clip, Paint paint);

        public abstract void Text(string text, float x, float baseline, RectF clip, Paint paint);

        public abstract void Image(Bitmap bitmap, Rect src, RectF dst, RectF clip);
    }

    /// <summary>Draws rectangles, lines, paths and bitmaps into a bitmap's pixels (text is not rasterised).</summary>
    internal sealed class BitmapTarget : CanvasTarget
    {
        private readonly Bitmap _bitmap;

        public BitmapTarget(Bitmap bitmap) => _bitmap = bitmap;

        public override void Fill(RectF rect, RectF clip, Color color)
        {
            var (x0, y0, x1, y1) = Bounds(rect, clip);
            for (var y = y0; y < y1; y++)
                for (var x = x0; x < x1; x++)
                    Blend(y * _bitmap.Width + x, color.ToArgb());
        }

        /// <summary>Strokes each segment with squares of the stroke width (at least one pixel), one a pixel along its longer axis within the bitmap.</summary>
        public override void Polygon(List<PointF> points, bool closed, RectF clip, Paint paint)
        {
            var pixels = new HashSet<int>();
            // Each point of a stroke is a square of the stroke width, so ends stick out by half a
            // width and nothing is anti-aliased; Android's default butt cap stops at the end
            // points, and its Paint can anti-alias.
            var half = System.Math.Max(1f, paint.StrokeWidth) / 2;
            var segments = closed && points.Count > 2 ? points.Count : points.Count - 1;
            for (var i = 0; i < segments; i++)
            {
                PointF a = points[i], b = points[(i + 1) % points.Count];
                var alongX = System.Math.Abs(b.X - a.X) >= System.Math.Abs(b.Y - a.Y);
                float from = alongX ? a.X : a.Y, to = alongX ? b.X : b.Y, size = alongX ? _bitmap.Width : _bitmap.Height;
                var lo = System.Math.Max(System.Math.Min(from, to), -half);
                var hi = System.Math.Min(System.Math.Max(from, to), size + half);
                for (var t = lo; t <= hi; t++)
                {
                    var across = from == to ? (alongX ? a.Y : a.X) : alongX ? a.Y + (t - from) * (b.Y - a.Y) / (to - from) : a.X + (t - from) * (b.X - a.X) / (to - from);
                    float x = alongX ? t : across, y = alongX ? across : t;
                    var (x0, y0, x1, y1) = Bounds(new RectF(x - half, y - half, x + half, y + half), clip);
                    for (var py = y0; py < y1; py++)
                        for (var px = x0; px < x1; px++)
                            pixels.Add(py * _bitmap.Width + px);
                }
            }
            foreach (var index in pixels) Blend(index, paint.Color.ToArgb());
        }

        /// <summary>Fills the polygon row by row between pairs of edge crossings at the pixel centres (even-odd rule).</summary>
        public override void FillPolygon(List<PointF> points, RectF clip, Paint paint)
        {
            if (points.Count < 3) return;
            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            foreach (var p in points)
            {
                left = System.Math.Min(left, p.X);
                top = System.Math.Min(top, p.Y);
                right = System.Math.Max(right, p.X);
                bottom = System.Math.Max(bottom, p.Y);
            }
            var (x0, y0, x1, y1) = Bounds(new RectF(left - 1, top - 1, right + 1, bottom + 1), clip);
            var crossings = new List<float>();
            for (var y = y0; y < y1; y++)
            {
                var cy = y + 0.5f;
                crossings.Clear();
                for (var i = 0; i < points.Count; i++)
                {
                    PointF a = points[i], b = points[(i + 1) % points.Count];
                    if (a.Y <= cy != b.Y <= cy) crossings.Add(a.X + (cy - a.Y) * (b.X - a.X) / (b.Y - a.Y));
                }
                crossings.Sort();
                for (var i = 0; i + 1 < crossings.Count; i += 2)
                {
                    var end = System.Math.Min(x1, (int) System.Math.Ceiling(crossings[i + 1] - 0.5f));
                    for (var x = System.Math.Max(x0, (int) System.Math.Ceiling(crossings[i] - 0.5f)); x < end; x++)
                        Blend(y * _bitmap.Width + x, paint.Color.ToArgb());
                }
            }
        }

        /// <summary>
        /// This draws nothing, so text never appears in a bitmap here, while Android rasterises the
        /// glyphs.
        /// </summary>
        public override void Text(string text, float x, float baseline, RectF clip, Paint paint)
        {
        }

        public override void Image(Bitmap bitmap, Rect src, RectF dst, RectF clip)
        {
            var (x0, y0, x1, y1) = Bounds(dst, clip);
            for (var y = y0; y < y1; y++)
            {
                var sy = src.Top + (int) ((y + 0.5f - dst.Top) * src.Height() / dst.Height());
                for (var x = x0; x < x1; x++)
                {
                    var sx = src.Left + (int) ((x + 0.5f - dst.Left) * src.Width() / dst.Width());
                    if (sx >= 0 && sy >= 0 && sx < bitmap.Width && sy < bitmap.Height) Blend(y * _bitmap.Width + x, bitmap.Pixels[sy * bitmap.Width + sx]);
                }
            }
        }

        private (int, int, int, int) Bounds(RectF r, RectF clip)
        {
            float l = r.Left, t = r.Top, rt = r.Right, b = r.Bottom;
            if (clip != null)
            {
                l = System.Math.Max(l, clip.Left);
                t = System.Math.Max(t, clip.Top);
                rt = System.Math.Min(rt, clip.Right);
                b = System.Math.Min(b, clip.Bottom);
            }
            int Round(float v, int max) => System.Math.Clamp((int) System.Math.Round(v), 0, max);
            return (Round(l, _bitmap.Width), Round(t, _bitmap.Height), Round(rt, _bitmap.Width), Round(b, _bitmap.Height));
        }

        /// <summary>Source-over blend of an ARGB colour onto the pixel.</summary>
        private void Blend(int index, int color)
        {
            var a = (color >> 24) & 0xFF;
            if (a == 255 || _bitmap.Pixels[index] == 0)
            {
                if (a > 0) _bitmap.Pixels[index] = color;
                return;
            }
            if (a == 0) return;
            var dst = _bitmap.Pixels[index];
            var da = (dst >> 24) & 0xFF;
            var outA = a + da * (255 - a) / 255;
            var result = outA << 24;
            for (var shift = 0; shift < 24; shift += 8)
            {
                var s = (color >> shift) & 0xFF;
                var d = (dst >> shift) & 0xFF;
                result |= ((s * a + d * da * (255 - a) / 255) / System.Math.Max(1, outA)) << shift;
            }
            _bitmap.Pixels[index] = result;
        }
    }
}
