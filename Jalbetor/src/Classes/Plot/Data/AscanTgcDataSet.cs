/*
 * Holds a polyline as flat x,y pairs in chart values and draws it as a stroked path. Before
 * drawing, it maps the path to pixels with the transformer for this set's axis. LineWidth and
 * SetColor keep the private paint in step with the data set's own properties.
 */
using System.Collections.Generic;
using MikePhil.Charting.Util;

namespace Jalbetor.Classes.Plot.Data
{
    using Android.Graphics;
    using Jalbetor.UI.Plots;
    using MikePhil.Charting.Charts;
    using MikePhil.Charting.Data;

    public sealed class AscanTgcDataSet : LineDataSet, IAscanDrawableDataSet
    {
        private readonly Paint _paint;
        private readonly Path _pathBuffer = new Path();
        private readonly List<float> _points = new List<float>();

        public AscanTgcDataSet(string label) : base(null, label)
        {
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.SetPathEffect(null);
        }

        /// <summary>
        /// The stroke width is read back through the getter, so the paint gets whatever width the
        /// base class stores.
        /// </summary>
        public override float LineWidth { get => base.LineWidth; set { base.LineWidth = value; _paint.StrokeWidth = LineWidth; } }

        public override void SetColor(int color, int alpha)
        {
            base.SetColor(color, alpha);
            _paint.Color = new Color(Color);
        }

        #region Implementation of IAscanDrawableDataSet

        public void Draw(Canvas c, AscanView view)
        {
            if (_points.Count <= 0) return;

            var chart = view.Plot;
            var path = _pathBuffer;
            path.Reset();
            path.MoveTo(_points[0], _points[1]);
            // Each point takes two floats, so 6 floats give 3 points: the MoveTo above, then
            // LineTo for pairs 1 and 2.
            var totalCount = _points.Count / 2;
            for (var i = 1; i < totalCount; ++i)
            {
                path.LineTo(_points[2 * i], _points[2 * i + 1]);
            }

           
            // The path is built in value coordinates and converted to pixels in place, just before
            // drawing.
            chart.GetTransformer(AxisDependency).PathValueToPixel(path);

            c.DrawPath(path, _paint);
        }

        public void SetPoints(AscanChart chart, IList<float> points)
        {
            // The new pairs are copied into the set's own list, so later edits to the caller's
            // list are not drawn.
            _points.Clear();
            _points.AddRange(points);
        }

        #endregion
    }
}
