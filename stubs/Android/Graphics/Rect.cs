// Stand-in for Android.Graphics.Rect: an integer rectangle.
namespace Android.Graphics
{
    /// <summary>A rectangle with integer edges.</summary>
    public sealed partial class Rect : Java.Lang.Object
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;
    }
}
