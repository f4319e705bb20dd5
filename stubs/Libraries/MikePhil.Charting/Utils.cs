// Stands in for the chart library's helpers: dp conversion, text measuring and the point and size types.
using System;
using Android.Content.Res;
using Android.Graphics;

namespace MikePhil.Charting.Util
{
    /// <summary>
    /// Unit conversion and text measuring shared by the charts and their renderers.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Converts density independent pixels to pixels with the screen density.
        /// </summary>
        public static float ConvertDpToPixel(float dp)
        {
            var metrics = Resources.System?.DisplayMetrics;
            var density = metrics == null || metrics.Density <= 0 ? 1f : metrics.Density;
            return dp * density;
        }

        /// <summary>
        /// Height of the given text; the canvas draws nothing, so it is estimated from the text size.
        /// </summary>
        public static int CalcTextHeight(Paint paint, string text)
        {
            return string.IsNullOrEmpty(text) ? 0 : (int)Math.Round(paint.TextSize * 0.75f);
        }

        /// <summary>
        /// Width of the given text, estimated from the text size.
        /// </summary>
        public static int CalcTextWidth(Paint paint, string text)
        {
            return string.IsNullOrEmpty(text) ? 0 : (int)Math.Round(paint.TextSize * 0.55f * text.Length);
        }

        /// <summary>
        /// Width and height of the given text.
        /// </summary>
        public static FSize CalcTextSize(Paint paint, string text)
        {
            return FSize.GetInstance(CalcTextWidth(paint, text), CalcTextHeight(paint, text));
        }
    }

    /// <summary>
    /// A width and height pair.
    /// </summary>
    public class FSize
    {
        public float Width;
        public float Height;

        public FSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public static FSize GetInstance(float width, float height) => new FSize(width, height);

        /// <summary>
        /// Instances are not pooled, so returning one does nothing.
        /// </summary>
        public static void RecycleInstance(FSize instance)
        {
        }
    }

    /// <summary>
    /// A point with double coordinates, used for values and pixels.
    /// </summary>
    public class MPPointD
    {
        public double X;
        public double Y;

        public MPPointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static MPPointD GetInstance(double x, double y) => new MPPointD(x, y);

        /// <summary>
        /// Instances are not pooled, so returning one does nothing.
        /// </summary>
        public static void RecycleInstance(MPPointD instance)
        {
        }

        public override string ToString() => $"MPPointD, x: {X}, y: {Y}";
    }

    /// <summary>
    /// A point with float coordinates.
    /// </summary>
    public class MPPointF
    {
        public float X;
        public float Y;

        public MPPointF()
        {
        }

        public MPPointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static MPPointF GetInstance(float x, float y) => new MPPointF(x, y);

        /// <summary>
        /// Instances are not pooled, so returning one does nothing.
        /// </summary>
        public static void RecycleInstance(MPPointF instance)
        {
        }
    }
}
