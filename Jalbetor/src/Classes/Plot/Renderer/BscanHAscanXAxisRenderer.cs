/*
 * Supplies the X-axis tick values for the chart passed to the constructor. It replaces the
 * library's own tick computation with a list from AxisHelper, and the spacing of that list is
 * derived from the width of the visible range.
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
    public class BscanHAscanXAxisRenderer : MikePhil.Charting.Renderer.XAxisRenderer
    {
        public BscanHAscanXAxisRenderer(BscanAscanChart chart) : base(chart.ViewPortHandler, chart.XAxis, chart.GetTransformer(YAxis.AxisDependency.Left))
        {
        }

        /// <inheritdoc/>
        protected override void ComputeAxisValues(float min, float max)
        {
            var axisRange = max - min;
            // The step depends only on max minus min, so the spacing follows the current zoom
            // instead of being fixed.
            var unitStep = AxisHelper.CalcUnitScaleStep(axisRange);

            var values = AxisHelper.CreateTickValues(min, max, unitStep, 100);

            MXAxis.MEntries = values;

            // The base renderer reads MEntryCount, not the list length, when it lays out and draws
            // ticks, so the two must be kept equal.
            MXAxis.MEntryCount = MXAxis.MEntries.Count;
        }
    }
}
