// Stand-in for Android.Text.StaticLayout, Layout (with Alignment) and TextPaint: text wrapped to a width and drawn line by line on a canvas (a PDF page's too).
using System.Collections.Generic;
using Android.Graphics;

namespace Android.Text
{
    /// <summary>The paint that text layouts use.</summary>
    public partial class TextPaint : Paint
    {
        public TextPaint()
        {
        }

        public TextPaint(Paint p) : base(p)
        {
        }
    }

    /// <summary>Text laid out in lines.</summary>
    public abstract partial class Layout : Java.Lang.Object
    {
        /// <summary>How lines sit in the width: normal (left), centred or opposite (right).</summary>
        public sealed partial class Alignment : Java.Lang.Object
        {
            public static readonly Alignment AlignNormal = new Alignment();
            public static readonly Alignment AlignCenter = new Alignment();
            public static readonly Alignment AlignOpposite = new Alignment();

            private Alignment()
            {
            }
        }
    }

    /// <summary>Text wrapped at word boundaries to a width; drawn from the canvas's origin down.</summary>
    public partial class StaticLayout : Layout
    {
        private readonly TextPaint _paint;
        private readonly Alignment _align;
        private readonly float _spacingMult, _spacingAdd;
        private readonly List<string> _lines = new List<string>();

        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
            : this(source, 0, source.Length, paint, width, align, spacingmult, spacingadd)
        {
        }

        private StaticLayout(string source, int start, int end, TextPaint paint, int width, Alignment align, float spacingMult, float spacingAdd)
        {
            _paint = paint;
            Width = width;
            _align = align ?? Alignment.AlignNormal;
            _spacingMult = spacingMult;
            _spacingAdd = spacingAdd;
            foreach (var paragraph in source.Substring(start, end - start).Split('\n')) Wrap(paragraph);
        }

        public int Width { get; }

        /// <summary>Font ascent and descent of the sans-serif face, as parts of the text size.</summary>
        private const float Ascent = 0.93f, Descent = 0.24f;

        private float LineHeight => _paint.TextSize * (Ascent + Descent) * _spacingMult + _spacingAdd;

        /// <summary>Draws each line with its top at the line's offset from y 0.</summary>
        public void Draw(Canvas canvas)
        {
            var paint = new Paint(_paint) { TextAlign = Paint.Align.Left };
            for (var i = 0; i < _lines.Count; i++)
            {
                var x = 0f;
                if (_align != Alignment.AlignNormal)
                {
                    var free = Width - paint.MeasureText(_lines[i]);
                    x = _align == Alignment.AlignCenter ? free / 2 : free;
                }
                canvas.DrawText(_lines[i], x, i * LineHeight + _paint.TextSize * Ascent, paint);
            }
        }

        /// <summary>Breaks a paragraph into lines no wider than Width, at spaces, or inside a word too long for a line.</summary>
        private void Wrap(string paragraph)
        {
            var line = "";
            foreach (var word in paragraph.Split(' '))
            {
                var candidate = line.Length == 0 ? word : line + " " + word;
                if (_paint.MeasureText(candidate) <= Width)
                {
                    line = candidate;
                    continue;
                }
                if (line.Length > 0) _lines.Add(line);
                line = word;
                while (line.Length > 1 && _paint.MeasureText(line) > Width)
                {
                    var n = line.Length - 1;
                    while (n > 1 && _paint.MeasureText(line.Substring(0, n)) > Width) n--;
                    _lines.Add(line.Substring(0, n));
                    line = line.Substring(n);
                }
            }
            _lines.Add(line);
        }

        /// <summary>Builds a StaticLayout step by step.</summary>
        public sealed partial class Builder : Java.Lang.Object
        {
            private readonly string _source;
            private readonly int _start, _end, _width;
            private readonly TextPaint _paint;
            private Alignment _align = Alignment.AlignNormal;
            private float _spacingAdd, _spacingMult = 1f;

            private Builder(string source, int start, int end, TextPaint paint, int width)
            {
                _source = source;
                _start = start;
                _end = end;
                _paint = paint;
                _width = width;
            }

            public static Builder Obtain(string source, int start, int end, TextPaint paint, int width) => new Builder(source, start, end, paint, width);

            public Builder SetAlignment(Alignment alignment)
            {
                _align = alignment;
                return this;
            }

            public Builder SetLineSpacing(float spacingAdd, float spacingMult)
            {
                _spacingAdd = spacingAdd;
                _spacingMult = spacingMult;
                return this;
            }

            public StaticLayout Build() => new StaticLayout(_source, _start, _end, _paint, _width, _align, _spacingMult, _spacingAdd);
        }
    }
}
