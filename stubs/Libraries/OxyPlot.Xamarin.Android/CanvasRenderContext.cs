// Stand-in for OxyPlot.Xamarin.Android's CanvasRenderContext: renders an OxyPlot model onto an Android canvas (which draws nothing here).
using System.Collections.Generic;
using Android.Graphics;

namespace OxyPlot.Xamarin.Android
{
    /// <summary>An OxyPlot render context over a canvas; sizes are in density-independent units.</summary>
    public class CanvasRenderContext : RenderContextBase
    {
        /// <summary>Pixels per unit, for drawing and for text.</summary>
        public CanvasRenderContext(double scale, double textScale)
        {
            Scale = scale;
            TextScale = textScale;
            RendersToScreen = true;
        }

        public double Scale { get; }

        public double TextScale { get; }

        /// <summary>The canvas drawn on.</summary>
        protected Canvas Canvas { get; private set; }

        /// <summary>Sets the canvas to draw on.</summary>
        public void SetTarget(Canvas canvas) => Canvas = canvas;

        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate,
            HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
        }

        /// <summary>Text size estimated from the font size (no fonts are loaded here): 0.6 em per character, 1.2 em per line.</summary>
        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text)) return OxySize.Empty;
            var lines = text.Split('\n');
            var longest = 0;
            foreach (var line in lines) longest = System.Math.Max(longest, line.Length);
            return new OxySize(longest * fontSize * 0.6, lines.Length * fontSize * 1.2);
        }
    }
}
