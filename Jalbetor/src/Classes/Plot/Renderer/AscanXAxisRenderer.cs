/*
 * Lays out and labels the A-scan X axis. Tick values use a step derived from the visible range,
 * and the last visible label carries a microsecond suffix. For inside positions, labels that would
 * cross the content edges are hidden, and the unit moves onto the last label still drawn.
 */
using Android.Graphics;
using MikePhil.Charting.Components;
using MikePhil.Charting.Util;

namespace Jalbetor.Classes.Plot.Renderer
{
    public class AscanXAxisRenderer : XAxisRenderer
    {
        public AscanXAxisRenderer(AscanChart chart) : base(chart.ViewPortHandler, chart.XAxis,
            chart.GetTransformer(YAxis.AxisDependency.Left))
        {
        }

        protected override void ComputeAxisValues(float min, float max)
        {
            var ranges = max - min;
            var step = AxisHelper.CalcScaleStep(ranges);
            // MEntryCount is kept equal to the new list's size because DrawLabels loops over it;
            // ComputeSize then measures labels for the fresh ticks.
            MXAxis.MEntries = AxisHelper.CreateTickValues(min, max, step, 100);
            MXAxis.MEntryCount = MXAxis.MEntries.Count;

            ComputeSize();
        }

        protected override void DrawLabels(Canvas c, float[] positions, XAxis.XAxisPosition position, float pos,
            MPPointF anchor)
        {
            var halfWidth = MXAxis.MLabelWidth * 0.5;
            var hideBounds = position == XAxis.XAxisPosition.TopInside ||
                             position == XAxis.XAxisPosition.BottomInside;
            var labelMin = MViewPortHandler.ContentLeft() + halfWidth;
            var labelMax = MViewPortHandler.ContentRight() - halfWidth;
            var labelsCount = MXAxis.MEntryCount;
            for (var i = 0; i < labelsCount; i++)
            {
                var ptr = positions[2 * i];
                var unit = i >= labelsCount - 1;
                // When the next tick will be hidden past the right bound, this label takes the
                // unit. With five ticks and the fifth beyond labelMax, the fourth label gets "
                // µs".
                if (i + 1 < labelsCount && hideBounds && positions[2 * (i + 1)] >= labelMax)
                    unit = true;
                var label = GetFormattedLabel(i, unit);

                // Outside positions draw every label; inside positions skip labels within half a
                // label width of either content edge.
                if (!hideBounds || !(ptr <= labelMin) && !(ptr >= labelMax))
                    DrawLabel(c, label, ptr, pos, anchor, 0f);
            }
        }

        protected override string GetLongestLabel()
        {
            var entriesCount = MXAxis.MEntries.Count;
            var longest = "";
            for (var i = 0; i < entriesCount; i++)
            {
                // The last entry is measured with its suffix, so it may be the longest.
                var label = GetFormattedLabel(i, i >= entriesCount - 1);
                if (label != null && longest.Length < label.Length)
                    longest = label;
            }

            return longest;
        }

        private string GetFormattedLabel(int index, bool unit = false)
        {
            var count = MXAxis.MEntries.Count;
            // An out-of-range index gives an empty label.
            if (index < 0 || index >= count)
                return "";
            return MXAxis.ValueFormatter.GetFormattedValue(MXAxis.MEntries[index], MXAxis) +
                   (unit ? " µs" : "");
        }
    }
}
