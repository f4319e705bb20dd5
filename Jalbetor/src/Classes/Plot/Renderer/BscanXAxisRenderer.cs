/*
 * Supplies the X-axis tick values for a BscanChart. The step is derived from the visible span, and
 * the axis label size is then recomputed so that the layout fits the new entries.
 */
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;
using Jalbetor.Utils;

namespace Jalbetor.Classes.Plot.Renderer
{
    public class BscanXAxisRenderer : XAxisRenderer
    {
        public BscanXAxisRenderer(BscanChart chart) : base(chart.ViewPortHandler, chart.XAxis, chart.GetTransformer(YAxis.AxisDependency.Left))
        {
        }

        /// <inheritdoc/>
        protected override void ComputeAxisValues(float min, float max)
        {
            var axisRange = max - min;
            // Only the width of the range sets the step, so panning without zooming keeps the same
            // spacing.
            var unitStep = AxisHelper.CalcUnitScaleStep(axisRange);

            MXAxis.MEntries = AxisHelper.CreateTickValues(min, max, unitStep, 100);

            MXAxis.MEntryCount = MXAxis.MEntries.Count;

            // ComputeSize is called after the entries change, so label measurements reflect the
            // new values.
            ComputeSize();
        }
    }
}
