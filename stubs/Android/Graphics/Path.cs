// Stand-in for Android.Graphics.Path: figures of straight lines, kept as points.
using System.Collections.Generic;

namespace Android.Graphics
{
    /// <summary>A shape made of line figures.</summary>
    public partial class Path : Java.Lang.Object
    {
        /// <summary>The figures: their points, and whether each is closed.</summary>
        internal readonly List<(List<PointF> Points, bool Closed)> Figures = new List<(List<PointF>, bool)>();

        public Path()
        {
        }

        public void Reset() => Figures.Clear();

        public void MoveTo(float x, float y) => Figures.Add((new List<PointF> { new PointF(x, y) }, false));

        public void LineTo(float x, float y)
        {
            if (Figures.Count == 0 || Figures[Figures.Count - 1].Closed) MoveTo(Last.X, Last.Y);
            Figures[Figures.Count - 1].Points.Add(new PointF(x, y));
        }

        /// <summary>Maps every point by the matrix.</summary>
        public void Transform(Matrix matrix)
        {
            foreach (var (points, _) in Figures)
            {
                foreach (var p in points)
                {
                    var xy = new[] { p.X, p.Y };
                    matrix.MapPoints(xy);
                    p.X = xy[0];
                    p.Y = xy[1];
                }
            }
        }

        public void Close()
        {
            if (Figures.Count == 0) return;
            Figures[Figures.Count - 1] = (Figures[Figures.Count - 1].Points, true);
        }

        private PointF Last
        {
            get
            {
                if (Figures.Count == 0) return new PointF();
                var points = Figures[Figures.Count - 1].Points;
                return points[Figures[Figures.Count - 1].Closed ? 0 : points.Count - 1];
            }
        }
    }
}
