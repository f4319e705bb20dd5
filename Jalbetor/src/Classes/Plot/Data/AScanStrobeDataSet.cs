/*
 * Draws a strobe over an A-scan chart as a horizontal segment from X0 to X1 at height Y, taken
 * from a Strobe1D. Draw maps both ends to pixels and strokes the segment with a vertical tick at
 * each end, plus an optional outer pair of ticks. If the strobe has an amplitude, it adds a
 * full-height vertical marker at that position, and if the strobe is selected it adds filled
 * triangular arrows just outside the ends. One Path buffer is reset and reused for each pass, and
 * the Paint style switches between Stroke and FillAndStroke to suit each shape. LineWidth and
 * SetColor keep the private paint in step with the data set's settings.
 */
using Android.Graphics;
using CoreLibrary;
using CoreLibrary.Utils;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Util;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;
using System;

namespace Jalbetor.Classes.Plot.Data
{
    public sealed class AscanStrobeDataSet : LineDataSet, IAscanDrawableDataSet
    {
        private readonly Paint _paint;
        private readonly Strobe1D _strobe;
        /// <summary>
        /// Half the height of each end tick in pixels (3 dp); it also sets the size of the
        /// selection arrows.
        /// </summary>
        private readonly double _tickSize;
        /// <summary>
        /// Pixel distance (3 dp) between the inner and outer ticks, and the unit for how far the
        /// selection arrows sit outside the segment.
        /// </summary>
        private readonly float _tickOffset;
        private readonly Path _pathBuffer = new Path();

        #region Construction

        /// <summary>One dimensional data set.</summary>
        /// <param name="strobe">The strobe to take the data from.</param>
        /// <param name="label">Label of the data set.</param>
        public AscanStrobeDataSet(Strobe1D strobe, string label) : base(null, label)
        {
            _strobe = strobe;
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.SetPathEffect(null);
            _tickSize = MikePhil.Charting.Util.Utils.ConvertDpToPixel(3);
            _tickOffset = MikePhil.Charting.Util.Utils.ConvertDpToPixel(3);
        }

        #endregion

        #region Properties

        public bool Enabled { get; set; }
        /// <summary>
        /// When true, Draw adds a second tick just outside each end.
        /// </summary>
        public bool DrawTwoTicks { get; set; }

        public override float LineWidth
        {
            get => base.LineWidth;
            set
            {
                base.LineWidth = value;
                _paint.StrokeWidth = LineWidth;
            }
        }

        #endregion

        #region Functions

        public override void SetColor(int color, int alpha)
        {
            base.SetColor(color, alpha);
            _paint.Color = new Color(Color);
        }

        public void Draw(Canvas c, AscanView view)
        {
            AscanConfig config = view.Config;
            AscanChart plot = view.Plot;
            Transformer trans = plot.GetTransformer(AxisDependency);
            RectF rc = plot.ContentRect;

            Path pathBuffer = _pathBuffer;
            pathBuffer.Reset();

            // Both ends share the strobe's Y; in Abs representation it is mirrored to positive,
            // matching how the trace is drawn.
            MPPointD start = trans.GetPixelForValues(_strobe.X0, (config.Representation == ConfigAscanRepresentation.Abs) ? Math.Abs(_strobe.Y) : _strobe.Y);
            MPPointD end = trans.GetPixelForValues(_strobe.X1, (config.Representation == ConfigAscanRepresentation.Abs) ? Math.Abs(_strobe.Y) : _strobe.Y);

            pathBuffer.MoveTo((float)start.X, (float)start.Y);
            pathBuffer.LineTo((float)end.X, (float)end.Y);

            // Each tick is centred on its end point and reaches _tickSize pixels above and below
            // it.
            pathBuffer.MoveTo((float)start.X, (float)(start.Y - _tickSize));
            pathBuffer.LineTo((float)start.X, (float)(start.Y + _tickSize));

            pathBuffer.MoveTo((float)end.X, (float)(end.Y - _tickSize));
            pathBuffer.LineTo((float)end.X, (float)(end.Y + _tickSize));

            // startMod and endMod track the outermost drawn X on each side, so the selection
            // arrows are placed beyond whichever ticks exist.
            double startMod = start.X, endMod = end.X;

            if (DrawTwoTicks)
            {
                pathBuffer.MoveTo((float)(start.X - _tickOffset), (float)(start.Y - _tickSize));
                pathBuffer.LineTo((float)(start.X - _tickOffset), (float)(start.Y + _tickSize));

                pathBuffer.MoveTo((float)(end.X + _tickOffset), (float)(end.Y - _tickSize));
                pathBuffer.LineTo((float)(end.X + _tickOffset), (float)(end.Y + _tickSize));

                startMod = start.X - _tickOffset;
                endMod = end.X + _tickOffset;
            }

            _paint.SetStyle(Paint.Style.Stroke);
            c.DrawPath(pathBuffer, _paint);

            // Amplitude is optional; the marker spans the full content rectangle height, so only
            // the X of the mapped point is used.
            if (_strobe.Amplitude != null)
            {
                MPPointD ptA = trans.GetPixelForValues(_strobe.Amplitude.X, (config.Representation == ConfigAscanRepresentation.Abs) ? Math.Abs(_strobe.Amplitude.Value) : _strobe.Amplitude.Value);
                pathBuffer.Reset();
                pathBuffer.MoveTo((float)ptA.X, rc.Top);
                pathBuffer.LineTo((float)ptA.X, rc.Bottom);
                _paint.SetStyle(Paint.Style.Stroke);
                c.DrawPath(pathBuffer, _paint);
            }

            if (_strobe.Selected)
            {
                // Arrows move two more tick offsets outward; with the 3 dp defaults, the tip sits
                // 6 dp beyond the outer tick, or beyond the end tick when only one tick is drawn.
                startMod -= _tickOffset * 2;
                endMod += _tickOffset * 2;

                // FillAndStroke makes the closed triangles solid instead of outlined.
                _paint.SetStyle(Paint.Style.FillAndStroke);

                pathBuffer.Reset();
                // Left arrow: the tip is at startMod and points toward the segment; the base lies
                // _tickSize further left and spans half of _tickSize above and below.
                pathBuffer.MoveTo((float)startMod, (float)start.Y);
                pathBuffer.LineTo((float)(startMod - _tickSize), (float)(start.Y - _tickSize / 2));
                pathBuffer.LineTo((float)(startMod - _tickSize), (float)(start.Y + _tickSize / 2));
                pathBuffer.Close();
                c.DrawPath(pathBuffer, _paint);

                pathBuffer.Reset();
                // Right arrow, mirrored: the tip is at endMod and the base lies _tickSize further
                // right.
                pathBuffer.MoveTo((float)endMod, (float)end.Y);
                pathBuffer.LineTo((float)(endMod + _tickSize), (float)(end.Y - _tickSize / 2));
                pathBuffer.LineTo((float)(endMod + _tickSize), (float)(end.Y + _tickSize / 2));
                pathBuffer.Close();
                c.DrawPath(pathBuffer, _paint);
            }
        }

        #endregion
    }
}
