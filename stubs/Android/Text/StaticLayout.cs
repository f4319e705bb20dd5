// Stand-in for Android.Text.Layout, StaticLayout and TextPaint: text broken into lines of a width and drawn line by line on a canvas.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Java.Lang;

namespace Android.Text
{
    /// <summary>Paint for text.</summary>
    public partial class TextPaint : Paint
    {
        public TextPaint()
        {
        }

        /// <summary>A text paint with the colour and text size of another paint.</summary>
        public TextPaint(Paint p)
        {
            Color = p.Color;
            TextSize = p.TextSize;
        }
    }

    /// <summary>Text laid out in lines.</summary>
    public abstract partial class Layout : Java.Lang.Object
    {
        /// <summary>How lines are aligned.</summary>
        public sealed partial class Alignment : Java.Lang.Object
        {
            public static readonly Alignment AlignNormal = new Alignment();
            public static readonly Alignment AlignOpposite = new Alignment();
            public static readonly Alignment AlignCenter = new Alignment();

            private Alignment()
            {
            }
        }
    }

    /// <summary>Text broken at spaces (and new lines) into lines no wider than a width, for a paint whose letters are taken as half its text size wide.</summary>
    public partial class StaticLayout : Layout
    {
        private readonly List<string> _lines = new List<string>();
        private readonly TextPaint _paint;
        private readonly Alignment _align;
        private readonly float _lineHeight;

        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
            : this(source ?? "", paint, width, align, spacingmult, spacingadd)
        {
        }

        public StaticLayout(ICharSequence source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
            : this(source?.ToString() ?? "", paint, width, align, spacingmult, spacingadd)
        {
        }

        private StaticLayout(string text, TextPaint paint, int width, Alignment align, float spacingMult, float spacingAdd)
        {
            _paint = paint;
            _align = align ?? Alignment.AlignNormal;
            Width = width;
            _lineHeight = paint.TextSize * 1.2f * spacingMult + spacingAdd;
            foreach (var paragraph in text.Replace("\r", "").Split('\n'))
            {
                var line = "";
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && TextWidth(candidate) > width)
                    {
                        _lines.Add(line);
                        candidate = word;
                    }
                    line = candidate;
                }
                _lines.Add(line);
            }
        }

        /// <summary>The width lines are broken at.</summary>
        public int Width { get; }

        public int LineCount => _lines.Count;

        /// <summary>The height of all lines.</summary>
        public int Height => (int) System.Math.Ceiling(_lines.Count * _lineHeight);

        /// <summary>The text of a line.</summary>
        internal string GetLineText(int line) => _lines[line];

        private float TextWidth(string text) => text.Length * _paint.TextSize * 0.5f;

        /// <summary>Draws each line at its baseline, placed as the alignment says.</summary>
        public void Draw(Canvas canvas)
        {
            for (var i = 0; i < _lines.Count; i++)
            {
                var free = Width - TextWidth(_lines[i]);
                var x = _align == Alignment.AlignCenter ? free / 2 : _align == Alignment.AlignOpposite ? free : 0;
                canvas.DrawText(_lines[i], x, i * _lineHeight + _paint.TextSize, _paint);
            }
        }

        /// <summary>Builds a static layout.</summary>
        public sealed partial class Builder : Java.Lang.Object
        {
            private string _text;
            private TextPaint _paint;
            private int _width;
            private Alignment _align = Alignment.AlignNormal;
            private float _spacingAdd, _spacingMult = 1f;

            private Builder()
            {
            }

            /// <summary>A builder for the text from start to end.</summary>
            public static Builder Obtain(string source, int start, int end, TextPaint paint, int width) =>
                new Builder { _text = source.Substring(start, end - start), _paint = paint, _width = width };

            public static Builder Obtain(ICharSequence source, int start, int end, TextPaint paint, int width) => Obtain(source.ToString(), start, end, paint, width);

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

            public StaticLayout Build() => new StaticLayout(_text, _paint, _width, _align, _spacingMult, _spacingAdd);
        }
    }
}
