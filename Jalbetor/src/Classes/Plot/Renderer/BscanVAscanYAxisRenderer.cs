/*
 * Supplies the Y-axis tick values for the chart passed to the constructor. The tick step is
 * derived from the width of the visible range and handed to AxisHelper, which builds the entry
 * list.
 */
using Android.Graphics;
using CoreLibrary.Utils;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;
using Jalbetor.Utils;

namespace Jalbetor.Classes.Plot.Renderer
{
    public class BscanVAscanYAxisRenderer : MikePhil.Charting.Renderer.YAxisRenderer
    {
        public BscanVAscanYAxisRenderer(BscanAscanChart chart) : base(chart.ViewPortHandler, chart.AxisLeft, chart.GetTransformer(YAxis.AxisDependency.Left))
        {
        }

        /// <inheritdoc/>
        protected override void ComputeAxisValues(float min, float max)
        {
            var axisRange = max - min;
            // The step depends only on the span from min to max, so the spacing follows the
            // current zoom.
            var unitStep = AxisHelper.CalcUnitScaleStep(axisRange);

            MYAxis.MEntries = AxisHelper.CreateTickValues(min, max, unitStep, 100);

            // The base renderer iterates by MEntryCount, so it has to match the new list.
            MYAxis.MEntryCount = MYAxis.MEntries.Count;
        }
    }
}
