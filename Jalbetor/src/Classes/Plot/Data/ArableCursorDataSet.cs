using Android.Graphics;
using MikePhil.Charting.Data;
using MikePhil.Charting.Util;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot.Data
{
    /// <summary>
    /// Full-width crosshair at the cursor cell on a cross-section view.
    /// </summary>
    public sealed class ArableCursorDataSet : LineDataSet, IArableDrawableDataSet
    {
        private const float LINE_WIDTH = 1.0f;

        private readonly Paint _paint;
        private readonly Path _filledPathBuffer = new Path();

        #region Construction

        /// <summary>Line data to be used as cursor.</summary>
        /// <param name="label">Label of the data set.</param>
        public ArableCursorDataSet(string label) : base(null, label)
        {
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.StrokeWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(LINE_WIDTH);
            _paint.SetPathEffect(null);
        }

        #endregion

        #region Functions

        /// <summary>Draws with given canvas and the current data.</summary>
        /// <param name="c">Canvas to draw on.</param>
        /// <param name="view">The view we are drawing data for.</param>
        public void Draw(Canvas c, ArableView view)
        {
            Transformer trans = view.Plot.GetTransformer(AxisDependency);
            RectF rc = view.Plot.ContentRect;
            // The 0.5 offset puts the crosshair at the center of the cursor cell rather than on
            // its corner.
            MPPointD center = trans.GetPixelForValues(view.CursorX + 0.5f, view.CursorY + 0.5f);
            float x = (float)center.X;
            float y = (float)center.Y;

            Path p = _filledPathBuffer;
            p.Reset();
            p.MoveTo(rc.Left, y);
            p.LineTo(rc.Right, y); //x axis
            p.MoveTo(x, rc.Top);
            p.LineTo(x, rc.Bottom); //y azis
            // The color is read on every draw, so changes made through the base color setters take
            // effect without an override.
            _paint.Color = new Color(Color);
            c.DrawPath(p, _paint);
        }

        #endregion
    }
}
