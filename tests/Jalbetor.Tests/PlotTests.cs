/*
 * Checks plot parts on their own: tick placement by the B-scan and A-scan axis renderers, the
 * A-scan view's long-press handling of a gate, the envelope the A-scan page computes for a trace,
 * and the B-scan slice bar's range event. Charts made from Application.Context are laid out on the
 * test thread, while views tied to the main activity are driven inside the fixture's Run. Global
 * settings changed for a case, such as the unit or the A-scan representation, are put back before
 * the assertions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Views;
using CoreLibrary;
using Jalbetor.Classes.Plot;
using Jalbetor.Classes.Plot.Renderer;
using Jalbetor.UI.Pages;
using Jalbetor.UI.Plots;
using MikePhil.Charting.Data;
using Xunit;
using Application = Android.App.Application;

namespace Jalbetor.Tests
{
    /// <summary>The plots' jobs: axis ticks, touch on the A-scan, envelope of the trace.</summary>
    [Collection("App")]
    public class PlotTests
    {
        private readonly AppFixture _app;

        public PlotTests(AppFixture app) => _app = app;

        /// <summary>
        /// Takes the first MEntryCount values of MEntries and rounds them to three decimals, so a
        /// float such as 0.6000001 matches 0.6.
        /// </summary>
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
            // Setting Data triggers the tick calculation; a 0..37 mm axis gets a 5 mm step, giving
            // 0 to 35.
            chart.Data = new LineData(new LineDataSet(new List<Entry>(), ""));
            Assert.Equal(new[] { 0f, 5, 10, 15, 20, 25, 30, 35 }, Ticks(chart.XAxis));

            // The unit is Inch only while NotifyDataSetChanged recomputes the ticks, then goes
            // back to Mm; the stored ticks keep the 0.2 inch step up to 1.4 for a 1.5 axis.
            AppSettings.Unit = MeasureUnit.Inch;
            chart.XAxis.AxisMaximum = 1.5f;
            chart.NotifyDataSetChanged();
            AppSettings.Unit = MeasureUnit.Mm;
            Assert.Equal(new[] { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f, 1.2f, 1.4f }, Ticks(chart.XAxis));

            // 0.3 in gives too many ticks at the finest inch step and too few at the next: the search ends.
            AppSettings.Unit = MeasureUnit.Inch;
            chart.XAxis.AxisMaximum = 0.3f;
            // The layout runs on a background thread joined with a 10 s limit, so a step search
            // that never ends fails the test instead of hanging it; a second tick of 0.02 shows
            // the finest inch step was kept.
            var layout = new Thread(() => chart.NotifyDataSetChanged()) { IsBackground = true };
            layout.Start();
            var done = layout.Join(10000);
            AppSettings.Unit = MeasureUnit.Mm;
            Assert.True(done);
            Assert.Equal(0.02f, Ticks(chart.XAxis)[1]);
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

        [Fact]
        public void LongPressOnTheAscanCentresTheSelectedGateUnderTheFinger()
        {
            _app.Run(() =>
            {
                // A 1000×500 view zoomed to samples 0..1000 maps each pixel column to one sample;
                // strobe 0 is the gate kept in Strobe1.
                var view = new AscanView(_app.Main) { LayoutParameters = new ViewGroup.LayoutParams(1000, 500) };
                view.Create();
                view.Zoom(0, 1000);
                view.SelectedStrobe = 0;
                var area = view.VisualArea;
                view.Plot.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 300, 125, 0));
                // Down and Up at the same point 600 ms apart make a long press rather than a drag;
                // the 150-sample gate centred on 300 spans 225..375.
                view.Plot.DispatchTouchEvent(MotionEvent.Obtain(0, 600, MotionEventActions.Up, 300, 125, 0));

                // Gate 1 (100..250) is centred on the sample under x = 300, at the level under y = 125 (a quarter down).
                Assert.Equal(225f, view.Strobe1.X0, 1);
                Assert.Equal(375f, view.Strobe1.X1, 1);
                Assert.Equal(area.Bottom - area.Height() / 4f, view.Strobe1.Y, 1);
            });
        }

        [Fact]
        public void EnvelopeShotGivesTheAmplitudeOfASineBurst()
        {
            var config = MainApplication.ConfigAscan;
            var (representation, arable) = (config.Representation, config.ArableView);
            // A Gaussian of width 200 samples around 2048 times a sine of 0.05 cycles per sample,
            // peaking at 8000; DoShot writes the envelope back into this array.
            var trace = new short[4096];
            for (var i = 0; i < trace.Length; i++)
                trace[i] = (short) (8000 * System.Math.Exp(-System.Math.Pow((i - 2048) / 200.0, 2)) * System.Math.Sin(2 * System.Math.PI * 0.05 * i));
            try
            {
                config.Representation = ConfigAscanRepresentation.Envelope;
                config.ArableView = false;
                _app.Run(() => ((AscanPage) _app.Main.PageContent.GetContent(PageContentType.Ascan)).DoShot(new float[0], trace));
            }
            finally
            {
                (config.Representation, config.ArableView) = (representation, arable);
            }

            // At 2248, 8000 × exp(−1) ≈ 2943; at 100, the exponent is −(1948/200)² ≈ −95, so the
            // amplitude is about zero.
            Assert.InRange(trace[2048], 7900, 8100);
            Assert.InRange(trace[2248], 2850, 3050); // 8000 / e one width from the centre
            Assert.InRange(trace[100], 0, 20);
        }

        [Fact]
        public void DraggingTheSliceBarRaisesTheBscanRangeChange()
        {
            _app.Run(() =>
            {
                var plot = _app.Main.PageContent.GetContent(PageContentType.Bscan).FindViewById<BscanView>(Resource.Id.plot);
                var bar = plot.FindViewById<XamarinControls.RangeSeekbar>(Resource.Id.bscan_seekbar);
                // A 1000 px bar over 0..100 puts x = 100 at value 10, nearest the low thumb at 0,
                // and x = 300 at 30.
                bar.Layout(0, 0, 1000, 40);
                bar.SetRange(0, 100);
                bar.SetValues(0, 100);
                (int, int)? range = null;
                System.Action<int, int> handler = (from, to) => range = (from, to);
                plot.RangeChanged += handler;
                bar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 100, 20, 0));
                bar.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Move, 300, 20, 0));
                Assert.Null(range);
                bar.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, 300, 20, 0));
                // The handler is removed before the assertion so it does not stay attached to the
                // shared plot.
                plot.RangeChanged -= handler;

                // The low thumb, nearest to the finger, follows it to 30 of 0..100; the event comes on lifting.
                Assert.Equal((30, 100), range);
            });
        }
    }
}
