// Stand-in for Android.Graphics drawing: Paint, Path, Matrix, Typeface and Canvas. A canvas on a bitmap fills rectangles and bitmaps into its pixels; every canvas keeps a list of what was drawn.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
    public partial struct Color
    {
        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Red => new Color(255, 0, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color Green => new Color(0, 255, 0);

        public static implicit operator int(Color color) => color.ToArgb();
    }

    /// <summary>Flags of a paint.</summary>
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FakeBoldText = 32,
        SubpixelText = 128
    }

    /// <summary>Font hinting of a paint.</summary>
    public enum PaintHinting
    {
        Off = 0,
        On = 1
    }

    /// <summary>Styles of a typeface.</summary>
    public partial class Typeface : Java.Lang.Object
    {
        private Typeface(TypefaceStyle style) => Style = style;

        public TypefaceStyle Style { get; }

        public bool IsBold => (Style & TypefaceStyle.Bold) != 0;

        public static readonly Typeface Default = new Typeface(TypefaceStyle.Normal);
        public static readonly Typeface DefaultBold = new Typeface(TypefaceStyle.Bold);

        public static Typeface DefaultFromStyle(TypefaceStyle style) => style == TypefaceStyle.Bold ? DefaultBold : new Typeface(style);
    }

    /// <summary>How a stroke is drawn along a path.</summary>
    public partial class PathEffect : Java.Lang.Object
    {
    }

    /// <summary>A dashed stroke.</summary>
    public partial class DashPathEffect : PathEffect
    {
        public DashPathEffect(float[] intervals, float phase)
        {
            Intervals = intervals;
            Phase = phase;
        }

        public float[] Intervals { get; }

        public float Phase { get; }
    }

    /// <summary>How pixels are combined.</summary>
    public partial class Xfermode : Java.Lang.Object
    {
    }

    public partial class Paint
    {
        public Paint(PaintFlags flags) => Flags = flags;

        public Paint(Paint paint)
        {
            Flags = paint.Flags;
            Color = paint.Color;
            StrokeWidth = paint.StrokeWidth;
            TextSize = paint.TextSize;
            TextAlign = paint.TextAlign;
            Typeface = paint.Typeface;
            PathEffect = paint.PathEffect;
            _style = paint._style;
        }

        public PaintFlags Flags { get; set; }

        public bool AntiAlias
        {
            get => (Flags & PaintFlags.AntiAlias) != 0;
            set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias;
        }

        public bool FakeBoldText { get; set; }

        public bool SubpixelText { get; set; }

        public PaintHinting Hinting { get; set; }

        public Color Color { get; set; } = Color.Black;

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; } = 12;

        public Align TextAlign { get; set; } = Align.Left;

        public Typeface Typeface { get; private set; } = Typeface.Default;

        public PathEffect PathEffect { get; private set; }

        public Xfermode Xfermode { get; private set; }

        private Style _style = Style.Fill;

        public Style GetStyle() => _style;

        public void SetStyle(Style style) => _style = style;

        public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);

        public PathEffect SetPathEffect(PathEffect effect) => PathEffect = effect;

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        public Xfermode SetXfermode(Xfermode xfermode) => Xfermode = xfermode;

        /// <summary>The width of a text: half the text size per character.</summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.5f;

        /// <summary>Fill, stroke or both.</summary>
        public sealed partial class Style : Java.Lang.Object
        {
            private readonly string _name;

            private Style(string name) => _name = name;

            public static readonly Style Fill = new Style("FILL");
            public static readonly Style Stroke = new Style("STROKE");
            public static readonly Style FillAndStroke = new Style("FILL_AND_STROKE");

            public override string ToString() => _name;
        }

        /// <summary>Where a text is drawn from its point.</summary>
        public sealed partial class Align : Java.Lang.Object
        {
            private readonly string _name;

            private Align(string name) => _name = name;

            public static readonly Align Left = new Align("LEFT");
            public static readonly Align Center = new Align("CENTER");
            public static readonly Align Right = new Align("RIGHT");

            public override string ToString() => _name;
        }
    }

    /// <summary>A shape of lines, as a list of points (NaN X starts a new figure).</summary>
    public partial class Path : Java.Lang.Object
    {
        /// <summary>The points: a move is marked by Moves containing its index.</summary>
        public List<PointF> Points { get; } = new List<PointF>();

        public HashSet<int> Moves { get; } = new HashSet<int>();

        public bool IsEmpty => Points.Count == 0;

        public void Reset()
        {
            Points.Clear();
            Moves.Clear();
        }

        public void MoveTo(float x, float y)
        {
            Moves.Add(Points.Count);
            Points.Add(new PointF(x, y));
        }

        public void LineTo(float x, float y)
        {
            if (Points.Count == 0) MoveTo(0, 0);
            Points.Add(new PointF(x, y));
        }

        /// <summary>Closes the figure back to its first point.</summary>
        public void Close()
        {
            for (var i = Points.Count - 1; i >= 0; i--)
            {
                if (!Moves.Contains(i)) continue;
                Points.Add(new PointF(Points[i].X, Points[i].Y));
                return;
            }
        }

        /// <summary>Maps every point by the matrix.</summary>
        public void Transform(Matrix matrix)
        {
            foreach (var p in Points)
            {
                var pts = new[] { p.X, p.Y };
                matrix.MapPoints(pts);
                p.X = pts[0];
                p.Y = pts[1];
            }
        }
    }

    /// <summary>A 3x3 transform (row-major: scaleX, skewX, transX, skewY, scaleY, transY, persp0, persp1, persp2).</summary>
    public partial class Matrix : Java.Lang.Object
    {
        private float[] _v = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        public Matrix()
        {
        }

        public Matrix(Matrix src) => Set(src);

        public const int MscaleX = 0, MskewX = 1, MtransX = 2, MskewY = 3, MscaleY = 4, MtransY = 5;

        public void Set(Matrix src) => _v = src == null ? new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 } : (float[]) src._v.Clone();

        public void Reset() => Set(null);

        public bool IsIdentity => _v[0] == 1 && _v[1] == 0 && _v[2] == 0 && _v[3] == 0 && _v[4] == 1 && _v[5] == 0;

        public void GetValues(float[] values) => Array.Copy(_v, values, 9);

        public void SetValues(float[] values) => Array.Copy(values, _v, 9);

        public void SetScale(float sx, float sy) => _v = new float[] { sx, 0, 0, 0, sy, 0, 0, 0, 1 };

        public void SetTranslate(float dx, float dy) => _v = new float[] { 1, 0, dx, 0, 1, dy, 0, 0, 1 };

        public bool PostScale(float sx, float sy) => PostConcat(new float[] { sx, 0, 0, 0, sy, 0, 0, 0, 1 });

        public bool PostScale(float sx, float sy, float px, float py) => PostConcat(new float[] { sx, 0, px - sx * px, 0, sy, py - sy * py, 0, 0, 1 });

        public bool PostTranslate(float dx, float dy) => PostConcat(new float[] { 1, 0, dx, 0, 1, dy, 0, 0, 1 });

        public bool PreTranslate(float dx, float dy)
        {
            _v = Multiply(_v, new float[] { 1, 0, dx, 0, 1, dy, 0, 0, 1 });
            return true;
        }

        public bool PostConcat(Matrix other) => PostConcat(other._v);

        private bool PostConcat(float[] m)
        {
            _v = Multiply(m, _v);
            return true;
        }

        private static float[] Multiply(float[] a, float[] b)
        {
            var r = new float[9];
            for (var i = 0; i < 3; i++)
            for (var j = 0; j < 3; j++)
                r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
            return r;
        }

        /// <summary>The inverse, false if there is none.</summary>
        public bool Invert(Matrix inverse)
        {
            var det = _v[0] * _v[4] - _v[1] * _v[3];
            if (det == 0) return false;
            var a = _v[4] / det;
            var b = -_v[1] / det;
            var d = -_v[3] / det;
            var e = _v[0] / det;
            inverse._v = new[] { a, b, -(a * _v[2] + b * _v[5]), d, e, -(d * _v[2] + e * _v[5]), 0, 0, 1 };
            return true;
        }

        /// <summary>Maps x,y pairs in place.</summary>
        public void MapPoints(float[] pts)
        {
            for (var i = 0; i + 1 < pts.Length; i += 2)
            {
                float x = pts[i], y = pts[i + 1];
                pts[i] = _v[0] * x + _v[1] * y + _v[2];
                pts[i + 1] = _v[3] * x + _v[4] * y + _v[5];
            }
        }

        public bool MapRect(RectF rect)
        {
            var pts = new[] { rect.Left, rect.Top, rect.Right, rect.Bottom };
            MapPoints(pts);
            rect.Set(Math.Min(pts[0], pts[2]), Math.Min(pts[1], pts[3]), Math.Max(pts[0], pts[2]), Math.Max(pts[1], pts[3]));
            return true;
        }
    }

    /// <summary>A drawing surface: a bitmap's pixels (filled rectangles and bitmaps are drawn in), and the list of what was drawn.</summary>
    public partial class Canvas
    {
        private readonly Stack<(float X, float Y, RectF Clip)> _saved = new Stack<(float, float, RectF)>();
        private float _dx, _dy;
        private RectF _clip;

        public Canvas(Bitmap bitmap) => Bitmap = bitmap;

        internal Canvas(int width, int height)
        {
            _width = width;
            _height = height;
        }

        private readonly int _width, _height;

        /// <summary>The bitmap drawn into, or null.</summary>
        public Bitmap Bitmap { get; private set; }

        public int Width => Bitmap?.Width ?? _width;

        public int Height => Bitmap?.Height ?? _height;

        /// <summary>What was drawn, in order, in the canvas's own coordinates (translation applied).</summary>
        public List<DrawOp> Ops { get; } = new List<DrawOp>();

        /// <summary>One drawing call.</summary>
        public sealed class DrawOp
        {
            public string Kind;
            public RectF Rect;
            public string Text;
            public Bitmap Bitmap;
            public Path Path;
            public Paint Paint;
        }

        public void SetBitmap(Bitmap bitmap) => Bitmap = bitmap;

        public int Save()
        {
            _saved.Push((_dx, _dy, _clip));
            return _saved.Count;
        }

        public void Restore()
        {
            if (_saved.Count == 0) return;
            (_dx, _dy, _clip) = _saved.Pop();
        }

        public void RestoreToCount(int saveCount)
        {
            while (_saved.Count >= saveCount && _saved.Count > 0) Restore();
        }

        public void Translate(float dx, float dy)
        {
            _dx += dx;
            _dy += dy;
        }

        public bool ClipRect(RectF rect)
        {
            _clip = new RectF(rect.Left + _dx, rect.Top + _dy, rect.Right + _dx, rect.Bottom + _dy);
            return true;
        }

        public bool ClipRect(Rect rect) => ClipRect(new RectF(rect.Left, rect.Top, rect.Right, rect.Bottom));

        public bool ClipRect(float left, float top, float right, float bottom) => ClipRect(new RectF(left, top, right, bottom));

        private RectF Place(float left, float top, float right, float bottom) => new RectF(left + _dx, top + _dy, right + _dx, bottom + _dy);

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            var rect = Place(left, top, right, bottom);
            Ops.Add(new DrawOp { Kind = "rect", Rect = rect, Paint = new Paint(paint) });
            if (paint.GetStyle() != Paint.Style.Stroke) Bitmap?.Fill(rect, paint.Color);
        }

        public void DrawRect(Rect r, Paint paint) => DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);

        public void DrawRect(RectF r, Paint paint) => DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) =>
            Ops.Add(new DrawOp { Kind = "line", Rect = Place(startX, startY, stopX, stopY), Paint = new Paint(paint) });

        public void DrawText(string text, float x, float y, Paint paint) =>
            Ops.Add(new DrawOp { Kind = "text", Rect = Place(x, y, x + paint.MeasureText(text), y), Text = text, Paint = new Paint(paint) });

        public void DrawPath(Path path, Paint paint)
        {
            var copy = new Path();
            foreach (var i in path.Moves) copy.Moves.Add(i);
            foreach (var p in path.Points) copy.Points.Add(new PointF(p.X + _dx, p.Y + _dy));
            Ops.Add(new DrawOp { Kind = "path", Path = copy, Paint = new Paint(paint) });
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) =>
            DrawBitmap(bitmap, null, new RectF(left, top, left + bitmap.Width, top + bitmap.Height), paint);

        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint)
        {
            var rect = Place(dst.Left, dst.Top, dst.Right, dst.Bottom);
            var part = src == null ? bitmap : Bitmap.CreateBitmap(bitmap, src.Left, src.Top, src.Width(), src.Height());
            Ops.Add(new DrawOp { Kind = "bitmap", Rect = rect, Bitmap = Bitmap.CreateBitmap(part) });
            Bitmap?.Draw(part, rect);
        }
    }
}
