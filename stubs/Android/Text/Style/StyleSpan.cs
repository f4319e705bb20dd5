// Stand-in for Android.Text.Style.StyleSpan: a span that sets the typeface style (bold, italic) of its text.
using Android.Graphics;

namespace Android.Text.Style
{
    /// <summary>Sets the style of the text it spans.</summary>
    public partial class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(TypefaceStyle style) => Style = style;

        /// <summary>The style given.</summary>
        public TypefaceStyle Style { get; }
    }
}
