using System;
using System.Linq;
using Android.Views;
using Device;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Pages;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>
    /// A-scan mode jobs from the start, behind the licence gate (SW1 stored), against a stand-in unit on 127.0.7.x.
    /// </summary>
    [Collection("App")]
    public class AscanTests : IDisposable
    {
        private readonly AppFixture _app;
        private readonly Unit _unit;

        public AscanTests(AppFixture app)
        {
            _app = app;
            _unit = CommsTests.StartUnit("127.0.7.1");
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                AppSettings.Mode = ModeOption.Ascan;
                MainApplication.ConfigConnection.Type = ConfigConnectionType.Single;
                MainApplication.ConfigConnection.Master = new Classes.Connection { IP = _unit.Address };
            });
            _app.Relaunch();
            _app.WaitFor(() => Main.ConnectionManager.IsConnected, 30000);
        }

        private MainActivity Main => _app.Main;

        private AscanPage Page => _app.Run(() => (AscanPage)Main.PageContent.GetContent(PageContentType.Ascan));

        private AscanView Plot => _app.Run(() => Page.FindViewById<AscanView>(Resource.Id.PageAscan_Plot));

        // The values the top bar shows: amplitude 1, time 1, amplitude 2, time 2, delta amplitude, delta time.
        private double[] TopBar() => _app.Run(() =>
        {
            var bar = (ViewGroup)Page.TopBarContent;
            return Enumerable.Range(0, bar.ChildCount).Select(i => ((TopBarItem)bar.GetChildAt(i)).Value).ToArray();
        });

        // A tap on the A-scan plot at the given time (µs) and level (%), from down to up (ms of the gesture clock).
        private void Touch(float time, float level, long down, long up) => _app.Run(() =>
        {
            var chart = Plot.Plot;
            var px = chart.GetTransformer(MikePhil.Charting.Components.YAxis.AxisDependency.Left).GetPixelForValues(time, level);
            chart.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, (float)px.X, (float)px.Y, 0));
            chart.DispatchTouchEvent(MotionEvent.Obtain(down, up, MotionEventActions.Up, (float)px.X, (float)px.Y, 0));
        });

        private short[] Trace() => _app.Run(() => Plot.Data.ToArray());

        [Fact]
        public void LiveAscan_ShowsTheReceiversTrace_AndTheTopBarTheGatedEcho()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2, 30000);
            _app.WaitFor(() => Plot.Data.Any(v => v != 0), 30000);
            var expected = new short[4096];
            Reflector.Fill(expected, 0, 1, Reflector.Column(_unit.QuadroTransmitter), Reflector.Element(0), _unit.VectorLength, _unit.Frequency, _unit.Periods);
            var trace = Trace();
            Assert.Equal(expected, trace);

            // Gate 1 selected by a double tap on it, then placed on the echo by a long press.
            var peak = Array.IndexOf(trace, trace.Max());
            Touch(175, 75, 0, 50);
            Touch(175, 75, 100, 150);
            Touch(peak, 50, 1000, 1600);
            _app.WaitFor(() => TopBar()[1] == peak);
            Assert.Equal(MathHelper.AmplitudeToDecibel(trace[peak]), TopBar()[0], 3);
        }

        // Taps the plus (or minus) button of an A-scan settings widget.
        private void Step(int widgetId, bool plus = true) => _app.Run(() =>
        {
            var widget = Main.SidebarContent.GetContent(SidebarContentType.AscanConfig).FindViewById<View>(widgetId);
            (widget.FindViewById<View>(plus ? Resource.Id.btn_plus : Resource.Id.btn_minus) ?? widget.FindViewById<View>(plus ? Resource.Id.btnPlus : Resource.Id.btnMinus)).PerformClick();
        });

        [Fact]
        public void Settings_EachHardwareSettingReachesTheUnit_AndItsNextTraces()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2 && Plot.Data.Any(v => v != 0), 30000);
            var before = _unit.Settings;
            var (periods, averaging) = (_unit.Periods, _unit.Averaging);
            foreach (var id in new[] { Resource.Id.analog_gain, Resource.Id.tgc, Resource.Id.tgc_delay, Resource.Id.periods_number, Resource.Id.average_count, Resource.Id.tr_quadro })
                Step(id);
            try
            {
                _app.WaitFor(() => new[] { "GAIN", "TGC X 100", "TGC DELAY" }.All(k => _unit.Settings[k] != before[k]));
                _app.WaitFor(() => _unit.Periods != periods && _unit.Averaging == averaging + 1 && _unit.QuadroTransmitter == 1);
                var expected = new short[4096];
                Reflector.Fill(expected, 0, 1, Reflector.Column(1), Reflector.Element(0), _unit.VectorLength, _unit.Frequency, _unit.Periods);
                _app.WaitFor(() => Plot.Data.SequenceEqual(expected));

                Step(Resource.Id.measurement_mode);
                Step(Resource.Id.tr_single);
                Step(Resource.Id.rc);
                _app.WaitFor(() => _unit.MeasuringState == 1 && _unit.SingleTransmitter == 1);
                Reflector.Fill(expected, 0, 1, Reflector.Element(1), Reflector.Element(1), _unit.VectorLength, _unit.Frequency, _unit.Periods);
                _app.WaitFor(() => Plot.Data.SequenceEqual(expected));
            }
            finally
            {
                foreach (var id in new[] { Resource.Id.analog_gain, Resource.Id.tgc, Resource.Id.tgc_delay, Resource.Id.periods_number, Resource.Id.average_count, Resource.Id.tr_quadro, Resource.Id.tr_single, Resource.Id.rc })
                    Step(id, false);
                Step(Resource.Id.measurement_mode, false);
            }
        }

        [Fact]
        public void SensorMap_PickingARowSetsTheReceiver_AndTheTracesFollowIt()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2 && Plot.Data.Any(v => v != 0), 30000);
            void Pick(int row) => _app.Run(() =>
            {
                var chart = Page.FindViewById<ArableView>(Resource.Id.PageAscan_Arable).Plot;
                var px = chart.GetTransformer(MikePhil.Charting.Components.YAxis.AxisDependency.Left).GetPixelForValues(300, row + 0.5f);
                chart.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, (float)px.X, (float)px.Y, 0));
                chart.DispatchTouchEvent(MotionEvent.Obtain(0, 600, MotionEventActions.Up, (float)px.X, (float)px.Y, 0));
            });
            Pick(12);
            try
            {
                Assert.Equal(13, MainApplication.ConfigAscan.Receiver);
                Assert.Equal(13, _app.Run(() => (int)Main.SidebarContent.GetContent(SidebarContentType.AscanConfig).FindViewById<NumericUpDown>(Resource.Id.rc).Value));
                var expected = new short[4096];
                Reflector.Fill(expected, 0, 1, Reflector.Column(_unit.QuadroTransmitter), Reflector.Element(12), _unit.VectorLength, _unit.Frequency, _unit.Periods);
                _app.WaitFor(() => Plot.Data.SequenceEqual(expected));
            }
            finally
            {
                Pick(0);
            }
        }

        [Fact]
        public void Representation_EnvelopeReplacesTheTraceByItsHilbertMagnitude()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2 && Plot.Data.Any(v => v != 0), 30000);
            var trace = Trace();
            var peak = Array.IndexOf(trace, trace.Max());
            var quarter = (int)Math.Round(250f / _unit.Frequency);
            try
            {
                while (MainApplication.ConfigAscan.Representation != ConfigAscanRepresentation.Envelope)
                    Step(Resource.Id.representation);
                _app.WaitFor(() => Plot.Data.All(v => v >= 0) && Plot.Data.Max() > 0);
                var envelope = Trace();
                Assert.InRange(envelope[peak], trace[peak] * 0.95, trace[peak] * 1.05);
                Assert.InRange(Math.Abs((int)trace[peak + quarter]), 0, trace[peak] / 10);
                Assert.InRange(envelope[peak + quarter], trace[peak] * 0.35, trace[peak] * 0.65);
            }
            finally
            {
                while (MainApplication.ConfigAscan.Representation != ConfigAscanRepresentation.Normal)
                    Step(Resource.Id.representation);
            }
        }

        [Fact]
        public void Gates_SelectedPlacedAndDraggedByTouch_ShowTheirFrontsAndTheDeltas()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2 && Plot.Data.Any(v => v != 0), 30000);
            var trace = Trace();
            var peak = Array.IndexOf(trace, trace.Max());
            int Front(int from, int to, float percent) => Enumerable.Range(from, to - from).First(i => trace[i] >= MathHelper.PercentToRawAmplitude(percent));
            try
            {
                while (MainApplication.ConfigAscan.AmplitudeAlgorithm != ConfigAscanAlgorithm.DeltaFronts)
                    Step(Resource.Id.algorithm);
                // Gate 1: double tap selects it, a long press centres it on the echo at 20 %.
                Touch(175, 75, 0, 50);
                Touch(175, 75, 100, 150);
                Assert.Equal(ConfigAscanStrobe.First, MainApplication.ConfigAscan.StrobeSelection);
                Touch(peak, 20, 1000, 1600);
                // Gate 2: double tap selects it, a drag brings it from 600 µs at -50 % onto the echo at 50 %.
                Touch(600, -50, 2000, 2050);
                Touch(600, -50, 2100, 2150);
                Assert.Equal(ConfigAscanStrobe.Second, MainApplication.ConfigAscan.StrobeSelection);
                _app.Run(() =>
                {
                    var chart = Plot.Plot;
                    var transformer = chart.GetTransformer(MikePhil.Charting.Components.YAxis.AxisDependency.Left);
                    var from = transformer.GetPixelForValues(600, -50);
                    var to = transformer.GetPixelForValues(peak, 50);
                    chart.DispatchTouchEvent(MotionEvent.Obtain(3000, 3000, MotionEventActions.Down, (float)from.X, (float)from.Y, 0));
                    chart.DispatchTouchEvent(MotionEvent.Obtain(3000, 3050, MotionEventActions.Move, (float)(from.X + to.X) / 2, (float)(from.Y + to.Y) / 2, 0));
                    chart.DispatchTouchEvent(MotionEvent.Obtain(3000, 3100, MotionEventActions.Move, (float)to.X, (float)to.Y, 0));
                    chart.DispatchTouchEvent(MotionEvent.Obtain(3000, 3150, MotionEventActions.Up, (float)to.X, (float)to.Y, 0));
                });
                var (front1, front2) = (Front(peak - 75, peak + 75, 20), Front(peak - 200, peak + 200, 50));
                Assert.True(front1 < front2);
                _app.WaitFor(() => TopBar()[1] == front1 && TopBar()[3] == front2);
                var bar = TopBar();
                Assert.Equal(MathHelper.AmplitudeToDecibel(trace[front1]), bar[0], 3);
                Assert.Equal(MathHelper.AmplitudeToDecibel(trace[front2]), bar[2], 3);
                Assert.Equal((Math.Abs(bar[0] - bar[2]), front2 - front1), (bar[4], bar[5]));
            }
            finally
            {
                while (MainApplication.ConfigAscan.AmplitudeAlgorithm != ConfigAscanAlgorithm.Peak)
                    Step(Resource.Id.algorithm);
                while (MainApplication.ConfigAscan.StrobeSelection != ConfigAscanStrobe.None)
                    Step(Resource.Id.strobe);
            }
        }

        public void Dispose()
        {
            _app.Run(() => MainApplication.ConfigConnection.Master = null);
            _unit.Dispose();
            _app.WaitFor(() => !Main.ConnectionManager.IsConnected, 30000);
        }
    }
}
