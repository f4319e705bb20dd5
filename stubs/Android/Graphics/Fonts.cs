// Stand-in for the host's font: the system's sans-serif TrueType files handed to PDFsharp, for text widths and PDF text.
using System;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace Android.Graphics
{
    /// <summary>The default font, plain and bold, from DejaVu Sans (else the app's Assets/fonts, else any system .ttf).</summary>
    internal static class Fonts
    {
        private const string Family = "Sans";
        private static readonly object Lock = new object();
        private static bool _ready;
        private static string _regular, _bold;
        private static XGraphics _measure;

        /// <summary>Whether a font file was found (without one, widths are estimated and PDF text is left out).</summary>
        public static bool Available
        {
            get
            {
                lock (Lock)
                {
                    if (_ready) return _regular != null;
                    _ready = true;
                    var dejavu = "/usr/share/fonts/truetype/dejavu";
                    _regular = First(System.IO.Path.Combine(dejavu, "DejaVuSans.ttf"), System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "fonts"), "/usr/share/fonts");
                    _bold = First(System.IO.Path.Combine(dejavu, "DejaVuSans-Bold.ttf")) ?? _regular;
                    if (_regular != null && GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new Resolver();
                    return _regular != null;
                }
            }
        }

        /// <summary>The PDFsharp font for the paint's typeface and text size.</summary>
        public static XFont Font(Paint paint) =>
            new XFont(Family, Math.Max(0.1f, paint.TextSize), paint.Typeface?.IsBold == true || paint.FakeBoldText ? XFontStyleEx.Bold : XFontStyleEx.Regular);

        /// <summary>The width of the text drawn with the paint.</summary>
        public static float Measure(string text, Paint paint)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            if (!Available) return 0.55f * paint.TextSize * text.Length;
            lock (Lock)
            {
                _measure = _measure ?? XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
                return (float) _measure.MeasureString(text, Font(paint)).Width;
            }
        }

        /// <summary>The first .ttf: a file itself, or the first in a folder (searched in depth).</summary>
        private static string First(params string[] candidates)
        {
            foreach (var c in candidates)
            {
                if (File.Exists(c)) return c;
                if (Directory.Exists(c))
                {
                    var file = Directory.EnumerateFiles(c, "*.ttf", SearchOption.AllDirectories).OrderBy(f => f.Length).FirstOrDefault();
                    if (file != null) return file;
                }
            }
            return null;
        }

        private sealed class Resolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new FontResolverInfo(bold ? "bold" : "regular");

            public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName == "bold" ? _bold : _regular);
        }
    }
}
