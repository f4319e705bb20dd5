/*
 * Builds and draws the left A-scan axis in percent. The tick step depends on the current A-scan
 * configuration. The last label gets a " %" suffix, is shifted 10 dp, and is never hidden near the
 * edges.
 */
using Android.Graphics;
using MikePhil.Charting.Components;
using Jalbetor.Utils;
using MikePhil.Charting.Util;

namespace Jalbetor.Classes.Plot.Renderer
{
    public class AscanYLeftAxisRenderer : YAxisRenderer
    {
        private readonly float _lastLabelOffset;

        public AscanYLeftAxisRenderer(AscanChart chart) : base(chart.ViewPortHandler, chart.AxisLeft,
            chart.GetTransformer(YAxis.AxisDependency.Left))
        {
            // 10 dp converted to pixels, added to the last label's y so it is drawn that far below
            // its tick position.
            _lastLabelOffset = MikePhil.Charting.Util.Utils.ConvertDpToPixel(10f);
        }

        protected override void ComputeAxisValues(float min, float max)
        {
            var config = MainApplication.ConfigAscan;
            // The step is 50, or 100 for the arable view, halved for Abs or Envelope. Arable with
            // Abs gives 50; non-arable with Envelope gives 25.
            var range = 50f;
            if (config.ArableView)
                range = 100;
            if (config.Representation == ConfigAscanRepresentation.Abs ||
                config.Representation == ConfigAscanRepresentation.Envelope)
                range /= 2;
            var entries = AxisHelper.CreateTickValues(min, max, range, 100);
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
                // The suffixed last label is always drawn. Other labels inside the chart are
                // dropped when within half the text height of the top or bottom edge.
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
                   (unit ? " %" : "");
        }
    }
}
