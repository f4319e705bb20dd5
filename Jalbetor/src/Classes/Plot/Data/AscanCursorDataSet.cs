/*
 * Draws a vertical cursor line, 1 dp wide and anti-aliased, across the whole content height of the
 * view's plot. It sits at the pixel x of the view's cursor value and uses this data set's color.
 */
namespace Jalbetor.Classes.Plot.Data
{
    using Android.Graphics;
    using Jalbetor.UI.Plots;
    using MikePhil.Charting.Charts;
    using MikePhil.Charting.Data;
    using MikePhil.Charting.Util;

    public sealed class AscanCursorDataSet : LineDataSet, IAscanDrawableDataSet
    {
        private const float LINE_WIDTH = 1.0f;

        private readonly Paint _paint;
        private readonly Path _filledPathBuffer = new Path();

        public AscanCursorDataSet(string label) : base(null, label)
        {
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.StrokeWidth = Utils.ConvertDpToPixel(LINE_WIDTH);
            _paint.SetPathEffect(null);
        }

        #region Implementation of IAscanDrawableDataSet

        public void Draw(Canvas c, AscanView view)
        {
            if (!view.Config.ArableView) return;

            var transformer = view.Plot.GetTransformer(AxisDependency);
            var contentRect = view.Plot.ContentRect;

            // Only the X of the transformed point is used, and the y argument just completes the
            // call. The value is shifted by half a unit, so a CursorX of 10 is drawn at x value
            // 10.5.
            var x = (float)transformer.GetPixelForValues(view.CursorX + 0.5f, view.VisualArea.Top).X;
            var path = _filledPathBuffer;
            path.Reset();
            path.MoveTo(x, contentRect.Top);
            path.LineTo(x, contentRect.Bottom);
            // The color is copied from the data set on every draw, so a new Color shows on the
            // next frame.
            _paint.Color = new Color(Color);
            c.DrawPath(path, _paint);
        }

        #endregion
    }
}
