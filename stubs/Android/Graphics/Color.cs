// Stand-in for Android.Graphics.Color: an ARGB colour.
namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public partial struct Color
    {
        public Color(int argb)
        {
            A = (byte) (argb >> 24);
            R = (byte) (argb >> 16);
            G = (byte) (argb >> 8);
            B = (byte) argb;
        }

        public Color(int r, int g, int b, int a)
        {
            R = (byte) r;
            G = (byte) g;
            B = (byte) b;
            A = (byte) a;
        }

        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        /// <summary>A colour from alpha, red, green and blue.</summary>
        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
    }
}
