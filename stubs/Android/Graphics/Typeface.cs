// Stand-in for Android.Graphics.Typeface and TypefaceStyle: the default sans-serif font, plain or bold.
namespace Android.Graphics
{
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }

    /// <summary>A font face: the default family in a style.</summary>
    public sealed partial class Typeface : Java.Lang.Object
    {
        public static readonly Typeface Default = new Typeface(TypefaceStyle.Normal);
        public static readonly Typeface DefaultBold = new Typeface(TypefaceStyle.Bold);

        private Typeface(TypefaceStyle style) => Style = style;

        public TypefaceStyle Style { get; }

        public bool IsBold => Style == TypefaceStyle.Bold || Style == TypefaceStyle.BoldItalic;

        public static Typeface DefaultFromStyle(TypefaceStyle style) =>
            style == TypefaceStyle.Normal ? Default : style == TypefaceStyle.Bold ? DefaultBold : new Typeface(style);
    }
}
