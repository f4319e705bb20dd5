// Stands in for the chart library's viewport: the content area inside the chart and the touch zoom/pan matrix.
using System;
using Android.Graphics;
using Android.Views;

namespace MikePhil.Charting.Util
{
    /// <summary>
    /// Holds the chart size, the content rectangle and the touch matrix (scale and translation
    /// applied by gestures), and keeps the touch matrix within the zoom and pan limits.
    /// </summary>
    public class ViewPortHandler
    {
        // Positions in the 3x3 row-major values of a matrix.
        internal const int ScaleXIndex = 0, TransXIndex = 2, ScaleYIndex = 4, TransYIndex = 5;

        private readonly float[] _values = new float[9];
        private float _chartWidth;
        private float _chartHeight;
        private float _minScaleX = 1f;
        private float _maxScaleX = float.MaxValue;
        private float _minScaleY = 1f;
        private float _maxScaleY = float.MaxValue;

        /// <summary>
        /// Scale and translation set by gestures, applied between value and offset transforms.
        /// </summary>
        public Matrix MatrixTouch { get; } = new Matrix();

        /// <summary>
        /// The area the data is drawn in, in pixels of the chart view.
        /// </summary>
        public RectF ContentRect { get; } = new RectF();

        public float ScaleX { get; private set; } = 1f;
        public float ScaleY { get; private set; } = 1f;
        public float TransX { get; private set; }
        public float TransY { get; private set; }

        public float ChartWidth => _chartWidth;
        public float ChartHeight => _chartHeight;

        /// <summary>
        /// Sets the chart size, keeping the current offsets around the content.
        /// </summary>
        public void SetChartDimens(float width, float height)
        {
            var left = OffsetLeft();
            var top = OffsetTop();
            var right = OffsetRight();
            var bottom = OffsetBottom();
            _chartWidth = width;
            _chartHeight = height;
            RestrainViewPort(left, top, right, bottom);
        }

        /// <summary>
        /// Places the content rectangle the given distances inside the chart edges.
        /// </summary>
        public void RestrainViewPort(float offsetLeft, float offsetTop, float offsetRight, float offsetBottom)
        {
            ContentRect.Set(offsetLeft, offsetTop, _chartWidth - offsetRight, _chartHeight - offsetBottom);
        }

        public float OffsetLeft() => ContentRect.Left;
        public float OffsetTop() => ContentRect.Top;
        public float OffsetRight() => _chartWidth - ContentRect.Right;
        public float OffsetBottom() => _chartHeight - ContentRect.Bottom;

        public float ContentLeft() => ContentRect.Left;
        public float ContentTop() => ContentRect.Top;
        public float ContentRight() => ContentRect.Right;
        public float ContentBottom() => ContentRect.Bottom;
        public float ContentWidth() => ContentRect.Right - ContentRect.Left;
        public float ContentHeight() => ContentRect.Bottom - ContentRect.Top;

        /// <summary>
        /// Writes a pure scale matrix (no translation) into outputMatrix.
        /// </summary>
        public void SetZoom(float scaleX, float scaleY, Matrix outputMatrix)
        {
            outputMatrix.Reset();
            outputMatrix.SetScale(scaleX, scaleY);
        }

        /// <summary>
        /// Writes into outputMatrix the touch matrix moved so that the given pixel lands on the
        /// content's top-left corner.
        /// </summary>
        public void Translate(float[] transformedPts, Matrix outputMatrix)
        {
            outputMatrix.Set(MatrixTouch);
            outputMatrix.PostTranslate(OffsetLeft() - transformedPts[0], OffsetTop() - transformedPts[1]);
        }

        /// <summary>
        /// Takes newMatrix as the touch matrix, limits its zoom and pan, copies the result back into
        /// newMatrix and returns it.
        /// </summary>
        public Matrix Refresh(Matrix newMatrix, View chart, bool invalidate)
        {
            MatrixTouch.Set(newMatrix);
            LimitTransAndScale();
            if (invalidate)
                chart?.Invalidate();
            newMatrix.Set(MatrixTouch);
            return newMatrix;
        }

        /// <summary>
        /// Clamps scale to its limits and translation so the content never leaves the data range.
        /// </summary>
        private void LimitTransAndScale()
        {
            MatrixTouch.GetValues(_values);
            ScaleX = Math.Min(Math.Max(_minScaleX, _values[ScaleXIndex]), _maxScaleX);
            ScaleY = Math.Min(Math.Max(_minScaleY, _values[ScaleYIndex]), _maxScaleY);
            // Panning right gives a negative X translation down to -width * (scale - 1); Y grows
            // upward, so its translation runs from 0 to height * (scale - 1).
            var maxTransX = -ContentWidth() * (ScaleX - 1f);
            TransX = Math.Min(Math.Max(_values[TransXIndex], maxTransX), 0f);
            var maxTransY = ContentHeight() * (ScaleY - 1f);
            TransY = Math.Max(Math.Min(_values[TransYIndex], maxTransY), 0f);
            _values[ScaleXIndex] = ScaleX;
            _values[TransXIndex] = TransX;
            _values[ScaleYIndex] = ScaleY;
            _values[TransYIndex] = TransY;
            MatrixTouch.SetValues(_values);
        }

        public void SetMaximumScaleY(float scale)
        {
            _maxScaleY = scale <= 0 ? float.MaxValue : scale;
            Refresh(MatrixTouch, null, false);
        }

        public bool CanZoomOutMoreX() => ScaleX > _minScaleX;
        public bool CanZoomInMoreX() => ScaleX < _maxScaleX;
        public bool CanZoomOutMoreY() => ScaleY > _minScaleY;
        public bool CanZoomInMoreY() => ScaleY < _maxScaleY;

        public bool IsFullyZoomedOut => ScaleX <= _minScaleX && ScaleY <= _minScaleY;

        public bool HasNoDragOffset => TransX <= 0 && TransY <= 0;
    }
}
