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

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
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

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int) 0xFF000000));
        public static Color White => new Color(unchecked((int) 0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int) 0xFFFF0000));
        public static Color Green => new Color(unchecked((int) 0xFF00FF00));
        public static Color Blue => new Color(unchecked((int) 0xFF0000FF));

        /// <summary>A colour from "#RRGGBB" or "#AARRGGBB" (also "#RGB", "#ARGB").</summary>
        public static Color ParseColor(string colorString)
        {
            // Unlike Android, which parses only "#RRGGBB" and "#AARRGGBB" and otherwise looks up
            // colour names such as "red", this accepts short forms and hex without "#" and throws
            // for any name.
            var hex = colorString.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                var sb = new System.Text.StringBuilder();
                foreach (var c in hex) sb.Append(c).Append(c);
                hex = sb.ToString();
            }
            if (hex.Length == 6) hex = "FF" + hex;
            if (hex.Length != 8) throw new Java.Lang.IllegalArgumentException("Unknown color");
            return new Color(unchecked((int) System.Convert.ToUInt32(hex, 16)));
        }

        public static implicit operator int(Color color) => color.ToArgb();
    }
}
