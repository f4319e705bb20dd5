// Stand-in for Android.Graphics.RectF: a rectangle with float edges.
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

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>Moves the edges inward by dx and dy (outward when negative).</summary>
        public void Inset(float dx, float dy)
        {
            Left += dx;
            Top += dy;
            Right -= dx;
            Bottom -= dy;
        }

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;
    }
}
