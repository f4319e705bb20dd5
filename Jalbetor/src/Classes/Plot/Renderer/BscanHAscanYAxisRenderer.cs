/*
 * Supplies the Y-axis tick values for the chart passed to the constructor. It uses a fixed step
 * and keeps only the interior ticks, so the two values at the ends of the generated list never get
 * a tick or a label.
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
    public class BscanHAscanYAxisRenderer : MikePhil.Charting.Renderer.YAxisRenderer
    {
        public BscanHAscanYAxisRenderer(BscanAscanChart chart) : base(chart.ViewPortHandler, chart.AxisLeft, chart.GetTransformer(YAxis.AxisDependency.Left))
        {
        }

        /// <inheritdoc/>
        protected override void ComputeAxisValues(float min, float max)
        {
            // The step is a constant 25, so the spacing does not change as the visible range
            // shrinks or grows.
            var values = AxisHelper.CreateTickValues(min, max, 25, 100);

            // Remove first and last tick
            values.RemoveAt(0);
            // Both end ticks are removed, so the list must hold at least two values or this second
            // RemoveAt throws ArgumentOutOfRangeException.
            values.RemoveAt(values.Count - 1);

            MYAxis.MEntries = values;

            // The count is reassigned after trimming because the base renderer iterates by
            // MEntryCount.
            MYAxis.MEntryCount = MYAxis.MEntries.Count;
        }
    }
}
