// Stand-in for Android.Graphics.RectF, PointF and Point: a float rectangle and points.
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

        public RectF(RectF r) => Set(r);

        public RectF(Rect r) => Set(r.Left, r.Top, r.Right, r.Bottom);

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;

        public bool IsEmpty => Left >= Right || Top >= Bottom;

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public void Set(RectF src) => Set(src.Left, src.Top, src.Right, src.Bottom);

        /// <summary>Moves the edges inwards by dx and dy (outwards when negative).</summary>
        public void Inset(float dx, float dy) => Set(Left + dx, Top + dy, Right - dx, Bottom - dy);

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

    /// <summary>A point with integer coordinates.</summary>
    public partial class Point : Java.Lang.Object
    {
        public int X;
        public int Y;

        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
