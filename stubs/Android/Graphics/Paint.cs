// Stand-in for Android.Graphics.Paint: how shapes and text are drawn (colour, style, stroke, text size, typeface).
using System;

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4,
        UnderlineText = 8,
        StrikeThruText = 16,
        FakeBoldText = 32,
        LinearText = 64,
        SubpixelText = 128
    }

    public enum PaintHinting
    {
        Off = 0,
        On = 1
    }

    /// <summary>Drawing settings.</summary>
    public partial class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public Paint(PaintFlags flags) => Flags = flags;

        public Paint(Paint paint)
        {
            // A null paint gives a default Paint here, while Android's copy constructor throws
            // NullPointerException.
            if (paint == null) return;
            Flags = paint.Flags;
            Color = paint.Color;
            StrokeWidth = paint.StrokeWidth;
            TextSize = paint.TextSize;
            TextAlign = paint.TextAlign;
            Hinting = paint.Hinting;
            CurrentStyle = paint.CurrentStyle;
            Typeface = paint.Typeface;
            PathEffect = paint.PathEffect;
            Xfermode = paint.Xfermode;
        }

        public PaintFlags Flags { get; set; }

        public bool AntiAlias
        {
            get => Flags.HasFlag(PaintFlags.AntiAlias);
            set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias;
        }

        public bool FakeBoldText
        {
            get => Flags.HasFlag(PaintFlags.FakeBoldText);
            set => Flags = value ? Flags | PaintFlags.FakeBoldText : Flags & ~PaintFlags.FakeBoldText;
        }

        public bool SubpixelText
        {
            get => Flags.HasFlag(PaintFlags.SubpixelText);
            set => Flags = value ? Flags | PaintFlags.SubpixelText : Flags & ~PaintFlags.SubpixelText;
        }

        public PaintHinting Hinting { get; set; }

        /// <summary>The colour (opaque black by default).</summary>
        public Color Color { get; set; } = Color.Black;

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; } = 12f;

        public Align TextAlign { get; set; } = Align.Left;

        public Typeface Typeface { get; private set; }

        public PathEffect PathEffect { get; private set; }

        public Xfermode Xfermode { get; private set; }

        internal Style CurrentStyle { get; private set; } = Style.Fill;

        public Style GetStyle() => CurrentStyle;

        public void SetStyle(Style style) => CurrentStyle = style;

        public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        public PathEffect SetPathEffect(PathEffect effect) => PathEffect = effect;

        public Xfermode SetXfermode(Xfermode xfermode) => Xfermode = xfermode;

        /// <summary>The width of the text in pixels, from the font's metrics.</summary>
        public float MeasureText(string text) => Fonts.Measure(text, this);

        /// <summary>How text is aligned to its x position.</summary>
        public sealed partial class Align : Java.Lang.Object
        {
            public static readonly Align Left = new Align();
            public static readonly Align Center = new Align();
            public static readonly Align Right = new Align();

            private Align()
            {
            }
        }

        /// <summary>Whether shapes are filled, stroked or both.</summary>
        public sealed partial class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();
            public static readonly Style FillAndStroke = new Style();

            private Style()
            {
            }
        }
    }
}
