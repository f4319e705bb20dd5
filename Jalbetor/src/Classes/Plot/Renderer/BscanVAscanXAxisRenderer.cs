/*
 * Supplies the X-axis tick values for the chart passed to the constructor. It uses a fixed step,
 * drops the two end ticks and then recalculates the axis label size from the remaining entries.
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
    public class BscanVAscanXAxisRenderer : MikePhil.Charting.Renderer.XAxisRenderer
    {
        public BscanVAscanXAxisRenderer(BscanAscanChart chart) : base(chart.ViewPortHandler, chart.XAxis, chart.GetTransformer(YAxis.AxisDependency.Left))
        {
        }

        /// <inheritdoc/>
        protected override void ComputeAxisValues(float min, float max)
        {
            // The step is fixed at 25 rather than derived from the range, so zooming does not
            // change the tick spacing.
            var values = AxisHelper.CreateTickValues(min, max, 25, 100);

            // Remove first and last tick
            values.RemoveAt(0);
            // Both end ticks are removed, so at least two values are required or this RemoveAt
            // throws.
            values.RemoveAt(values.Count - 1);

            MXAxis.MEntries = values;

            MXAxis.MEntryCount = MXAxis.MEntries.Count;

            // The label width and height are recomputed from the new entries, so the space the
            // axis reserves matches the labels that will actually be drawn.
            ComputeSize();
        }
    }
}
