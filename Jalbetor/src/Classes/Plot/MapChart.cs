/*
 * Sets up a line chart as a map plot that can be dragged but not zoomed, with a border and no
 * legend or description. It also changes the draw hooks so the border and a size highlight are
 * painted from the description step. The highlight runs along the top edge up to the configured X
 * size and down the left edge to the configured Y size. Both sizes are read from
 * MainApplication.CurrentMap.Config on every draw.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Java.Lang;
using MikePhil.Charting.Charts;

namespace Jalbetor.Classes.Plot
{
    public class MapChart : LineChart
    {
        /// <summary>
        /// Colour of the size highlight. While it stays transparent, the highlight path is still
        /// drawn but cannot be seen.
        /// </summary>
        public int SizeHighlightColor { get; set; } = (int) Color.Transparent;
        private readonly Path _pathBuffer = new Path();

        public MapChart(Context context) : base(context)
        {
            Initialize();
        }

        public MapChart(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public void Initialize()
        {
            MinOffset = 0;
            ExtraLeftOffset = 10;
            ExtraTopOffset = 15;

            Description.Enabled = false;
            Legend.Enabled = false;

            SetTouchEnabled(true);

            DragEnabled = true;
            SetScaleEnabled(false);
            SetPinchZoom(false);

            AutoScaleMinMaxEnabled = false;
            SetDrawGridBackground(false);
            SetDrawMarkers(false);
            SetDrawBorders(true);

            AxisRight.Enabled = false;
        }

        public void DrawBackground(Canvas c)
        {
            if (MDrawGridBackground)
                c.DrawRect(MViewPortHandler.ContentRect, MGridBackgroundPaint);
        }

        public void DrawBorder(Canvas c)
        {
            if (MDrawBorders)
                c.DrawRect(MViewPortHandler.ContentRect, MBorderPaint);
        }

        /// <summary>
        /// Draws only the grid background; the border is painted later, from DrawDescription.
        /// </summary>
        protected override void DrawGridBackground(Canvas c)
        {
            DrawBackground(c);
        }

        protected override void DrawDescription(Canvas c)
        {
            DrawBorder(c);

            // The buffer is reused on every draw, so Reset clears the previous frame's segments.
            var path = _pathBuffer;
            path.Reset();

            var oldWidth = MBorderPaint.StrokeWidth;
            var oldColor = MBorderPaint.Color;
            // Borrows the border paint with the highlight colour at 1.5 times its width, then
            // restores both after DrawPath so later border drawing keeps its own look.
            MBorderPaint.Color = new Color(SizeHighlightColor);
            MBorderPaint.StrokeWidth = oldWidth * 1.5f;

            var config = MainApplication.CurrentMap.Config;

            var rect = MViewPortHandler.ContentRect;

            var drawed = false;

            var sizeX = config.SizeX;
            if (sizeX > 0)
            {
                var pixels = MLeftAxisTransformer.GetPixelForValues(sizeX + 1, 0);
                // Starts at the pixel for SizeX + 1, clamped to the right edge, and runs left
                // along the top edge to the corner.
                path.MoveTo(pixels.X > rect.Right ? rect.Right : (float) pixels.X, rect.Top);
                path.LineTo(rect.Left, rect.Top);
                drawed = true;
            }

            var sizeY = config.SizeY;
            if (sizeY > 0)
            {
                var pixels = MLeftAxisTransformer.GetPixelForValues(0, sizeY + 1);
                // If the top segment was drawn, the pen already sits at the top-left corner. With
                // SizeX 0 and SizeY 5, the path is only the left edge, from the top down to the
                // pixel for 6, clamped to the bottom.
                if (!drawed)
                    path.MoveTo(rect.Left, rect.Top);
                path.LineTo(rect.Left, pixels.Y > rect.Bottom ? rect.Bottom : (float) pixels.Y);
            }

            c.DrawPath(path, MBorderPaint);
            MBorderPaint.Color = oldColor;
            MBorderPaint.StrokeWidth = oldWidth;
        }
    }
}
