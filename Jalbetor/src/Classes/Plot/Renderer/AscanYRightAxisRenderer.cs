/*
 * Builds and draws the right-hand dB axis of the A-scan chart with ticks every 10 units, adding
 * the axis maximum as a final tick when it falls between steps. The last label gets a " dB" suffix
 * and a 10 dp downward offset and, unlike the others, is never hidden near the edges.
 */
using Android.Graphics;
using MikePhil.Charting.Components;
using Jalbetor.Utils;
using MikePhil.Charting.Util;

namespace Jalbetor.Classes.Plot.Renderer
{
     public class AscanYRightAxisRenderer : YAxisRenderer
    {
        private readonly float _lastLabelOffset;

        public AscanYRightAxisRenderer(AscanChart chart) : base(chart.ViewPortHandler, chart.AxisRight,
            chart.GetTransformer(YAxis.AxisDependency.Right))
        {
            _lastLabelOffset = MikePhil.Charting.Util.Utils.ConvertDpToPixel(10f);
        }

        protected override void ComputeAxisValues(float min, float max)
        {
            var entries = AxisHelper.CreateTickValues(min, max, 10, 100);
            // If max is not a multiple of 10 and the last tick lies below it, max is appended:
            // ticks ending at 60 with max 65 gain a 65 entry. Reading the last tick relies on at
            // least one being returned.
            if (System.Math.Abs(max % 10) > float.Epsilon && entries[entries.Count-1] < max)
                entries.Add(max);
            MYAxis.MEntries = entries;
            MYAxis.MEntryCount = MYAxis.MEntries.Count;
        }

        protected override void DrawLabels(Canvas c, float[] positions, YAxis.YAxisLabelPosition position,
            float fixedPosition, float offset)
        {
            var halfHeight = MYAxis.TextSize * 0.5;
            var hideBounds = position == YAxis.YAxisLabelPosition.InsideChart;
            var labelMin = MViewPortHandler.ContentTop() + halfHeight;
            var labelMax = MViewPortHandler.ContentBottom() - halfHeight;
            var labelsCount = MYAxis.MEntryCount;
            for (var i = 0; i < labelsCount; i++)
            {
                // Odd slots of positions hold each tick's y pixel.
                var ptr = positions[i * 2 + 1];
                var unit = i >= labelsCount - 1;
                var label = GetFormattedLabel(i, unit);
                if (hideBounds && !unit && (ptr <= labelMin || ptr >= labelMax))
                    continue;
                c.DrawText(label, fixedPosition, ptr + offset + (unit ? _lastLabelOffset : 0f), MAxisLabelPaint);
            }
        }

        private string GetFormattedLabel(int index, bool unit = false)
        {
            var count = MYAxis.MEntries.Count;
            if (index < 0 || index >= count)
                return "";
            return MYAxis.ValueFormatter.GetFormattedValue(MYAxis.MEntries[index], MYAxis) +
                   (unit ? " dB" : "");
        }
    }
}
