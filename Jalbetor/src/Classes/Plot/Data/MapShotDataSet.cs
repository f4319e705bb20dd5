/*
 * Draws each entry of the data set as a filled square on a map chart. Each square's half-size is a
 * third of the pixel width of one X data unit. It is measured the first time Draw runs with
 * entries and kept for later calls. Entries are read as MapShot, and each square's corners are cut
 * to whole pixels before drawing.
 */
using Android.Graphics;
using MikePhil.Charting.Data;
using MikePhil.Charting.Util;
using Jalbetor.UI.Plots;
using System;

namespace Jalbetor.Classes.Plot.Data
{
    public class MapShotDataSet : LineDataSet, IMapDrawableDataSet
    {
        private readonly Paint _paint;
        /// <summary>
        /// -1 marks the square size as not yet measured.
        /// </summary>
        private double _shotSize = -1;

        public MapShotDataSet(string label) : base(null, label)
        {
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.SetStyle(Paint.Style.Fill);
            _paint.SetPathEffect(null);
        }

        #region Functions

        public override void SetColor(int color, int alpha)
        {
            base.SetColor(color, alpha);
            _paint.Color = new Color(Color);
        }

        /// <summary>Draws with given canvas and the current data.</summary>
        /// <param name="c">Canvas to draw on.</param>
        /// <param name="view">The view we are drawing data for.</param>
        public virtual void Draw(Canvas c, MapView view)
        {
            int eCount = EntryCount;
            // With no entries, returns before the size is measured.
            if (eCount <= 0) return;

            Transformer trans = view.Plot.GetTransformer(AxisDependency);

            //calculate pixel len
            if (_shotSize <= 0)
            {
                MPPointD valPoint = trans.GetPixelForValues(0, 0);
                MPPointD val1Point = trans.GetPixelForValues(1, 0);
                // E.g. if one X unit spans 30 px, each square reaches 9.9 px from its centre,
                // making it about 20 px wide.
                _shotSize = Math.Abs(val1Point.X - valPoint.X) * 0.33;
                MPPointD.RecycleInstance(valPoint);
                MPPointD.RecycleInstance(val1Point);
            }

            MPPointD pixPoint = MPPointD.GetInstance(0, 0);
            for (int i = 0; i < eCount; i++)
            {
                // Every entry must be a MapShot; any other entry type makes this cast throw.
                MapShot e = (MapShot)GetEntryForIndex(i);
                pixPoint = trans.GetPixelForValues(e.GetX(), e.GetY());
                // Each corner is truncated to an int before drawing, so squares land on whole
                // pixels.
                c.DrawRect((float)(int)(pixPoint.X - _shotSize), (float)(int)(pixPoint.Y - _shotSize), (float)(int)(pixPoint.X + _shotSize), (float)(int)(pixPoint.Y + _shotSize), _paint);
            }
            MPPointD.RecycleInstance(pixPoint);
        }

        #endregion
    }
}
