// Stand-in for Android.Graphics.PointF and TypefaceStyle.
namespace Android.Graphics
{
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
