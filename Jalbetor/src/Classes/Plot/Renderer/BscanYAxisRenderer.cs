/*
 * Supplies the Y-axis tick values for a BscanChart. A step derived from the visible span is passed
 * to AxisHelper, and the resulting list and its count are stored on the axis for the base renderer
 * to draw.
 */
using Android.Graphics;
using CoreLibrary.Utils;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;
using Jalbetor.Utils;

namespace Jalbetor.Classes.Plot.Renderer
{
    public class BscanYAxisRenderer : YAxisRenderer
    {
        public BscanYAxisRenderer(BscanChart chart) : base(chart.ViewPortHandler, chart.AxisLeft, chart.GetTransformer(YAxis.AxisDependency.Left))
        {
        }

        /// <inheritdoc/>
        protected override void ComputeAxisValues(float min, float max)
        {
            var axisRange = max - min;
            // The step follows the visible range width, so the spacing adapts as the user zooms.
            var unitStep = AxisHelper.CalcUnitScaleStep(axisRange);

            MYAxis.MEntries = AxisHelper.CreateTickValues(min, max, unitStep, 100);

            // The entry count is kept equal to the list length because the base renderer loops by
            // this count.
            MYAxis.MEntryCount = MYAxis.MEntries.Count;
        }
    }
}
