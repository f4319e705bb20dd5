// Stand-in for the Android.Graphics members the chart views use: rectangles, matrices, paths, paints and canvas calls; nothing is drawn.
using System;

namespace Android.Graphics
{
    /// <summary>A 3x3 transform matrix, row-major: scale and skew, translation, perspective.</summary>
    public partial class Matrix : Java.Lang.Object
    {
        private float[] _v = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        public Matrix()
        {
        }

        public Matrix(Matrix src) => Set(src);

        public void Reset() => _v = new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        /// <summary>Copies src (identity when null).</summary>
        public void Set(Matrix src)
        {
            if (src == null) Reset();
            else _v = (float[]) src._v.Clone();
        }

        /// <summary>Becomes a pure scale.</summary>
        public void SetScale(float sx, float sy)
        {
            Reset();
            _v[0] = sx;
            _v[4] = sy;
        }

        public void GetValues(float[] values) => Array.Copy(_v, values, 9);

        public void SetValues(float[] values) => Array.Copy(values, _v, 9);

        /// <summary>Applies m after this matrix: this = m * this.</summary>
        private bool PostConcat(float[] m)
        {
            var r = new float[9];
            for (var row = 0; row < 3; row++)
                for (var col = 0; col < 3; col++)
                    r[row * 3 + col] = m[row * 3] * _v[col] + m[row * 3 + 1] * _v[3 + col] + m[row * 3 + 2] * _v[6 + col];
            _v = r;
            return true;
        }

        public bool PostTranslate(float dx, float dy) => PostConcat(new float[] { 1, 0, dx, 0, 1, dy, 0, 0, 1 });

        public bool PostScale(float sx, float sy) => PostConcat(new float[] { sx, 0, 0, 0, sy, 0, 0, 0, 1 });

        /// <summary>Scales about the pivot (px, py) after this matrix.</summary>
        public bool PostScale(float sx, float sy, float px, float py) =>
            PostConcat(new float[] { sx, 0, px - sx * px, 0, sy, py - sy * py, 0, 0, 1 });

        /// <summary>Transforms interleaved x,y points in place.</summary>
        public void MapPoints(float[] pts)
        {
            for (var i = 0; i + 1 < pts.Length; i += 2)
            {
                float x = pts[i], y = pts[i + 1];
                var w = _v[6] * x + _v[7] * y + _v[8];
                pts[i] = (_v[0] * x + _v[1] * y + _v[2]) / w;
                pts[i + 1] = (_v[3] * x + _v[4] * y + _v[5]) / w;
            }
        }
    }

    /// <summary>A shape of lines; nothing is drawn, so its segments are not kept.</summary>
    public partial class Path : Java.Lang.Object
    {
        public void Reset()
        {
        }

        public void MoveTo(float x, float y)
        {
        }

        public void LineTo(float x, float y)
        {
        }

        public void Close()
        {
        }

        public void Transform(Matrix matrix)
        {
        }
    }

    /// <summary>How a stroke's outline is altered.</summary>
    public partial class PathEffect : Java.Lang.Object
    {
    }

    /// <summary>Dashed strokes: on and off lengths from intervals, starting at phase.</summary>
    public partial class DashPathEffect : PathEffect
    {
        public DashPathEffect(float[] intervals, float phase)
        {
        }
    }

    /// <summary>A font face.</summary>
    public partial class Typeface : Java.Lang.Object
    {
    }

    /// <summary>Paint options.</summary>
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1
    }

    public partial class Paint
    {
        private Typeface _typeface;
        private PathEffect _pathEffect;

        public Paint(PaintFlags flags)
        {
        }

        /// <summary>Whether shapes are filled, outlined or both.</summary>
        public enum Style
        {
            Fill,
            Stroke,
            FillAndStroke
        }

        /// <summary>Where text stands relative to its x.</summary>
        public enum Align
        {
            Left,
            Center,
            Right
        }

        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; } = 12f;

        public Align TextAlign { get; set; }

        public Style GetStyle() => _style;
        private Style _style;

        public void SetStyle(Style style) => _style = style;

        public Typeface SetTypeface(Typeface typeface) => _typeface = typeface;

        public PathEffect SetPathEffect(PathEffect effect) => _pathEffect = effect;
    }

    public partial class Canvas
    {
        private int _saveCount = 1;

        public void DrawText(string text, float x, float y, Paint paint)
        {
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
        }

        public void DrawPath(Path path, Paint paint)
        {
        }

        public void DrawRect(RectF rect, Paint paint)
        {
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
        }

        /// <summary>Saves the clip; returns the save count before it.</summary>
        public int Save() => _saveCount++;

        public bool ClipRect(RectF rect) => true;

        public void RestoreToCount(int saveCount) => _saveCount = Math.Max(1, saveCount);
    }

    public partial struct Color
    {
        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int) 0xFF000000));
        public static Color Blue => new Color(unchecked((int) 0xFF0000FF));

        public static implicit operator int(Color color) => color.ToArgb();
    }
}
