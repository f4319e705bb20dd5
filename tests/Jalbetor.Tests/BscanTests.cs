using System;
using System.Linq;
using System.Reflection;
using Android.Views;
using Device;
using Jalbetor.Classes;
using Jalbetor.UI;
using Jalbetor.UI.Pages;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;
using MikePhil.Charting.Components;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>
    /// B-scan and crack jobs from the start, behind the licence gate (SW1 stored), against a stand-in unit on 127.0.8.x,
    /// with GL on Mesa. The unit's simulated reflector lies Reflector.Depth mm deep under the array's centre.
    /// </summary>
    [Collection("App")]
    public class BscanTests
    {
        /// <summary>
        /// The shared app from the "App" collection; every read or write of views, settings or the
        /// current measurement goes through its Run or WaitFor.
        /// </summary>
        private readonly AppFixture _app;

        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test in the
        /// class.
        /// </summary>
        public BscanTests(AppFixture app)
        {
            _app = app;
            // These stored settings are read by the activity; each test calls Relaunch before
            // relying on them.
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                AppSettings.Mode = ModeOption.Bscan;
                // With millimetres as the unit, the top bar's X and depth values compare directly
                // with the reflector's millimetre position.
                CoreLibrary.AppSettings.Unit = CoreLibrary.MeasureUnit.Mm;
                MainApplication.ConfigConnection.Type = ConfigConnectionType.Single;
            });
            // Earlier tests in the collection may have changed the live configs; resetting here
            // gives each test the same starting point.
            Defaults();
        }

        private MainActivity Main => _app.Main;

        /// <summary>
        /// Looked up on each use through the activity in front, which changes with every Relaunch.
        /// </summary>
        private BscanPage Page => _app.Run(() => (BscanPage)Main.PageContent.GetContent(PageContentType.Bscan));

        /// <summary>
        /// Read through the fixture, which reads the page's private plot field.
        /// </summary>
        private BscanView Plot => _app.BscanPlot;

        // The value a top bar item of the B-scan page shows.
        private double Bar(string field) => _app.Run(() =>
            ((UI.Controls.TopBarItem)typeof(BscanPage).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Page)).Value);

        [Fact]
        public void LiveShot_IsReconstructed_AndTheCursorFindsTheReflector()
        {
            using (var unit = CommsTests.StartUnit("127.0.8.1"))
            {
                // The master is set before the relaunch; the wait below then sees the new activity
                // connect to the unit.
                _app.Run(() => MainApplication.ConfigConnection.Master = new Connection { IP = "127.0.8.1" });
                _app.Relaunch();
                try
                {
                    // Both sides must be ready: the app connected and the unit reporting a
                    // non-zero measuring state.
                    _app.WaitFor(() => Main.ConnectionManager.IsConnected && unit.MeasuringState != 0, 30000);
                    // Cleared so that the wait below can only be met by this shot's
                    // reconstruction, not an earlier one.
                    _app.Run(() => MainApplication.CurrentBscan.ReconstructedData = null);
                    var plot = Plot;
                    // The old array is kept to compare by reference: a new image is a new array.
                    var old = _app.Run(() => plot.Data);
                    unit.Press(1);
                    _app.WaitFor(() => MainApplication.CurrentBscan.ReconstructedData != null, 60000);
                    _app.WaitFor(() => plot.Data != null && plot.Data != old, 30000);
                    // The brightest pixel stands for the reflector, so the cursor placed there
                    // should read its position.
                    var (x, y) = Brightest(plot);
                    // The cursor set on the image's brightest pixel: the top bar shows where it is and how strong.
                    _app.Run(() => plot.UpdateCursors(x, y));
                    Assert.InRange(Bar("_xBarItem"), Reflector.X - 10, Reflector.X + 10);
                    Assert.InRange(Bar("_zBarItem"), Reflector.Depth - 10, Reflector.Depth + 10);
                    var peak = _app.Run(() => plot.GetAmplitudeDecibel(x, y));
                    // Waited for rather than asserted, since the amplitude bar may update on a
                    // later turn of the main thread.
                    _app.WaitFor(() => Math.Abs(Bar("_amplitudeBarItem") - peak) < 0.01);
                    Assert.InRange(_app.Run(() => MainApplication.CurrentBscan.Velocity), Reflector.Velocity * 0.97f, Reflector.Velocity * 1.03f);
                }
                finally
                {
                    // Clearing the master, stopping the unit and waiting for the disconnect leaves
                    // the next test with an unconnected app.
                    _app.Run(() => MainApplication.ConfigConnection.Master = null);
                    unit.Dispose();
                    _app.WaitFor(() => !Main.ConnectionManager.IsConnected, 30000);
                }
            }
        }

        [Fact]
        public void EmulatedShot_InDeveloperMode_ReconstructsTheArrayData()
        {
            _app.Relaunch();
            Developer(true);
            try
            {
                // The dumps load behind a loading indicator, with the shot button disabled until both are in.
                Shoot(() => MainApplication.CurrentBscan);
                // xUnit compares the two arrays element by element, so the shot carries exactly
                // the loaded array dump.
                Assert.Equal(_app.Run(() => MainApplication.ArrayFakeData), _app.Run(() => MainApplication.CurrentBscan.RawData));
                // The array data is the measuring data too: the simulated velocity within 3 % and delay within 3 samples.
                Assert.InRange(_app.Run(() => MainApplication.CurrentBscan.Velocity), Reflector.Velocity * 0.97f, Reflector.Velocity * 1.03f);
                Assert.InRange(_app.Run(() => MainApplication.CurrentBscan.Delay), Reflector.Delay - 3, Reflector.Delay + 3);
            }
            finally
            {
                // Restored even on failure, because developer mode and the emulate switch persist
                // for the next test.
                Developer(false);
            }
        }

        // Developer mode, and the emulate-data switch of the system panel.
        private void Developer(bool enabled) => _app.Run(() =>
        {
            // The fixture only toggles developer mode when it differs from the wanted state.
            _app.DeveloperMode(enabled);
            // The plus button flips the switch, so it is pressed only when the switch differs;
            // pressing it unconditionally would undo an already matching state.
            if (MainApplication.ConfigUI.EmulateData != enabled)
                Main.SidebarContent.GetContent(SidebarContentType.SystemConfig).FindViewById<Android.Views.View>(Resource.Id.emulate_data_widget)
                    .FindViewById<Android.Views.View>(Resource.Id.btnPlus).PerformClick();
        });

        [Fact]
        public void CrackMatrixShot_GivesTheSlices_WithTheReflector()
        {
            // Set before the relaunch so the new activity opens in crack mode; restored to B-scan
            // in finally.
            _app.Run(() => AppSettings.Mode = ModeOption.Crack);
            using (var unit = CommsTests.StartUnit("127.0.8.2"))
            {
                _app.Run(() => MainApplication.ConfigConnection.Master = new Connection { IP = "127.0.8.2" });
                _app.Relaunch();
                try
                {
                    _app.WaitFor(() => Main.ConnectionManager.IsConnected && unit.MeasuringState != 0, 30000);
                    _app.Run(() => MainApplication.CurrentCrack.ReconstructedData = null);
                    var plot = Plot;
                    var old = _app.Run(() => plot.Data);
                    unit.Press(1);
                    _app.WaitFor(() => MainApplication.CurrentCrack.ReconstructedData != null, 60000);
                    _app.WaitFor(() => plot.Data != null && plot.Data != old, 30000);

                    var slices = _app.Run(() => MainApplication.CurrentCrack.Config.MatrixSliceCount);
                    // A matrix reconstruction holds one full image per slice, e.g. with 200 by 150
                    // pixels and 4 slices, 120000 values.
                    Assert.Equal(SaftConfig.ImageWidth * SaftConfig.ImageHeight * slices, _app.Run(() => MainApplication.CurrentCrack.ReconstructedData.Length));
                    var (x, y) = Brightest(plot);
                    _app.Run(() => plot.UpdateCursors(x, y));
                    // Same tolerance as the live B-scan shot: within 10 mm of the reflector in X
                    // and depth.
                    Assert.InRange(Bar("_xBarItem"), Reflector.X - 10, Reflector.X + 10);
                    Assert.InRange(Bar("_zBarItem"), Reflector.Depth - 10, Reflector.Depth + 10);
                }
                finally
                {
                    _app.Run(() => MainApplication.ConfigConnection.Master = null);
                    unit.Dispose();
                    _app.WaitFor(() => !Main.ConnectionManager.IsConnected, 30000);
                    _app.Run(() => AppSettings.Mode = ModeOption.Bscan);
                }
            }
        }

        [Fact]
        public void EmulatedMatrixShot_InCrackMode_GivesTheSlices_AndTheSeekbarPicksTheRange()
        {
            _app.Run(() => AppSettings.Mode = ModeOption.Crack);
            _app.Relaunch();
            Developer(true);
            try
            {
                var plot = Shoot(() => MainApplication.CurrentCrack);
                // In crack mode the emulated shot takes the matrix dump, not the array dump used
                // by the B-scan tests.
                Assert.Equal(_app.Run(() => MainApplication.MatrixFakeData), _app.Run(() => MainApplication.CurrentCrack.RawData));
                var slices = _app.Run(() => MainApplication.CurrentCrack.Config.MatrixSliceCount);
                Assert.Equal(SaftConfig.ImageWidth * SaftConfig.ImageHeight * slices, _app.Run(() => MainApplication.CurrentCrack.ReconstructedData.Length));

                // The low thumb of the slice range dragged to the middle: the image shows the upper half of the slices.
                var old = _app.Run(() => plot.Data);
                _app.Run(() =>
                {
                    var bar = plot.FindViewById<XamarinControls.RangeSeekbar>(Resource.Id.bscan_seekbar);
                    // The seek bar gets a width of 1000, since with no size its position-to-value
                    // mapping always gives the range minimum.
                    bar.Layout(0, 0, 1000, 40);
                    // A press at x = 0 gives the range minimum; with the low thumb there its
                    // distance is 0, so the low thumb is chosen and dragged.
                    bar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 0, 20, 0));
                    // At x = 500 of 1000 the value is the middle of the range, rounded; e.g. a
                    // range of 0 to 8 gives 0 + 0.5 × 8 = 4.
                    bar.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Move, 500, 20, 0));
                    // The lift repeats the last move and, since the low value changed, raises
                    // ValueChanged with the new low and high.
                    bar.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, 500, 20, 0));
                });
                // Checked at once after the touch; the new image is only waited for on the next
                // line.
                Assert.Equal((slices / 2, slices - 1), _app.Run(() => (MainApplication.CurrentCrack.Config.SliceStartIndex, MainApplication.CurrentCrack.Config.SliceEndIndex)));
                _app.WaitFor(() => plot.Data != old, 30000);
            }
            finally
            {
                Developer(false);
                _app.Run(() => AppSettings.Mode = ModeOption.Bscan);
            }
        }

        [Fact]
        public void Touch_SetsTheCursorAndItsArea_AndTheAmplitudeFollows()
        {
            _app.Relaunch();
            Developer(true);
            try
            {
                var plot = Shoot(() => MainApplication.CurrentBscan);
                var (x, y) = Brightest(plot);
                // The target moves a third of the image width toward the wider side, so it stays
                // inside the image: width 300 and x = 50 give 150, and x = 250 also gives 150.
                var (dx, dy) = (x + (x < SaftConfig.ImageWidth / 2 ? 1 : -1) * SaftConfig.ImageWidth / 3, y);
                // A long press sets the cursor there; the area's peak search finds the reflector and the top bar shows its amplitude.
                var at = Screen(plot, x, y);
                // Held for 600 ms between down and up, unlike the 50 ms tap below.
                Touch(plot, (0, MotionEventActions.Down, new[] { at }), (600, MotionEventActions.Up, new[] { at }));
                // Two pixels of slack, since the cursor comes back from screen coordinates.
                Assert.InRange(_app.Run(() => plot.CursorX), x - 2, x + 2);
                var peak = _app.Run(() => plot.GetAmplitudeDecibel(x, y));
                _app.WaitFor(() => Math.Abs(Bar("_amplitudeBarItem") - peak) < 0.01);
                // A tap moves it.
                var to = Screen(plot, dx, dy);
                // Times keep growing from the earlier gesture, because Touch uses the first
                // event's time as the down time of each sequence.
                Touch(plot, (1000, MotionEventActions.Down, new[] { to }), (1050, MotionEventActions.Up, new[] { to }));
                _app.WaitFor(() => Math.Abs(plot.CursorX - dx) <= 2);
                // The X bar shows the cursor in real units, within one unit of the plot's own
                // value.
                _app.WaitFor(() => Math.Abs(Bar("_xBarItem") - plot.RealCursorXUnit) < 1);
                // Two fingers spread apart widen the cursor area.
                var width = _app.Run(() => plot.CursorArea.Width());
                // The two fingers start 10 pixels to either side of the cursor and then move apart
                // by 20 and then 60 pixels each.
                var (a, b) = (Screen(plot, dx - 10, dy), Screen(plot, dx + 10, dy));
                Touch(plot, (2000, MotionEventActions.Down, new[] { a }), (2010, MotionEventActions.Pointer2Down, new[] { a, b }),
                    (2050, MotionEventActions.Move, new[] { (a.X - 20, a.Y), (b.X + 20, b.Y) }),
                    (2100, MotionEventActions.Move, new[] { (a.X - 60, a.Y), (b.X + 60, b.Y) }),
                    (2150, MotionEventActions.Pointer2Up, new[] { (a.X - 60, a.Y), (b.X + 60, b.Y) }),
                    (2160, MotionEventActions.Up, new[] { (a.X - 60, a.Y) }));
                Assert.True(_app.Run(() => plot.CursorArea.Width()) > width);
            }
            finally
            {
                Developer(false);
            }
        }

        [Fact]
        public void PinchZoomsAndDragPansTheImage_DoubleTapRestoresIt()
        {
            _app.Relaunch();
            var plot = Plot;
            // The visible area has a width only once the chart is laid out; before that the full
            // size would be meaningless.
            _app.WaitFor(() => plot.VisualArea.Width() > 10);
            var full = _app.Run(() => plot.VisualArea);
            var (cx, cy) = _app.Run(() => (plot.Plot.Width / 2f, plot.Plot.Height / 2f));
            // The fingers start 100 pixels apart and end 400 apart, a fourfold spread that should
            // leave under 60 % of the area in view.
            Touch(plot, (0, MotionEventActions.Down, new[] { (cx - 50, cy) }), (10, MotionEventActions.Pointer2Down, new[] { (cx - 50, cy), (cx + 50, cy) }),
                (50, MotionEventActions.Move, new[] { (cx - 70, cy), (cx + 70, cy) }),
                (100, MotionEventActions.Move, new[] { (cx - 200, cy), (cx + 200, cy) }),
                (150, MotionEventActions.Pointer2Up, new[] { (cx - 200, cy), (cx + 200, cy) }),
                (160, MotionEventActions.Up, new[] { (cx - 200, cy) }));
            var zoomed = _app.Run(() => plot.VisualArea);
            Assert.True(zoomed.Width() < full.Width() * 0.6);

            // A drag of 150 pixels to the right moves the image right, so the view shows data
            // further left.
            Touch(plot, (1000, MotionEventActions.Down, new[] { (cx, cy) }), (1050, MotionEventActions.Move, new[] { (cx + 30, cy) }),
                (1100, MotionEventActions.Move, new[] { (cx + 150, cy) }), (1150, MotionEventActions.Up, new[] { (cx + 150, cy) }));
            var panned = _app.Run(() => plot.VisualArea);
            Assert.True(panned.Left < zoomed.Left);

            // Two taps 50 ms apart, the second starting 50 ms after the first ends, make a double
            // tap.
            Touch(plot, (2000, MotionEventActions.Down, new[] { (cx, cy) }), (2050, MotionEventActions.Up, new[] { (cx, cy) }),
                (2100, MotionEventActions.Down, new[] { (cx, cy) }), (2150, MotionEventActions.Up, new[] { (cx, cy) }));
            // The full width is restored within 2 units.
            Assert.InRange(_app.Run(() => plot.VisualArea.Width()), full.Width() - 2, full.Width() + 2);
        }

        [Fact]
        public void HardwareSettings_ReachTheUnit()
        {
            using (var unit = CommsTests.StartUnit("127.0.8.3"))
            {
                _app.Run(() => MainApplication.ConfigConnection.Master = new Connection { IP = "127.0.8.3" });
                _app.Relaunch();
                try
                {
                    _app.WaitFor(() => Main.ConnectionManager.IsConnected && unit.MeasuringState != 0, 30000);
                    // The state before the presses, so the wait below can tell that the
                    // measurement mode change reached the unit.
                    var state = unit.MeasuringState;
                    Press(SidebarContentType.BscanConfig, Resource.Id.configAnalogGain);
                    Press(SidebarContentType.BscanConfig, Resource.Id.configTGC);
                    Press(SidebarContentType.BscanConfig, Resource.Id.configTGCDelay);
                    Press(SidebarContentType.BscanConfig, Resource.Id.configPeriodsNumber);
                    // The filter frequency is stepped down with the minus button; every other
                    // setting is stepped up.
                    Press(SidebarContentType.BscanConfig, Resource.Id.configFilterFrequency, false);
                    Press(SidebarContentType.BscanConfig, Resource.Id.configMeasurementMode);
                    var c = _app.Run(() => MainApplication.CurrentBscan.Config);
                    // The unit keeps settings as text keyed by name; TGC is sent times 100 and
                    // rounded, so e.g. 0.35 must appear as "35".
                    _app.WaitFor(() => unit.Settings["GAIN"] == $"{c.AnalogGain}" && unit.Settings["TGC X 100"] == $"{Math.Round(c.TGC * 100)}"
                        && unit.Settings["TGC DELAY"] == $"{c.TGCDelay}" && unit.Periods == c.TractPeriods && unit.Frequency == c.FilterFrequency
                        && unit.MeasuringState != state);
                    // The values after one step from the defaults, which the constructor's reset
                    // guarantees.
                    Assert.Equal((21, 1, 1.5f, 49, Ogl.Compute.ConfigMeasurementMode.Matrix), (c.AnalogGain, c.TGCDelay, c.TractPeriods, c.FilterFrequency, c.MeasurementMode));
                }
                finally
                {
                    // Resets the stepped settings before the next test, as the constructor's reset
                    // also does.
                    Defaults();
                    _app.Run(() => MainApplication.ConfigConnection.Master = null);
                    unit.Dispose();
                    _app.WaitFor(() => !Main.ConnectionManager.IsConnected, 30000);
                }
            }
        }

        [Fact]
        public void ImageSettings_ChangeTheImage()
        {
            _app.Relaunch();
            Developer(true);
            try
            {
                var plot = Shoot(() => MainApplication.CurrentBscan);
                // Colour gain: the amplitude shown for a weak pixel rises.
                var (x, y) = _app.Run(() =>
                {
                    // The first pixel above zero but under 1 % of the maximum; the row-major index
                    // gives column i % width and row i / width.
                    var i = Array.FindIndex(plot.Data, v => v > 0 && v < plot.Data.Max() / 100);
                    return (i % plot.DataSize.Width, i / plot.DataSize.Width);
                });
                var weak = _app.Run(() => plot.GetAmplitudePercent(x, y));
                Press(SidebarContentType.ViewConfig, Resource.Id.widget_config_view_gain);
                Assert.True(_app.Run(() => plot.GetAmplitudePercent(x, y)) > weak);
                // The colour gain bar shows the gain after one press from the default.
                Assert.Equal(16, Bar("_colorGainBarItem"));
                // Reconstruction settings and the zoom and pan: the image is computed again, and differs.
                Changes(SidebarContentType.BscanConfig, Resource.Id.configFilterBandwidth, false);
                // (switched to the set velocity, so that the velocity value takes effect)
                Press(SidebarContentType.BscanConfig, Resource.Id.configUsingVelocity);
                Changes(SidebarContentType.BscanConfig, Resource.Id.configVelocity);
                Changes(SidebarContentType.BscanConfig, Resource.Id.configSurfaceCompensation);
                Changes(SidebarContentType.BscanConfig, Resource.Id.configFilter2D);
                Changes(SidebarContentType.ViewConfig, Resource.Id.widget_config_view_zoom);
                Changes(SidebarContentType.ViewConfig, Resource.Id.widget_config_view_pan);
                // Fit: another part of the image is in view.
                var area = _app.Run(() => plot.VisualArea);
                // Fit is checked by the visible range moving, not by a new image.
                Press(SidebarContentType.ViewConfig, Resource.Id.widget_config_view_fit);
                Assert.NotEqual((area.Left, area.Right), _app.Run(() => (plot.VisualArea.Left, plot.VisualArea.Right)));
                // Measurement mode clears the image; a matrix shot then has a C-scan projection.
                // (checked in the press's own turn of the main thread: a reconstruction still running may show its image later)
                Assert.Null(_app.Run(() =>
                {
                    // Pressed and read in one main-thread turn, so no later image can arrive in
                    // between.
                    Press(SidebarContentType.BscanConfig, Resource.Id.configMeasurementMode);
                    return plot.Data;
                }));
                Shoot(() => MainApplication.CurrentBscan);
                Changes(SidebarContentType.ViewConfig, Resource.Id.widget_config_view_view);
                // After the projection view change the data is a single image of the plot's stated
                // size.
                Assert.Equal(plot.DataSize.Width * plot.DataSize.Height, _app.Run(() => plot.Data.Length));
                Assert.Equal(ConfigProjectionView.CScan, _app.Run(() => MainApplication.CurrentBscan.Config.ProjectionType));
            }
            finally
            {
                Defaults();
                Developer(false);
            }
        }

        [Fact]
        public void AmplitudeList_HasARowPerShot_SwipeDeletes_ClearEmpties()
        {
            _app.Relaunch();
            Developer(true);
            try
            {
                _app.Run(() => Main.FindViewById<View>(Resource.Id.sidebar_amplitude).PerformClick());
                _app.WaitFor(() => Main.SidebarContent.CurrentItem == SidebarContentType.AmplitudeMeasuring);
                var sidebar = _app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.AmplitudeMeasuring));
                var list = _app.Run(() => sidebar.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.list));
                string Average() => _app.Run(() => sidebar.FindViewById<Android.Widget.TextView>(Resource.Id.aListAText).Text);
                // Cleared first, so rows left from earlier shots don't count toward the expected
                // one and two.
                _app.Run(() => sidebar.FindViewById<View>(Resource.Id.clearBtn).PerformClick());

                Shoot(() => MainApplication.CurrentBscan);
                _app.WaitFor(() => list.GetAdapter().ItemCount == 1);
                Shoot(() => MainApplication.CurrentBscan);
                _app.WaitFor(() => list.GetAdapter().ItemCount == 2);
                var mean = _app.Run(() => MainApplication.MeasureManager.Amplitudes.Average(a => a.Value));
                // The sidebar shows the mean of all amplitudes rounded to a whole number, parsed
                // with the invariant culture.
                Assert.Equal(Math.Round(mean), double.Parse(Average(), System.Globalization.CultureInfo.InvariantCulture));

                _app.Run(() =>
                {
                    // (rows wrap their content, which has no size here)
                    list.Layout(0, 0, 600, 1000);
                    // The first row gets a 100-pixel height at the top, so the touch at y = 50
                    // lands on it.
                    list.GetChildAt(0).Layout(0, 0, 600, 100);
                    float x = 550, y = 50;
                    // A swipe of 500 pixels to the left across most of the 600-pixel row.
                    list.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
                    list.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Move, x - 500, y, 0));
                    list.DispatchTouchEvent(MotionEvent.Obtain(0, 60, MotionEventActions.Up, x - 500, y, 0));
                });
                // Both the list and the measure manager must drop the row.
                _app.WaitFor(() => list.GetAdapter().ItemCount == 1 && MainApplication.MeasureManager.Amplitudes.Count == 1);

                _app.Run(() => sidebar.FindViewById<View>(Resource.Id.clearBtn).PerformClick());
                Assert.Equal(0, _app.Run(() => list.GetAdapter().ItemCount));
                // With no rows the average text is a dash.
                Assert.Equal("-", Average());
            }
            finally
            {
                Developer(false);
            }
        }

        // Presses the plus (or minus) button of a settings widget: the next value, or a switch flipped.
        private void Press(SidebarContentType panel, int id, bool plus = true) => _app.Run(() =>
        {
            // Settings widgets name their buttons in one of two ways, so the snake-case ids are
            // tried first and the camel-case ids otherwise.
            var widget = Main.SidebarContent.GetContent(panel).FindViewById<View>(id);
            (widget.FindViewById<View>(plus ? Resource.Id.btn_plus : Resource.Id.btn_minus)
                ?? widget.FindViewById<View>(plus ? Resource.Id.btnPlus : Resource.Id.btnMinus)).PerformClick();
        });

        // Presses a widget's button and waits for the plot to show another image.
        private void Changes(SidebarContentType panel, int id, bool plus = true)
        {
            // Plot and old image are read before the press, so any change after it is caught.
            var plot = Plot;
            var old = _app.Run(() => plot.Data);
            Press(panel, id, plus);
            // A new array alone is not enough: a recomputation may give equal values, so the
            // content must differ too.
            _app.WaitFor(() => plot.Data != null && plot.Data != old && !plot.Data.SequenceEqual(old), 30000);
        }

        // The live settings at their defaults (other tests change the cursor type, the matrix quality, ...).
        private void Defaults() => _app.Run(() =>
        {
            // Global, B-scan and crack settings are all reset, since tests change each of them.
            MainApplication.GlobalConfig.Reset();
            MainApplication.CurrentBscan.Config.Reset();
            MainApplication.CurrentCrack.Config.Reset();
        });

        // A shot by the shot button (emulated data, once loaded; a second load may still replace the arrays with equal ones),
        // waited for until the plot shows its image.
        private BscanView Shoot(Func<MeasureBscan> record)
        {
            // The shot button of the current B-scan page, read after each relaunch.
            var shot = _app.Run(() => Page.FindViewById<View>(Resource.Id.shotBtn));
            // Waits up to a minute, since the emulated dumps load in the background and the GL
            // surface must be up first.
            _app.WaitFor(() => shot.Visibility == ViewStates.Visible && _app.CanShoot(shot), 60000);
            var plot = Plot;
            var old = _app.Run(() => plot.Data);
            // Cleared so that the next wait is met only by this shot's reconstruction.
            _app.Run(() => record().ReconstructedData = null);
            _app.Run(() => shot.PerformClick());
            _app.WaitFor(() => record().ReconstructedData != null, 60000);
            // Requires a positive maximum, so an all-zero image does not count as shown.
            _app.WaitFor(() => plot.Data != null && plot.Data != old && plot.Data.Max() > 0, 30000);
            return plot;
        }

        private (int X, int Y) Brightest(BscanView plot) => _app.Run(() =>
        {
            // The first index holding the maximum, e.g. width 200 and index 1005 give (5, 5).
            var i = Array.IndexOf(plot.Data, plot.Data.Max());
            return (i % plot.DataSize.Width, i / plot.DataSize.Width);
        });

        // Where an image pixel lies on the chart.
        private (float X, float Y) Screen(BscanView plot, int x, int y) => _app.Run(() =>
        {
            // Pixels become millimetres with the plot's config, the depth axis with its flag, and
            // then chart pixels on the left axis.
            var p = plot.Plot.GetPixelForValues((float)plot.Config.PxToMm(x), (float)plot.Config.PxToMm(y, true), YAxis.AxisDependency.Left);
            return ((float)p.X, (float)p.Y);
        });

        // Touch events on the chart, each with its time, action and fingers.
        private void Touch(BscanView plot, params (long Time, MotionEventActions Action, (float X, float Y)[] Fingers)[] events)
        {
            // Each event is dispatched in its own main-thread turn, with pointer ids equal to the
            // finger's index, so a finger keeps its id from event to event.
            foreach (var e in events)
                _app.Run(() => plot.Plot.DispatchTouchEvent(MotionEvent.Obtain(events[0].Time, e.Time, e.Action, e.Fingers.Length,
                    e.Fingers.Select((f, i) => new MotionEvent.PointerProperties { Id = i }).ToArray(),
                    e.Fingers.Select(f => new MotionEvent.PointerCoords { X = f.X, Y = f.Y }).ToArray(), 0, 0, 1, 1, 0, 0, 0, 0)));
        }
    }
}
