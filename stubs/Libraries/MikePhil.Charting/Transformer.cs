// Stands in for the chart library's value-to-pixel transformer of one axis pair.
using Android.Graphics;

namespace MikePhil.Charting.Util
{
    /// <summary>
    /// Maps chart values to pixels in three steps: values to content pixels (axis ranges), the
    /// touch matrix (zoom and pan), then the content offsets (and the flip of an inverted axis).
    /// Only scale and translation are used, so each step is affine per coordinate.
    /// </summary>
    public class Transformer
    {
        protected readonly ViewPortHandler MViewPortHandler;
        private readonly float[] _touch = new float[9];
        private readonly float[] _point = new float[2];
        private readonly Matrix _pathMatrix = new Matrix();

        // Values to content pixels: px = (x - xMin) * _scaleX, py = -(y - yMin) * _scaleY.
        private float _xMin, _yMin, _scaleX = 1f, _scaleY = 1f;
        private bool _inverted;

        public Transformer(ViewPortHandler viewPortHandler)
        {
            MViewPortHandler = viewPortHandler;
        }

        /// <summary>
        /// Fits the value ranges to the content rectangle.
        /// </summary>
        public virtual void PrepareMatrixValuePx(float xChartMin, float deltaX, float deltaY, float yChartMin)
        {
            _xMin = xChartMin;
            _yMin = yChartMin;
            _scaleX = deltaX == 0 ? 1f : MViewPortHandler.ContentWidth() / deltaX;
            _scaleY = deltaY == 0 ? 1f : MViewPortHandler.ContentHeight() / deltaY;
        }

        /// <summary>
        /// Chooses whether values grow upward (from the content bottom) or downward (inverted, from
        /// the content top).
        /// </summary>
        public virtual void PrepareMatrixOffset(bool inverted)
        {
            _inverted = inverted;
        }

        /// <summary>
        /// Combined transform as px = ax * x + bx, py = ay * y + by.
        /// </summary>
        private void GetCoefficients(out float ax, out float bx, out float ay, out float by)
        {
            MViewPortHandler.MatrixTouch.GetValues(_touch);
            var sx = _touch[ViewPortHandler.ScaleXIndex];
            var tx = _touch[ViewPortHandler.TransXIndex];
            var sy = _touch[ViewPortHandler.ScaleYIndex];
            var ty = _touch[ViewPortHandler.TransYIndex];

            ax = sx * _scaleX;
            bx = tx - sx * _scaleX * _xMin + MViewPortHandler.OffsetLeft();

            // Touch stage gives t = sy * (-(y - yMin) * _scaleY) + ty; the offset stage then adds the
            // content bottom, or for an inverted axis mirrors it below the content top.
            var sign = _inverted ? -1f : 1f;
            var origin = _inverted ? MViewPortHandler.OffsetTop() : MViewPortHandler.ChartHeight - MViewPortHandler.OffsetBottom();
            ay = -sign * sy * _scaleY;
            by = sign * (sy * _scaleY * _yMin + ty) + origin;
        }

        /// <summary>
        /// Turns interleaved x,y values into pixels in place.
        /// </summary>
        public virtual void PointValuesToPixel(float[] pts)
        {
            GetCoefficients(out var ax, out var bx, out var ay, out var by);
            for (var i = 0; i + 1 < pts.Length; i += 2)
            {
                pts[i] = ax * pts[i] + bx;
                pts[i + 1] = ay * pts[i + 1] + by;
            }
        }

        /// <summary>
        /// Turns interleaved x,y pixels into values in place.
        /// </summary>
        public virtual void PixelsToValue(float[] pixels)
        {
            GetCoefficients(out var ax, out var bx, out var ay, out var by);
            for (var i = 0; i + 1 < pixels.Length; i += 2)
            {
                pixels[i] = (pixels[i] - bx) / ax;
                pixels[i + 1] = (pixels[i + 1] - by) / ay;
            }
        }

        /// <summary>
        /// Transforms a path given in values into pixels.
        /// </summary>
        public virtual void PathValueToPixel(Path path)
        {
            GetCoefficients(out var ax, out var bx, out var ay, out var by);
            _pathMatrix.SetValues(new[] { ax, 0f, bx, 0f, ay, by, 0f, 0f, 1f });
            path.Transform(_pathMatrix);
        }

        /// <summary>
        /// The values under the given pixel.
        /// </summary>
        public MPPointD GetValuesByTouchPoint(float x, float y)
        {
            var result = MPPointD.GetInstance(0, 0);
            GetValuesByTouchPoint(x, y, result);
            return result;
        }

        /// <summary>
        /// Writes the values under the given pixel into outputPoint.
        /// </summary>
        public void GetValuesByTouchPoint(float x, float y, MPPointD outputPoint)
        {
            _point[0] = x;
            _point[1] = y;
            PixelsToValue(_point);
            outputPoint.X = _point[0];
            outputPoint.Y = _point[1];
        }

        /// <summary>
        /// The pixel of the given values.
        /// </summary>
        public MPPointD GetPixelForValues(float x, float y)
        {
            _point[0] = x;
            _point[1] = y;
            PointValuesToPixel(_point);
            return MPPointD.GetInstance(_point[0], _point[1]);
        }
    }
}
