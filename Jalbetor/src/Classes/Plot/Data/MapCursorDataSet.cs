/*
 * Draws a crosshair cursor on a map chart and fills a highlight shape whose form depends on the
 * view's grid mode. The crosshair is built in data coordinates across the view's MaxArea at the
 * cursor cell, converted to pixels and stroked. The same Path is then refilled with a rectangle
 * just around the current map's allowed data area (Multi), or a one-unit band along the cursor row
 * (Horizontal) or column (Vertical), and filled with FillColor. SetFillColor packs the alpha into
 * FillColor, which Draw uses unchanged.
 */
using Android.Graphics;
using MikePhil.Charting.Data;
using MikePhil.Charting.Util;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot.Data
{
    public class MapCursorDataSet : LineDataSet, IMapDrawableDataSet
    {
        private readonly Paint _paint;
        private readonly Path _filledPathBuffer = new Path();

        public MapCursorDataSet(string label) : base(null, label)
        {
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.SetStyle(Paint.Style.Fill);
            _paint.SetPathEffect(null);
        }

        #region Functions

        public void SetFillColor(Color color, int alpha)
        {
            FillAlpha = alpha;
            // The alpha replaces the colour's top byte, e.g. colour 0xFF00FF00 with alpha 0x40
            // gives 0x4000FF00.
            FillColor = (int)new Color(alpha << 24 | ((int)color & 0x00FFFFFF));
        }

        /// <summary>Draws with given canvas and the current data.</summary>
        /// <param name="c">Canvas to draw on.</param>
        /// <param name="view">The view we are drawing data for.</param>
        public virtual void Draw(Canvas c, MapView view)
        {
            Transformer trans = view.Plot.GetTransformer(AxisDependency);
            // The allowed area comes from the application's current map, not from the view.
            Rect allowed = MainApplication.CurrentMap.AllowedDataArea;
            Rect maxArea = view.MaxArea;
            ConfigMapGrid gridMode = view.GridMode;

            int alignCursorX = view.CursorX;
            int alignCursorY = view.CursorY;

            Path pathLine = _filledPathBuffer;
            pathLine.Reset();
            pathLine.MoveTo(maxArea.Left, alignCursorY); //y as constant val
            pathLine.LineTo(maxArea.Right, alignCursorY); //x axis
            pathLine.MoveTo(alignCursorX, maxArea.Top); //x as constant val
            pathLine.LineTo(alignCursorX, maxArea.Bottom); //y azis
            // The path is built in data units and converted to pixels only here, so the half-unit
            // and one-unit offsets below are also in data units.
            trans.PathValueToPixel(pathLine);
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.Color = new Color(Color);
            _paint.StrokeWidth = LineWidth;
            c.DrawPath(pathLine, _paint);

            // If the grid mode matches none of the branches, the path stays empty after Reset and
            // the fill draws nothing.
            pathLine.Reset();
            //drawing outside the axes
            if (gridMode == ConfigMapGrid.Multi)
            {
                // Grows the allowed area by one data unit on each side, so the filled rectangle
                // reaches past the data cells.
                pathLine.MoveTo(allowed.Left - 1.0f, allowed.Top - 1.0f);
                pathLine.LineTo(allowed.Right + 1.0f, allowed.Top - 1.0f);
                pathLine.LineTo(allowed.Right + 1.0f, allowed.Bottom + 1.0f);
                pathLine.LineTo(allowed.Left - 1.0f, allowed.Bottom + 1.0f);
            }
            else if (gridMode == ConfigMapGrid.Horizontal)
            {
                // A band one unit tall, centred on the cursor row and reaching one unit past the
                // allowed area at both ends.
                pathLine.MoveTo(allowed.Left - 1.0f, alignCursorY - 0.5f);
                pathLine.LineTo(allowed.Right + 1.0f, alignCursorY - 0.5f);
                pathLine.LineTo(allowed.Right + 1.0f, alignCursorY + 0.5f);
                pathLine.LineTo(allowed.Left - 1.0f, alignCursorY + 0.5f);
            }
            else if (gridMode == ConfigMapGrid.Vertical)
            {
                // A band one unit wide, centred on the cursor column, and the vertical counterpart
                // of the Horizontal band.
                pathLine.MoveTo(alignCursorX - 0.5f, allowed.Top - 1.0f);
                pathLine.LineTo(alignCursorX + 0.5f, allowed.Top - 1.0f);
                pathLine.LineTo(alignCursorX + 0.5f, allowed.Bottom + 1.0f);
                pathLine.LineTo(alignCursorX - 0.5f, allowed.Bottom + 1.0f);
            }
            pathLine.Close();
            trans.PathValueToPixel(pathLine);
            _paint.SetStyle(Paint.Style.Fill);
            _paint.Color = new Color(FillColor);
            c.DrawPath(pathLine, _paint);
        }

        #endregion
    }
}
