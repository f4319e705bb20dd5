/*
 * Draws the cursor on a B-scan chart in one of three styles, chosen by the view's cursor type
 * setting. The cursor position, and for the area style the selection rectangle and the real cursor
 * point, are read from the view and converted with ToMeasureValue into the view's measure unit.
 * The chart transformer then maps them to pixels. The standard style draws full crosshair lines
 * across the content rectangle, and the centre style draws short ticks from the left and top edges
 * plus a small cross at the cursor. The area style draws a dashed rectangle, solid corner brackets
 * and a gapped cross, stroked twice in two target colours offset by half the line thickness. All
 * sizes are fixed dp values converted to pixels once in the constructor, and one Path and Paint
 * are shared by every style.
 */
using Android.Graphics;
using CoreLibrary;
using CoreLibrary.Utils;
using MikePhil.Charting.Data;
using MikePhil.Charting.Util;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot.Data
{
    public sealed class BscanCursorDataSet : LineDataSet, IBscanDrawableDataSet
    {
        private const float LINE_WIDTH = 1.0f;

        #region Fields

        private readonly Paint _paint;
        /// <summary>
        /// Stroke width in pixels for cursor lines; the dashed rectangle and the offset of the
        /// two-colour cross use half of it.
        /// </summary>
        private readonly float _thickness;
        private readonly float _targetTickLength;
        private readonly float _targetCrossLength;
        private readonly float _areaCrossLength;
        private readonly float _areaCrossGap;
        private readonly float _areaCornerLength;

        #endregion

        #region Construction

        /// <summary>Line data to be used as cursor.</summary>
        /// <param name="label">Label of the data set.</param>
        public BscanCursorDataSet(string label) : base(null, label)
        {
            _thickness = MikePhil.Charting.Util.Utils.ConvertDpToPixel(LINE_WIDTH);
            // Length of the edge ticks in the Center style.
            _targetTickLength = MikePhil.Charting.Util.Utils.ConvertDpToPixel(15);
            // Half-length of each arm of the Center style cross.
            _targetCrossLength = MikePhil.Charting.Util.Utils.ConvertDpToPixel(10);
            // Length of each arm of the Area style cross, measured outside its central gap.
            _areaCrossLength = MikePhil.Charting.Util.Utils.ConvertDpToPixel(10);
            // Width of the empty gap in the middle of the Area cross; half of it is left on each
            // side of the centre.
            _areaCrossGap = MikePhil.Charting.Util.Utils.ConvertDpToPixel(6);
            // Length of each leg of the Area style corner brackets.
            _areaCornerLength = MikePhil.Charting.Util.Utils.ConvertDpToPixel(5);
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.SetStyle(Paint.Style.Stroke);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Colours of the two side-by-side strokes of the Area cross; only the Area branch reads
        /// them.
        /// </summary>
        public Color TargetColor1 { get; set; }
        public Color TargetColor2 { get; set; }

        #endregion

        #region Functions

        /// <summary>
        /// Shared by all cursor styles; each branch resets it before building its shape.
        /// </summary>
        private readonly Path _filledPathBuffer = new Path();

        /// <summary>Draws with given canvas and the current data.</summary>
        /// <param name="c">Canvas to draw on.</param>
        /// <param name="view">The view we are drawing data for.</param>
        public void Draw(Canvas c, BscanView view)
        {
            MeasureUnit unit = view.Unit;
            Transformer trans = view.Plot.GetTransformer(AxisDependency);
            RectF rc = view.Plot.ContentRect;
            // Cursor coordinates are converted into the view's current measure unit before being
            // mapped to pixels.
            MPPointD center = trans.GetPixelForValues((float)CoreLibrary.Utils.MathHelper.ToMeasureValue(view.CursorXUnit, unit), (float)CoreLibrary.Utils.MathHelper.ToMeasureValue(view.CursorYUnit, unit));
            float x = (float)center.X;
            float y = (float)center.Y;

            Path p = _filledPathBuffer;
            // A cursor type that matches no case draws nothing.
            switch (view.Config.CursorType)
            {
                case ConfigCursorType.Standard:
                    p.Reset();
                    p.MoveTo(rc.Left, y); // x at constant
                    p.LineTo(rc.Right, y); // x axis

                    p.MoveTo(x, rc.Top); // y at constant
                    p.LineTo(x, rc.Bottom); // y axis
                    // Each branch sets colour, width and path effect again, because the Area
                    // branch leaves the shared paint with half width, dashes or a target colour.
                    _paint.Color = new Color(Color);
                    _paint.StrokeWidth = _thickness;
                    _paint.SetPathEffect(null);
                    c.DrawPath(p, _paint);
                    break;

                case ConfigCursorType.Center:
                    p.Reset();
                    p.MoveTo(rc.Left, y); // x at constant
                    // Only a short tick at the left edge marks the cursor row; the line does not
                    // cross the content area.
                    p.LineTo(rc.Left + _targetTickLength, y); // x axis
                    p.MoveTo(x - _targetCrossLength, y); // x at constant
                    p.LineTo(x + _targetCrossLength, y); // x axis

                    p.MoveTo(x, rc.Top); // y at constant
                    p.LineTo(x, rc.Top + _targetTickLength); // y axis
                    p.MoveTo(x, y - _targetCrossLength); // y at constant
                    p.LineTo(x, y + _targetCrossLength); // y axis
                    _paint.Color = new Color(Color);
                    _paint.StrokeWidth = _thickness;
                    _paint.SetPathEffect(null);
                    c.DrawPath(p, _paint);
                    break;

                case ConfigCursorType.Area:
                    var selectedArea = view.CursorAreaUnit;

                    // Same looking gap regardless of going x or y up/down and line length
                    float extra = _areaCrossGap * 0.5f;

                    // The two opposite corners of the selected area map to pixel corners (rx1,
                    // ry1) and (rx2, ry2), which the rectangle and the brackets use.
                    MPPointD p1 = trans.GetPixelForValues((float)CoreLibrary.Utils.MathHelper.ToMeasureValue(((double)selectedArea.Left), unit), (float)CoreLibrary.Utils.MathHelper.ToMeasureValue(((double)selectedArea.Top), unit));
                    float rx1 = (float)p1.X;
                    float ry1 = (float)p1.Y;

                    MPPointD p2 = trans.GetPixelForValues((float)CoreLibrary.Utils.MathHelper.ToMeasureValue(((double)selectedArea.Right), unit), (float)CoreLibrary.Utils.MathHelper.ToMeasureValue(((double)selectedArea.Bottom), unit));
                    float rx2 = (float)p2.X;
                    float ry2 = (float)p2.Y;

                    // The cross uses RealCursorXUnit and RealCursorYUnit, not the CursorXUnit and
                    // CursorYUnit used by the other styles.
                    MPPointD pX = trans.GetPixelForValues((float)CoreLibrary.Utils.MathHelper.ToMeasureValue(view.RealCursorXUnit, unit), (float)CoreLibrary.Utils.MathHelper.ToMeasureValue(view.RealCursorYUnit, unit));

                    float px = (float)pX.X;
                    float py = (float)pX.Y;

                    p.Reset();
                    p.MoveTo(rx1, ry1);
                    p.LineTo(rx2, ry1);
                    p.LineTo(rx2, ry2);
                    p.LineTo(rx1, ry2);
                    p.Close();
                    _paint.Color = new Color(Color);
                    _paint.StrokeWidth = _thickness * 0.5f;
                    // Outline dashes are 10 px on and 10 px off, at half the normal thickness.
                    _paint.SetPathEffect(new DashPathEffect(new float[] { 10.0f, 10.0f }, 0.0f));
                    c.DrawPath(p, _paint);

                    p.Reset();
                    // Each corner gets an L-shaped bracket with legs of _areaCornerLength along
                    // its two edges; the legs point into the rectangle when rx1 < rx2 and ry1 <
                    // ry2 in pixels.
                    p.MoveTo(rx1, ry1 + _areaCornerLength);
                    p.LineTo(rx1, ry1);
                    p.LineTo(rx1 + _areaCornerLength, ry1);
                    p.MoveTo(rx1, ry2 - _areaCornerLength);
                    p.LineTo(rx1, ry2);
                    p.LineTo(rx1 + _areaCornerLength, ry2);
                    p.MoveTo(rx2, ry1 + _areaCornerLength);
                    p.LineTo(rx2, ry1);
                    p.LineTo(rx2 - _areaCornerLength, ry1);
                    p.MoveTo(rx2, ry2 - _areaCornerLength);
                    p.LineTo(rx2, ry2);
                    p.LineTo(rx2 - _areaCornerLength, ry2);
                    _paint.StrokeWidth = _thickness;
                    _paint.SetPathEffect(null);
                    c.DrawPath(p, _paint);
                    float halfThickness = _thickness * 0.5f;

                    p.Reset();
                    // First pass: four arms around (px, py), each starting extra pixels from the
                    // centre and _areaCrossLength long, shifted by -halfThickness across the arm;
                    // e.g. with a length of 10 px and a gap of 6 px, the left arm runs from px-13
                    // to px-3.
                    p.MoveTo(px - _areaCrossLength - extra, py - halfThickness);
                    p.LineTo(px - extra, py - halfThickness);
                    p.MoveTo(px + _areaCrossLength + extra, py - halfThickness);
                    p.LineTo(px + extra, py - halfThickness);
                    p.MoveTo(px - halfThickness, py - _areaCrossLength - extra);
                    p.LineTo(px - halfThickness, py - extra);
                    p.MoveTo(px - halfThickness, py + _areaCrossLength + extra);
                    p.LineTo(px - halfThickness, py + extra);
                    _paint.Color = TargetColor1;
                    _paint.SetPathEffect(null);
                    c.DrawPath(p, _paint);

                    // Second pass: the same arms shifted by +halfThickness in TargetColor2, so the
                    // two passes lie side by side as a two-colour cross.
                    p.Reset();
                    p.MoveTo(px - _areaCrossLength - extra, py + halfThickness);
                    p.LineTo(px - extra, py + halfThickness);
                    p.MoveTo(px + _areaCrossLength + extra, py + halfThickness);
                    p.LineTo(px + extra, py + halfThickness);
                    p.MoveTo(px + halfThickness, py - _areaCrossLength - extra);
                    p.LineTo(px + halfThickness, py - extra);
                    p.MoveTo(px + halfThickness, py + _areaCrossLength + extra);
                    p.LineTo(px + halfThickness, py + extra);
                    _paint.Color = TargetColor2;
                    _paint.SetPathEffect(null);
                    c.DrawPath(p, _paint);
                    break;
            }
        }
        #endregion
    }
}
