/*
 * Draws an X-shaped cross at a chart point; BscanStrobeDataSet uses it to mark a strobe's
 * amplitude. The outline is a list of line segments in units of the marker size. On each Draw they
 * are scaled, shifted to the point plus Offset, and stroked with one anti-aliased paint into a
 * reused Path.
 */
using System;
using Android.Graphics;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Util;

namespace Jalbetor.Classes.Plot.Components
{
    public class StrobeAmplitudeMarker : Java.Lang.Object, IMarker
    {
        private readonly Paint _renderPaint;
        /// <summary>
        /// Reused by every Draw; Reset clears the previous cross first.
        /// </summary>
        private readonly Path _generatePathBuffer = new Path();
        private readonly float _size;
        private readonly float[] _shapePoints;

        /// <summary>
        /// Returned for every point by GetOffsetForDrawingAtPoint and added to the point in Draw,
        /// so changing it shifts the cross away from the entry.
        /// </summary>
        public MPPointF Offset { get; } = new MPPointF();

        public StrobeAmplitudeMarker(float size, Color color)
        {
            // The size is given in dp and kept in pixels; each stroke spans that size along both
            // axes.
            _size = MikePhil.Charting.Util.Utils.ConvertDpToPixel(size);
            _renderPaint = new Paint(PaintFlags.AntiAlias);
            _renderPaint.SetStyle(Paint.Style.Stroke);
            _renderPaint.StrokeWidth = 1.2f;
            _renderPaint.Color = color;
            _shapePoints = GetMarkerOutline();
        }

        public MPPointF GetOffsetForDrawingAtPoint(float posX, float posY)
        {
            return Offset;
        }

        public void Draw(Canvas canvas, float posX, float posY)
        {
            var offset = GetOffsetForDrawingAtPoint(posX, posY);
            var offsetX = (float)(posX + offset.X);
            var offsetY = (float)(posY + offset.Y);
            // Four floats per segment (start x, start y, end x, end y), so the eight-value outline
            // gives two segments.
            var count = _shapePoints.Length/4;
            var path = _generatePathBuffer;

            path.Reset();

            for (var i = 0; i < count; i++)
            {
                // With a size of 10 px at (100, 50), the first segment runs from (95, 45) to (105,
                // 55) and the second from (105, 45) to (95, 55).
                var segmStartX = offsetX + _shapePoints[4 * i] * _size;
                var segmStartY = offsetY + _shapePoints[4 * i + 1] * _size;
                path.MoveTo(segmStartX, segmStartY);
                var segmEndX = offsetX + _shapePoints[4 * i + 2] * _size;
                var segmEndY = offsetY + _shapePoints[4 * i + 3] * _size;
                path.LineTo(segmEndX, segmEndY);
            }

            canvas.DrawPath(path, _renderPaint);
        }

        /// <summary>
        /// The cross does not depend on the highlighted entry, so nothing is updated here.
        /// </summary>
        public void RefreshContent(Entry e, Highlight highlight)
        { 
        }

        private float[] GetMarkerOutline()
        {
            // Two diagonals of a unit square centred on the point.
            return new float[] { -.5f, -.5f,
                                0.5f, 0.5f, 
                                0.5f, -.5f, 
                                -.5f, 0.5f };
        }
    }
}
