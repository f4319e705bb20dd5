// Stand-in for Android.Graphics.RectF, PointF and TypefaceStyle: float rectangle and point.
namespace Android.Graphics
{
    /// <summary>A rectangle with float edges.</summary>
    public partial class RectF : Java.Lang.Object
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom) => Set(left, top, right, bottom);

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>Moves the edges inwards by dx and dy (outwards when negative).</summary>
        public void Inset(float dx, float dy)
        {
            Left += dx;
            Top += dy;
            Right -= dx;
            Bottom -= dy;
        }
    }

    /// <summary>A point with float coordinates.</summary>
    public partial class PointF : Java.Lang.Object
    {
        public float X;
        public float Y;

        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>Styles of a typeface.</summary>
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }
}
