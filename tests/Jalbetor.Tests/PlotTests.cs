using System.Collections.Generic;
using System.Linq;
using CoreLibrary;
using Jalbetor.Classes.Plot;
using Jalbetor.Classes.Plot.Renderer;
using MikePhil.Charting.Data;
using Xunit;
using Application = Android.App.Application;

namespace Jalbetor.Tests
{
    /// <summary>The plots' jobs: axis ticks, touch on the A-scan, envelope of the trace.</summary>
    [Collection("App")]
    public class PlotTests
    {
        private static float[] Ticks(MikePhil.Charting.Components.AxisBase axis) =>
            axis.MEntries.Take(axis.MEntryCount).Select(v => (float) System.Math.Round(v, 3)).ToArray();

        [Fact]
        public void ScanAxisTicksFollowTheMeasureUnit()
        {
            var chart = new BscanChart(Application.Context);
            chart.SetXAxisRenderer(new BscanXAxisRenderer(chart));
            chart.XAxis.AxisMinimum = 0;
            chart.XAxis.AxisMaximum = 37;
            AppSettings.Unit = MeasureUnit.Mm;
            chart.Data = new LineData(new LineDataSet(new List<Entry>(), ""));
            Assert.Equal(new[] { 0f, 5, 10, 15, 20, 25, 30, 35 }, Ticks(chart.XAxis));

            AppSettings.Unit = MeasureUnit.Inch;
            chart.XAxis.AxisMaximum = 1.5f;
            chart.NotifyDataSetChanged();
            AppSettings.Unit = MeasureUnit.Mm;
            Assert.Equal(new[] { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f, 1.2f, 1.4f }, Ticks(chart.XAxis));
        }

        [Fact]
        public void AscanAxesTickTimeByRangeAndGainByTen()
        {
            var chart = new AscanChart(Application.Context);
            chart.SetXAxisRenderer(new AscanXAxisRenderer(chart));
            chart.RendererRightYAxis = new AscanYRightAxisRenderer(chart);
            chart.XAxis.AxisMinimum = 0;
            chart.XAxis.AxisMaximum = 1024;
            chart.AxisRight.AxisMinimum = 0;
            chart.AxisRight.AxisMaximum = 36;
            chart.Data = new LineData(new LineDataSet(new List<Entry>(), ""));

            // 1024 µs holds 5 to 10 ticks of 100; the gain axis adds its top value when off the 10 grid.
            Assert.Equal(new[] { 0f, 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000 }, Ticks(chart.XAxis));
            Assert.Equal(new[] { 0f, 10, 20, 30, 36 }, Ticks(chart.AxisRight));
            // The step search stops at the ends of the list.
            Assert.Equal(500f, AxisHelper.CalcScaleStep(100000));
            Assert.Equal(1f, AxisHelper.CalcScaleStep(2));
        }
    }
}
