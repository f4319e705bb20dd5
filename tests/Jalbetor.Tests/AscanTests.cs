/*
 * Drives the A-scan page of the running app end to end against a unit started for each test, and
 * checks traces, gates, sensor pads and settings through simulated touches and clicks. The
 * constructor stores the SW1 licence, A-scan mode, a single connection to the unit and no selected
 * gate, then relaunches and waits for the connection. Dispose clears the master connection, stops
 * the unit and waits for the app to disconnect. Every view access goes through _app.Run onto the
 * app's thread, and expected traces are built with Reflector.Fill from the unit's current
 * parameters. Each test that changes a setting steps it back in finally, because the fixture is
 * shared across the "App" collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Views;
using Android.Widget;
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
        /// <summary>
        /// Fixture shared by the whole "App" collection: the app instance outlives this class, so
        /// any setting a test leaves behind reaches the next test.
        /// </summary>
        private readonly AppFixture _app;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a freshly started unit, and
        /// Dispose stops it.
        /// </summary>
        private readonly Unit _unit;

        public AscanTests(AppFixture app)
        {
            _app = app;
            _unit = CommsTests.StartUnit("127.0.7.1");
            // Settings are written before Relaunch so that the relaunched app starts from them.
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                AppSettings.Mode = ModeOption.Ascan;
                MainApplication.ConfigConnection.Type = ConfigConnectionType.Single;
                MainApplication.ConfigConnection.Master = new Classes.Connection { IP = _unit.Address };
                // A pick on the sensor map selects gate 1 (cursor mode): each test starts with no gate selected.
                MainApplication.ConfigAscan.StrobeSelection = ConfigAscanStrobe.None;
            });
            _app.Relaunch();
            // Every test assumes a live connection; this waits up to 30 s for it.
            _app.WaitFor(() => Main.ConnectionManager.IsConnected, 30000);
        }

        private MainActivity Main => _app.Main;

        /// <summary>
        /// Resolved again on each access from the page content table, so it always follows the
        /// current page instance.
        /// </summary>
        private AscanPage Page => _app.Run(() => (AscanPage)Main.PageContent.GetContent(PageContentType.Ascan));

        private AscanView Plot => _app.Run(() => Page.FindViewById<AscanView>(Resource.Id.PageAscan_Plot));

        // The values the top bar shows: amplitude 1, time 1, amplitude 2, time 2, delta amplitude, delta time.
        private double[] TopBar() => _app.Run(() =>
        {
            // The children are read in order and each is cast to TopBarItem, so indexes 0 to 5 map
            // to the values listed above, and any other child type would throw.
            var bar = (ViewGroup)Page.TopBarContent;
            return Enumerable.Range(0, bar.ChildCount).Select(i => ((TopBarItem)bar.GetChildAt(i)).Value).ToArray();
        });

        // A tap on the A-scan plot at the given time (µs) and level (%), from down to up (ms of the gesture clock).
        private void Touch(float time, float level, long down, long up) => _app.Run(() =>
        {
            var chart = Plot.Plot;
            // The left-axis transformer turns chart values into pixels, so the tap lands on the
            // given time and level whatever the current zoom.
            var px = chart.GetTransformer(MikePhil.Charting.Components.YAxis.AxisDependency.Left).GetPixelForValues(time, level);
            // Down and Up share the down time, and their gap is the press length: callers use 50
            // ms for the taps of a double tap and 600 ms for a long press.
            chart.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, (float)px.X, (float)px.Y, 0));
            chart.DispatchTouchEvent(MotionEvent.Obtain(down, up, MotionEventActions.Up, (float)px.X, (float)px.Y, 0));
        });

        /// <summary>
        /// ToArray takes a snapshot, so later comparisons are not affected by the plot receiving
        /// new data.
        /// </summary>
        private short[] Trace() => _app.Run(() => Plot.Data.ToArray());

        private View Sidebar => _app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.AscanConfig));

        // A long press on the sensor map's row (receiver row + 1).
        private void Pick(int row) => _app.Run(() =>
        {
            var chart = Page.FindViewById<ArableView>(Resource.Id.PageAscan_Arable).Plot;
            // x is fixed at 300, and y is row + 0.5 so that the press lands in the middle of the
            // row band. For example, Pick(12) presses at y = 12.5 and the receiver becomes 13.
            var px = chart.GetTransformer(MikePhil.Charting.Components.YAxis.AxisDependency.Left).GetPixelForValues(300, row + 0.5f);
            chart.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, (float)px.X, (float)px.Y, 0));
            // A 600 ms gap between Down and Up makes this a long press.
            chart.DispatchTouchEvent(MotionEvent.Obtain(0, 600, MotionEventActions.Up, (float)px.X, (float)px.Y, 0));
        });

        // Taps the value of a sensor widget, then a key of the pad that opens; returns the pad.
        private PopupWindow Pad(int widgetId, int keyId) => _app.Run(() =>
        {
            Sidebar.FindViewById<View>(widgetId).FindViewById<View>(Resource.Id.txt_value).PerformClick();
            // The last open popup is taken as the pad that the value click just opened.
            var pad = AppFixture.Popups().Last();
            pad.ContentView.FindViewById<View>(keyId).PerformClick();
            // The pad is returned so callers can check IsShowing: it is closed after a key it
            // accepts and stays open after one it ignores.
            return pad;
        });

        private string Shown(int widgetId) => _app.Run(() => Sidebar.FindViewById<View>(widgetId).FindViewById<TextView>(Resource.Id.txt_value).Text);

        [Fact]
        public void LiveAscan_ShowsTheReceiversTrace_AndTheTopBarTheGatedEcho()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2, 30000);
            _app.WaitFor(() => Plot.Data.Any(v => v != 0), 30000);
            var expected = new short[4096];
            // Expected 4096-sample trace for the unit's quadro transmitter column and element 0,
            // using the unit's vector length, frequency and periods; the trace shown must match it
            // sample for sample.
            Reflector.Fill(expected, 0, 1, Reflector.Column(_unit.QuadroTransmitter), Reflector.Element(0), _unit.VectorLength, _unit.Frequency, _unit.Periods);
            var trace = Trace();
            Assert.Equal(expected, trace);

            // Gate 1 selected by a double tap on it, then placed on the echo by a long press.
            var peak = Array.IndexOf(trace, trace.Max());
            // Two 50 ms taps at the same point, 50 ms apart, make the double tap that selects gate
            // 1.
            Touch(175, 75, 0, 50);
            Touch(175, 75, 100, 150);
            // A 600 ms press at the peak places the selected gate on the echo.
            Touch(peak, 50, 1000, 1600);
            _app.WaitFor(() => TopBar()[1] == peak);
            // Amplitude 1 must be the peak's raw value converted to dB, to 3 decimal places.
            Assert.Equal(MathHelper.AmplitudeToDecibel(trace[peak]), TopBar()[0], 3);
        }

        // Taps the plus (or minus) button of an A-scan settings widget.
        private void Step(int widgetId, bool plus = true) => _app.Run(() =>
        {
            var widget = Sidebar.FindViewById<View>(widgetId);
            (widget.FindViewById<View>(plus ? Resource.Id.btn_plus : Resource.Id.btn_minus) ?? widget.FindViewById<View>(plus ? Resource.Id.btnPlus : Resource.Id.btnMinus)).PerformClick();
        });

        [Fact]
        public void Settings_EachHardwareSettingReachesTheUnit_AndItsNextTraces()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2 && Plot.Data.Any(v => v != 0), 30000);
            // Snapshot of the unit's settings, so that the changed keys can be compared
            // afterwards.
            var before = _unit.Settings;
            var (periods, averaging) = (_unit.Periods, _unit.Averaging);
            // One plus step on each of the six hardware widgets, all before any wait.
            foreach (var id in new[] { Resource.Id.analog_gain, Resource.Id.tgc, Resource.Id.tgc_delay, Resource.Id.periods_number, Resource.Id.average_count, Resource.Id.tr_quadro })
                Step(id);
            try
            {
                // Only checks that gain, TGC and TGC delay changed on the unit, not what they
                // changed to.
                _app.WaitFor(() => new[] { "GAIN", "TGC X 100", "TGC DELAY" }.All(k => _unit.Settings[k] != before[k]));
                // Averaging must rise by exactly one step and the quadro transmitter must become
                // 1.
                _app.WaitFor(() => _unit.Periods != periods && _unit.Averaging == averaging + 1 && _unit.QuadroTransmitter == 1);
                var expected = new short[4096];
                // Column(1) because the quadro transmitter is now 1.
                Reflector.Fill(expected, 0, 1, Reflector.Column(1), Reflector.Element(0), _unit.VectorLength, _unit.Frequency, _unit.Periods);
                _app.WaitFor(() => Plot.Data.SequenceEqual(expected));

                // Mode step first, then the single transmitter and receiver steps; the unit's
                // measuring state and single transmitter both read 1 afterwards.
                Step(Resource.Id.measurement_mode);
                Step(Resource.Id.tr_single);
                Step(Resource.Id.rc);
                _app.WaitFor(() => _unit.MeasuringState == 1 && _unit.SingleTransmitter == 1);
                // Now element 1 serves as both transmitter and receiver.
                Reflector.Fill(expected, 0, 1, Reflector.Element(1), Reflector.Element(1), _unit.VectorLength, _unit.Frequency, _unit.Periods);
                _app.WaitFor(() => Plot.Data.SequenceEqual(expected));
            }
            finally
            {
                // One minus step per widget undoes the single plus step above; the measurement
                // mode goes back last, after the sensor widgets.
                foreach (var id in new[] { Resource.Id.analog_gain, Resource.Id.tgc, Resource.Id.tgc_delay, Resource.Id.periods_number, Resource.Id.average_count, Resource.Id.tr_quadro, Resource.Id.tr_single, Resource.Id.rc })
                    Step(id, false);
                Step(Resource.Id.measurement_mode, false);
            }
        }

        [Fact]
        public void SensorMap_PickingARowSetsTheReceiver_AndTheTracesFollowIt()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2 && Plot.Data.Any(v => v != 0), 30000);
            // The picked row maps to receiver row + 1, both in the config and in the rc widget.
            Pick(12);
            try
            {
                Assert.Equal(13, MainApplication.ConfigAscan.Receiver);
                Assert.Equal(13, _app.Run(() => (int)Main.SidebarContent.GetContent(SidebarContentType.AscanConfig).FindViewById<NumericUpDown>(Resource.Id.rc).Value));
                var expected = new short[4096];
                // Element(12) for receiver 13, the same zero-based index that Pick received.
                Reflector.Fill(expected, 0, 1, Reflector.Column(_unit.QuadroTransmitter), Reflector.Element(12), _unit.VectorLength, _unit.Frequency, _unit.Periods);
                _app.WaitFor(() => Plot.Data.SequenceEqual(expected));
            }
            finally
            {
                // Row 0 puts the receiver back to 1.
                Pick(0);
            }
        }

        [Fact]
        public void Representation_EnvelopeReplacesTheTraceByItsHilbertMagnitude()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2 && Plot.Data.Any(v => v != 0), 30000);
            var trace = Trace();
            var peak = Array.IndexOf(trace, trace.Max());
            // Samples in a quarter period, rounded: for example, a frequency of 50 gives 250 / 50
            // = 5 samples.
            var quarter = (int)Math.Round(250f / _unit.Frequency);
            try
            {
                // Each step cycles the representation; the loop stops once Envelope is reached.
                while (MainApplication.ConfigAscan.Representation != ConfigAscanRepresentation.Envelope)
                    Step(Resource.Id.representation);
                // The envelope has no negative samples, so waiting for all values to be ≥ 0 with
                // some above zero shows that the switch has reached the plot.
                _app.WaitFor(() => Plot.Data.All(v => v >= 0) && Plot.Data.Max() > 0);
                var envelope = Trace();
                // At the peak, the envelope stays within 5 % of the raw peak.
                Assert.InRange(envelope[peak], trace[peak] * 0.95, trace[peak] * 1.05);
                // A quarter period later, the raw trace is near a zero crossing, within 10 % of
                // the peak.
                Assert.InRange(Math.Abs((int)trace[peak + quarter]), 0, trace[peak] / 10);
                // Yet the envelope there is still 35–65 % of the peak, which a rectified trace
                // near zero would not give.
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
            // Index of the first sample in [from, to) whose raw value reaches the level converted
            // from percent; First throws if no sample reaches it.
            int Front(int from, int to, float percent) => Enumerable.Range(from, to - from).First(i => trace[i] >= MathHelper.PercentToRawAmplitude(percent));
            try
            {
                // DeltaFronts makes the gates report fronts and the top bar report their deltas.
                while (MainApplication.ConfigAscan.AmplitudeAlgorithm != ConfigAscanAlgorithm.DeltaFronts)
                    Step(Resource.Id.algorithm);
                // Gate 1: double tap selects it, a long press centres it on the echo at 20 %.
                Touch(175, 75, 0, 50);
                Touch(175, 75, 100, 150);
                // Confirms that the double tap selected gate 1.
                Assert.Equal(ConfigAscanStrobe.First, MainApplication.ConfigAscan.StrobeSelection);
                // Long press at the peak, level 20, places gate 1 there.
                Touch(peak, 20, 1000, 1600);
                // Gate 2: double tap selects it, a drag brings it from 600 µs at -50 % onto the echo at 50 %.
                Touch(600, -50, 2000, 2050);
                Touch(600, -50, 2100, 2150);
                Assert.Equal(ConfigAscanStrobe.Second, MainApplication.ConfigAscan.StrobeSelection);
                _app.Run(() =>
                {
                    var chart = Plot.Plot;
                    var transformer = chart.GetTransformer(MikePhil.Charting.Components.YAxis.AxisDependency.Left);
                    // Drag from the gate's starting point to the peak at 50 %, with a midway Move,
                    // all in one gesture with down time 3000.
                    var from = transformer.GetPixelForValues(600, -50);
                    var to = transformer.GetPixelForValues(peak, 50);
                    chart.DispatchTouchEvent(MotionEvent.Obtain(3000, 3000, MotionEventActions.Down, (float)from.X, (float)from.Y, 0));
                    chart.DispatchTouchEvent(MotionEvent.Obtain(3000, 3050, MotionEventActions.Move, (float)(from.X + to.X) / 2, (float)(from.Y + to.Y) / 2, 0));
                    chart.DispatchTouchEvent(MotionEvent.Obtain(3000, 3100, MotionEventActions.Move, (float)to.X, (float)to.Y, 0));
                    chart.DispatchTouchEvent(MotionEvent.Obtain(3000, 3150, MotionEventActions.Up, (float)to.X, (float)to.Y, 0));
                });
                // Gate 1 is searched ±75 samples around the peak at 20 %, and gate 2 ±200 at 50 %.
                // The higher level is reached later on the rising echo, so front1 must come before
                // front2.
                var (front1, front2) = (Front(peak - 75, peak + 75, 20), Front(peak - 200, peak + 200, 50));
                Assert.True(front1 < front2);
                _app.WaitFor(() => TopBar()[1] == front1 && TopBar()[3] == front2);
                var bar = TopBar();
                Assert.Equal(MathHelper.AmplitudeToDecibel(trace[front1]), bar[0], 3);
                Assert.Equal(MathHelper.AmplitudeToDecibel(trace[front2]), bar[2], 3);
                // Delta amplitude is the absolute dB difference and delta time is front2 − front1.
                Assert.Equal((Math.Abs(bar[0] - bar[2]), front2 - front1), (bar[4], bar[5]));
            }
            finally
            {
                // Puts back the Peak algorithm and no selected gate, which the constructor and
                // other tests start from.
                while (MainApplication.ConfigAscan.AmplitudeAlgorithm != ConfigAscanAlgorithm.Peak)
                    Step(Resource.Id.algorithm);
                while (MainApplication.ConfigAscan.StrobeSelection != ConfigAscanStrobe.None)
                    Step(Resource.Id.strobe);
            }
        }

        // Two fingers down about (x, y), 100 px apart, then spread to 200 and 400 px apart.
        private static void Pinch(View chart, float x, float y)
        {
            // Builds a two-pointer event with pointer ids 0 and 1 at x − half and x + half on the
            // same y, under the shared down time 3000.
            MotionEvent Fingers(MotionEventActions action, long time, float half) => MotionEvent.Obtain(3000, time, action, 2,
                new[] { new MotionEvent.PointerProperties { Id = 0 }, new MotionEvent.PointerProperties { Id = 1 } },
                new[] { new MotionEvent.PointerCoords { X = x - half, Y = y }, new MotionEvent.PointerCoords { X = x + half, Y = y } }, 0, 0, 1, 1, 0, 0, 0, 0);
            // The first finger goes down alone at x − 50. Pointer2Down adds the second at x + 50,
            // the fingers spread to 200 and then 400 px apart, the second finger lifts, and the
            // first lifts at x − 200.
            chart.DispatchTouchEvent(MotionEvent.Obtain(3000, 3000, MotionEventActions.Down, x - 50, y, 0));
            chart.DispatchTouchEvent(Fingers(MotionEventActions.Pointer2Down, 3010, 50));
            chart.DispatchTouchEvent(Fingers(MotionEventActions.Move, 3050, 100));
            chart.DispatchTouchEvent(Fingers(MotionEventActions.Move, 3100, 200));
            chart.DispatchTouchEvent(Fingers(MotionEventActions.Pointer2Up, 3150, 200));
            chart.DispatchTouchEvent(MotionEvent.Obtain(3000, 3200, MotionEventActions.Up, x - 200, y, 0));
        }

        [Fact]
        public void Zoom_PinchOnTheSensorMapZoomsTheTraceWithIt()
        {
            var map = _app.Run(() => Page.FindViewById<ArableView>(Resource.Id.PageAscan_Arable));
            // Pinch about the centre of the map.
            _app.Run(() => Pinch(map.Plot, map.Plot.Width / 2f, map.Plot.Height / 2f));
            var area = _app.Run(() => map.VisualArea);
            // The map's visible width must end between 502 and 522, and the A-scan plot's left and
            // right must equal the map's, showing that one zoom drives both.
            Assert.InRange(area.Width(), 502, 522);
            Assert.Equal((area.Left, area.Right), _app.Run(() => (Plot.VisualArea.Left, Plot.VisualArea.Right)));
        }

        [Fact]
        public void Gates_PinchOnTheSelectedGateResizesIt_AndItsReadOut()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2 && Plot.Data.Any(v => v != 0), 30000);
            var trace = Trace();
            var peak = Array.IndexOf(trace, trace.Max());
            try
            {
                // Gate 1 selected, then centred 125 µs before the echo: 150 µs wide, it ends short of it.
                Touch(175, 75, 0, 50);
                Touch(175, 75, 100, 150);
                Touch(peak - 125, 20, 1000, 1600);
                // The gate ends before the echo, so no front is found and time 1 reads 0.
                Assert.Equal(0, TopBar()[1]);
                // Two fingers on it, spread to twice their distance: the gate doubles about its centre and reaches the echo.
                _app.Run(() =>
                {
                    // Centre pixel of gate 1, where it was placed.
                    var centre = Plot.Plot.GetTransformer(MikePhil.Charting.Components.YAxis.AxisDependency.Left).GetPixelForValues(peak - 125, 20);
                    Pinch(Plot.Plot, (float)centre.X, (float)centre.Y);
                });
                // Width 300 within 2, twice the 150 µs set before.
                Assert.Equal(300, _app.Run(() => Plot.Strobe1.X1 - Plot.Strobe1.X0), 2);
                // Doubled about peak − 125, the gate now spans peak − 275 to peak + 25, so it
                // covers the echo and time 1 reads the peak.
                _app.WaitFor(() => TopBar()[1] == peak);
            }
            finally
            {
                while (MainApplication.ConfigAscan.StrobeSelection != ConfigAscanStrobe.None)
                    Step(Resource.Id.strobe);
            }
        }

        [Fact]
        public void SensorPads_SetTheReceiverAndTheTransmitter_AndIgnoreTheCurrentSensorsKey()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2, 30000);
            try
            {
                // Key 11 of the 32-sensor pad is column 3 of row 2; key 3 of the 8-column pad fires column 3.
                Assert.False(Pad(Resource.Id.rc, Resource.Id.btnTxt11).IsShowing);
                Assert.False(Pad(Resource.Id.tr_quadro, Resource.Id.btnTxt3).IsShowing);
                // Receiver 11 is shown as "3.2".
                Assert.Equal((11, "3.2"), (MainApplication.ConfigAscan.Receiver, Shown(Resource.Id.rc)));
                // Key 3 on the column pad leaves the unit reporting quadro transmitter 2.
                _app.WaitFor(() => _unit.QuadroTransmitter == 2);

                // The current sensor's key is off: the pad stays open.
                var pad = Pad(Resource.Id.rc, Resource.Id.btnTxt11);
                Assert.True(pad.IsShowing);
                // Nothing closed the pad, so it is dismissed here.
                _app.Run(pad.Dismiss);
            }
            finally
            {
                // Key 1 on each pad puts the receiver and the transmitter back to the first
                // sensor.
                Pad(Resource.Id.rc, Resource.Id.btnTxt1);
                Pad(Resource.Id.tr_quadro, Resource.Id.btnTxt1);
            }
        }

        [Fact]
        public void AbsRepresentation_GatesMeasureTheRectifiedTrace()
        {
            _app.WaitFor(() => _unit.MeasuringState == 2 && Plot.Data.Any(v => v != 0), 30000);
            var trace = Trace();
            var peak = Array.IndexOf(trace, trace.Max());
            try
            {
                // One step from Peak, which the other tests restore in finally, gives Front.
                Step(Resource.Id.algorithm);
                Assert.Equal(ConfigAscanAlgorithm.Front, MainApplication.ConfigAscan.AmplitudeAlgorithm);
                // Gate 2 selected by a double tap, then centred on the echo 5 % below the baseline.
                Touch(600, -50, 0, 50);
                Touch(600, -50, 100, 150);
                // A negative level puts the gate below the baseline.
                Touch(peak, -5, 1000, 1600);
                // One step from Normal gives Abs.
                Step(Resource.Id.representation);
                Assert.Equal(ConfigAscanRepresentation.Abs, MainApplication.ConfigAscan.Representation);
                // Its front is the first sample whose magnitude reaches the gate's level: here on a negative half-wave.
                var gate = Plot.Strobe2;
                // Searches the gate's X0 to X1 span, comparing each sample's magnitude with the
                // magnitude of the gate's level.
                var front = Enumerable.Range((int)gate.X0, (int)gate.X1 - (int)gate.X0)
                    .First(i => Math.Abs(trace[i]) >= MathHelper.PercentToRawAmplitude(Math.Abs(gate.Y)));
                // The front falls on a negative sample, so it is measured on the rectified trace.
                Assert.True(trace[front] < 0);
                _app.WaitFor(() => TopBar()[3] == front);
                Assert.Equal(MathHelper.AmplitudeToDecibel(trace[front]), TopBar()[2], 3);
            }
            finally
            {
                while (MainApplication.ConfigAscan.Representation != ConfigAscanRepresentation.Normal)
                    Step(Resource.Id.representation);
                while (MainApplication.ConfigAscan.AmplitudeAlgorithm != ConfigAscanAlgorithm.Peak)
                    Step(Resource.Id.algorithm);
                while (MainApplication.ConfigAscan.StrobeSelection != ConfigAscanStrobe.None)
                    Step(Resource.Id.strobe);
            }
        }

        // The brightest grey of the sensor map as its GL surface last drew it.
        private int Brightest()
        {
            var surface = _app.Run(() => Page.FindViewById<ArableView>(Resource.Id.PageAscan_Arable).Surface);
            // Reads the surface's last frame without asking for a new draw, waiting at most 10 s.
            var pixels = AppFixture.Frame(surface, draw: false, milliseconds: 10000);
            // Takes the first byte of every 4-byte pixel; on a grey image this is the brightness.
            return pixels.Where((_, i) => i % 4 == 0).Max();
        }

        [Fact]
        public void SoftwareGain_BrightensTheSensorMap()
        {
            // Waits until the map shows something brighter than black.
            _app.WaitFor(() => _unit.MeasuringState == 2 && Brightest() > 0, 30000);
            var before = Brightest();
            // Two plus steps make the software gain 2.
            Step(Resource.Id.software_gain);
            Step(Resource.Id.software_gain);
            try
            {
                Assert.Equal(2, MainApplication.ConfigAscan.SoftwareGain);
                // 2 dB scales brightness by 10^(2/20) ≈ 1.259: for example, 100 before gives ≈
                // 125.9, and the result must be within 4 of that.
                _app.WaitFor(() => Math.Abs(Brightest() - before * Math.Pow(10, 2 / 20.0)) < 4);
            }
            finally
            {
                Step(Resource.Id.software_gain, false);
                Step(Resource.Id.software_gain, false);
            }
        }

        [Fact]
        public void TgcSwitch_HidesAndShowsTheTgcCurve()
        {
            // The curve counts as shown only if the right axis is on and dataset 1 is visible.
            bool CurveShown() => _app.Run(() => Plot.Plot.AxisRight.Enabled && Plot.Plot.Data.GetDataSetByIndex(1).Visible);
            // A TGC step first, after which the curve must be shown.
            Step(Resource.Id.tgc);
            try
            {
                Assert.True(CurveShown());
                Step(Resource.Id.tgc_enable);
                Assert.False(MainApplication.ConfigAscan.TGCEnable);
                Assert.False(CurveShown());
                Step(Resource.Id.tgc_enable);
                Assert.True(CurveShown());
            }
            finally
            {
                Step(Resource.Id.tgc, false);
                // TGC is switched back on only if the toggles above left it off.
                if (!MainApplication.ConfigAscan.TGCEnable)
                    Step(Resource.Id.tgc_enable);
            }
        }

        [Fact]
        public void SensorMapSwitch_HidesAndShowsTheMap()
        {
            var map = _app.Run(() => Page.FindViewById<ArableView>(Resource.Id.PageAscan_Arable));
            Step(Resource.Id.arable_view);
            try
            {
                // The switch turns both the config flag and the view's visibility off together.
                Assert.Equal((false, ViewStates.Gone), (MainApplication.ConfigAscan.ArableView, _app.Run(() => map.Visibility)));
            }
            finally
            {
                Step(Resource.Id.arable_view);
            }
            // The second click shows the map again.
            Assert.Equal(ViewStates.Visible, _app.Run(() => map.Visibility));
        }

        [Fact]
        public void ViewGate_InDeveloperMode_IsTheRangeADoubleTapZoomsBackTo()
        {
            // Looked up before developer mode is switched on, so the same view is checked both
            // times.
            var gate = _app.Run(() => Sidebar.FindViewById<View>(Resource.Id.view_gate));
            _app.DeveloperMode(true);
            try
            {
                Assert.Equal(ViewStates.Visible, _app.Run(() => gate.Visibility));
                Step(Resource.Id.view_gate);
                // A double tap on no gate, with none selected, zooms the trace and the sensor map back to the view gate.
                Touch(500, 0, 0, 50);
                Touch(500, 0, 100, 150);
                // The double tap sets the plot's visible range to 0 to 1536, and the map's right
                // edge follows.
                Assert.Equal((0f, 1536f), _app.Run(() => (Plot.VisualArea.Left, Plot.VisualArea.Right)));
                Assert.Equal(1536f, _app.Run(() => Page.FindViewById<ArableView>(Resource.Id.PageAscan_Arable).VisualArea.Right));
            }
            finally
            {
                Step(Resource.Id.view_gate, false);
                _app.DeveloperMode(false);
            }
            // The widget is hidden again once developer mode is off.
            Assert.Equal(ViewStates.Gone, _app.Run(() => gate.Visibility));
        }

        [Fact]
        public void Pair16x4_PadsAndMapPickTransmittersAndReceiversAcrossBothUnits()
        {
            // The second unit is stopped at the end of the test by using.
            using var slave = CommsTests.StartUnit("127.0.7.2");
            var connection = _app.Run(() => Main.PageContent.GetContent(PageContentType.Connection));
            _app.DeveloperMode(true);
            try
            {
                // The type is chosen in Setup mode; back in A-scan mode the sensor map's surface is made again for the pair.
                _app.Run(() =>
                {
                    // The slave address is set before the double-horizontal type is clicked, all
                    // in Setup mode, and A-scan mode is selected afterwards.
                    Main.StatusBar.SelectMode(ModeOption.Setup);
                    MainApplication.ConfigConnection.Slave = new Classes.Connection { IP = slave.Address };
                    connection.FindViewById(Resource.Id.type_double_horizontal).PerformClick();
                    Main.StatusBar.SelectMode(ModeOption.Ascan);
                });
                // Waits until the master and the slave each report the states this test expects
                // for the pair.
                _app.WaitFor(() => Main.ConnectionManager.IsConnected && _unit.MainState == 2 && slave.MainState == 4 && slave.MeasuringState == 2, 30000);
                // The 16-column pad: column 10 is the slave's column 2. The 64-sensor pad: key "11.2" is sensor 27, on the slave.
                Pad(Resource.Id.tr_quadro, Resource.Id.key10);
                Pad(Resource.Id.rc, Resource.Id.single_hor_keyboard_sensor_27);
                Assert.Equal((27, "11.2"), (MainApplication.ConfigAscan.Receiver, Shown(Resource.Id.rc)));
                // Column 10 belongs to the slave, so the master reports -1 and the slave 1.
                _app.WaitFor(() => _unit.QuadroTransmitter == -1 && slave.QuadroTransmitter == 1);
                var expected = new short[4096];
                // Expected trace from zero-based column 9 and element 26 with 16 as the second
                // argument, using the slave's parameters.
                Reflector.Fill(expected, 0, 1, Reflector.Column(9, 16), Reflector.Element(26, 16), slave.VectorLength, slave.Frequency, slave.Periods);
                _app.WaitFor(() => Plot.Data.SequenceEqual(expected));

                // The sensor map has a row per element of the pair: row 40 is the slave's first column, third row.
                var image = _app.Run(() => Page.FindViewById<ArableView>(Resource.Id.PageAscan_Arable).Surface);
                // Reads the map's private buffer by reflection and waits until it is 4096 × 64 × 4
                // bytes, so that the pick below hits the map rebuilt for the pair.
                _app.WaitFor(() => (typeof(ArableImage).GetField("_dataBuffer", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(image) as Ogl.Buffers.StorageBufferObject)?.Size == 4096 * 64 * 4);
                Pick(40);
                // Row 40 gives receiver 41, as row + 1.
                Assert.Equal(41, MainApplication.ConfigAscan.Receiver);
                Reflector.Fill(expected, 0, 1, Reflector.Column(9, 16), Reflector.Element(40, 16), slave.VectorLength, slave.Frequency, slave.Periods);
                _app.WaitFor(() => Plot.Data.SequenceEqual(expected));

                // Matrix mode: the 64-sensor pad picks the single transmitter, sensor 27 on the slave.
                Step(Resource.Id.measurement_mode);
                Pad(Resource.Id.tr_single, Resource.Id.single_hor_keyboard_sensor_27);
                Reflector.Fill(expected, 0, 1, Reflector.Element(26, 16), Reflector.Element(40, 16), slave.VectorLength, slave.Frequency, slave.Periods);
                _app.WaitFor(() => Plot.Data.SequenceEqual(expected));
            }
            finally
            {
                // Leaves Matrix mode only if the test got that far.
                if (MainApplication.CurrentConfig.MeasurementMode == Ogl.Compute.ConfigMeasurementMode.Matrix)
                    Step(Resource.Id.measurement_mode, false);
                _app.Run(() =>
                {
                    Main.StatusBar.SelectMode(ModeOption.Setup);
                    // The slave is cleared before the single type is clicked, the reverse of the
                    // setup above.
                    MainApplication.ConfigConnection.Slave = null;
                    connection.FindViewById(Resource.Id.type_single).PerformClick();
                    Main.StatusBar.SelectMode(ModeOption.Ascan);
                });
                _app.DeveloperMode(false);
                // Waits for the master alone to be connected again and to report state 1.
                _app.WaitFor(() => Main.ConnectionManager.IsConnected && _unit.MainState == 1, 30000);
            }
        }

        /// <summary>
        /// Clears the master, stops the unit and waits for the disconnect, so that the next test's
        /// constructor starts from an unconnected app.
        /// </summary>
        public void Dispose()
        {
            _app.Run(() => MainApplication.ConfigConnection.Master = null);
            _unit.Dispose();
            _app.WaitFor(() => !Main.ConnectionManager.IsConnected, 30000);
        }
    }
}
