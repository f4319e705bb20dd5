/*
 * Drives the shared app's main activity through its status bar, touch strip, sidebar tabs and
 * system settings widgets, and checks that mode, page, sidebar state and stored settings follow.
 * Every view access goes through the fixture's Run, and settings that the activity reads at
 * startup are written first and followed by Relaunch. The constructor resets licence, mode and
 * connection type and relaunches, so each test starts in Setup mode with a single connection.
 * Tests that flip a switch usually tap it again at the end, which hands the shared app back in its
 * earlier state.
 */
using System.Linq;
using Android.Views;
using Jalbetor.UI;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>Navigation and the system settings, behind the licence gate (SW1 stored, the activity relaunched).</summary>
    [Collection("App")]
    public class NavigationTests
    {
        /// <summary>
        /// The same app and activity serve every test in the "App" collection, so state left by one
        /// test is what the next one sees.
        /// </summary>
        private readonly AppFixture _app;

        public NavigationTests(AppFixture app)
        {
            _app = app;
            // xUnit builds a new instance for each test, so these settings and the relaunch run
            // before every test and the new activity is built from them.
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                AppSettings.Mode = ModeOption.Setup;
                MainApplication.ConfigConnection.Type = ConfigConnectionType.Single;
            });
            _app.Relaunch();
        }

        /// <summary>
        /// Read through the fixture on every use, because Relaunch and a language change replace
        /// the activity instance.
        /// </summary>
        private MainActivity Main => _app.Main;

        private void Click(int id) => _app.Run(() => Main.FindViewById<View>(id).PerformClick());

        /// <summary>
        /// The widget is found through GetContent on the SystemConfig content, so it can be reached
        /// whichever sidebar page is current.
        /// </summary>
        private View SystemWidget(int id) => _app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.SystemConfig).FindViewById<View>(id));

        /// <summary>Taps the plus button of a system settings widget (the next value of a list, or a switch flipped).</summary>
        private void Plus(int widgetId) => _app.Run(() => SystemWidget(widgetId).FindViewById<View>(Resource.Id.btnPlus).PerformClick());

        private PageContentType Page => _app.Run(() => Main.PageContent.CurrentItem);

        [Fact]
        public void StatusBarButtonsSwitchMode()
        {
            // Setup has no page of its own: it shows the Connection page and opens the sidebar on
            // SystemConfig.
            Click(Resource.Id.statusBarModeAscan);
            Assert.Equal(ModeOption.Ascan, AppSettings.Mode);
            Assert.Equal(PageContentType.Ascan, Page);
            Click(Resource.Id.statusBarModeBscan);
            Assert.Equal(ModeOption.Bscan, AppSettings.Mode);
            Assert.Equal(PageContentType.Bscan, Page);
            Click(Resource.Id.statusBarModeSetup);
            Assert.Equal(ModeOption.Setup, AppSettings.Mode);
            Assert.Equal(PageContentType.Connection, Page);
            Assert.Equal(SidebarContentType.SystemConfig, _app.Run(() => Main.SidebarContent.CurrentItem));
            Assert.Equal(ViewStates.Visible, _app.Run(() => Main.SidebarContent.Visibility));
        }

        [Fact]
        public void LeavingLiveBscanWithDataAsksToSave()
        {
            Click(Resource.Id.statusBarModeBscan);
            // The same sixteen-element array is given to both RawData and MeasureData so the
            // B-scan counts as holding data.
            _app.Run(() => MainApplication.CurrentBscan.RawData = MainApplication.CurrentBscan.MeasureData = new float[16]);
            // Because data is present, leaving B-scan raises the save prompt instead of switching,
            // and the page stays Bscan until the dialog is answered.
            Click(Resource.Id.statusBarModeAscan);
            var alert = _app.Run(() => Main.SupportFragmentManager.FindFragmentByTag(Alert.TAG) as Alert);
            Assert.True(_app.Run(() => alert.IsShowing));
            Assert.Equal(_app.Run(() => Main.GetText(Resource.String.Jalbetor_4_0_AutoDataSave)), _app.Run(() => alert.View.FindViewById<Android.Widget.TextView>(Resource.Id.dialog_text).Text));
            Assert.Equal(PageContentType.Bscan, Page);
            // The negative button discards the data and lets the switch finish; the page change is
            // polled with WaitFor instead of being asserted at once.
            _app.Run(() => alert.View.FindViewById<View>(Resource.Id.dialog_negative).PerformClick());
            _app.WaitFor(() => Main.PageContent.CurrentItem == PageContentType.Ascan);
            Assert.Null(MainApplication.CurrentBscan.RawData);
        }

        [Fact]
        public void TouchStripSwitchesModeByColumn()
        {
            // One Down event at the centre of a column, with the strip split into six equal
            // columns and y = 1; on a 600 px strip, column 3 lands at 600 × 3.5 / 6 = 350.
            void Touch(int column) => _app.Run(() =>
            {
                var strip = Main.FindViewById<View>(Resource.Id.mainFakeStatusBar);
                strip.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, strip.Width * (column + 0.5f) / 6, 1, 0));
            });
            Touch(3);
            Assert.Equal(ModeOption.Ascan, AppSettings.Mode);
            Assert.Equal(PageContentType.Ascan, Page);
            Touch(4);
            Assert.Equal(ModeOption.Ascan, AppSettings.Mode);
            Touch(0);
            Assert.Equal(ModeOption.Map, AppSettings.Mode);
            // Column 5 leads to the Connection page, which is the page that Setup mode shows.
            Touch(5);
            Assert.Equal(PageContentType.Connection, Page);
            // With a Horizontal connection, column 1 gives Setup while column 3 still gives Ascan;
            // the type is set back to Single afterwards, and the constructor sets it again for the
            // next test anyway.
            _app.Run(() => MainApplication.ConfigConnection.Type = ConfigConnectionType.Horizontal);
            Touch(1);
            Assert.Equal(ModeOption.Setup, AppSettings.Mode);
            Touch(3);
            Assert.Equal(ModeOption.Ascan, AppSettings.Mode);
            _app.Run(() => MainApplication.ConfigConnection.Type = ConfigConnectionType.Single);
        }

        [Fact]
        public void SidebarTabsOpenAndCloseTheirPanelAndSwipeCloses()
        {
            Click(Resource.Id.statusBarModeAscan);
            var sidebar = _app.Run(() => Main.SidebarContent);
            // Re-reads the visibility inside Run on each call, so every assertion sees the current
            // state.
            bool Shown() => _app.Run(() => sidebar.Visibility == ViewStates.Visible);
            // The sidebar may still be open from an earlier test in the shared app, so it is
            // closed first; the sidebar_config_bscan tab toggles it.
            if (Shown()) Click(Resource.Id.sidebar_config_bscan);
            Assert.False(Shown());
            Click(Resource.Id.sidebar_config_bscan);
            Assert.True(Shown());
            // In A-scan mode this tab opens the AscanConfig content.
            Assert.Equal(SidebarContentType.AscanConfig, _app.Run(() => sidebar.CurrentItem));
            Click(Resource.Id.sidebar_config_bscan);
            Assert.False(Shown());
            Click(Resource.Id.sidebar_config_bscan);
            // A 200 px drag to the right across the open sidebar, with 20 ms between the events,
            // closes it and also resets the A-scan panel option to None.
            _app.Run(() =>
            {
                sidebar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 100, 100, 0));
                sidebar.DispatchTouchEvent(MotionEvent.Obtain(0, 20, MotionEventActions.Move, 300, 100, 0));
            });
            Assert.False(Shown());
            Assert.Equal(AscanPanelOption.None, MainApplication.ConfigUI.AscanPanel);
        }
    
        [Fact]
        public void UnitsRelabelAndConvertValues()
        {
            // The unit is written before the relaunch so the activity builds its labels in inches;
            // each tap of the unit widget then alternates between Mm and Inch.
            _app.Run(() => CoreLibrary.AppSettings.Unit = CoreLibrary.MeasureUnit.Inch);
            _app.Relaunch();
            Plus(Resource.Id.unit_widget);
            Assert.Equal(CoreLibrary.MeasureUnit.Mm, CoreLibrary.AppSettings.Unit);
            var velocity = _app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.BscanConfig).FindViewById<NumericUpDown>(Resource.Id.configVelocity));
            // The mm velocity is kept so it can be compared with the converted value after the
            // next tap.
            var mm = _app.Run(() => velocity.Value);
            Plus(Resource.Id.unit_widget);
            Assert.Equal(CoreLibrary.MeasureUnit.Inch, CoreLibrary.AppSettings.Unit);
            Assert.Contains(_app.Run(() => Main.GetText(Resource.String.unit_inch_enlarged)), _app.Run(() => velocity.Title));
            // xUnit's precision argument compares both values after rounding them to one decimal
            // place.
            Assert.Equal(Utils.MathHelper.ToMeasureVelocityValue(mm, CoreLibrary.MeasureUnit.Inch), _app.Run(() => velocity.Value), 1);
            Assert.NotEqual(mm, _app.Run(() => velocity.Value));
            // Only children that are TopBarItem contribute a UnitLabel and the others give null;
            // the list must include the inch velocity label.
            var bar = (ViewGroup) _app.Run(() => Main.PageContent.GetContent(PageContentType.Bscan).TopBarContent);
            Assert.Contains(_app.Run(() => Main.GetText(Resource.String.dimen_velocity_inch)),
                _app.Run(() => Enumerable.Range(0, bar.ChildCount).Select(i => (bar.GetChildAt(i) as TopBarItem)?.UnitLabel).ToList()));
            // A third tap leaves the unit at Mm.
            Plus(Resource.Id.unit_widget);
        }

        [Fact]
        public void LanguageRestartsTheActivityInTheChosenLocale()
        {
            _app.Run(() => CoreLibrary.Utils.LocaleHelper.Language = "de");
            // Relaunch returns the activity built in German, which is kept so it can be told apart
            // from the one the language widget starts.
            var old = _app.Relaunch();
            Assert.Equal("de", _app.Run(() => old.Resources.Configuration.Locale.Language));
            // One tap moves the locale to "en" and restarts the activity without a Relaunch call;
            // WaitFor polls until a different activity is current, and the old one must be gone
            // from the fixture's list.
            Plus(Resource.Id.language_widget);
            _app.WaitFor(() => Main != null && Main != old);
            Assert.Equal("en", _app.Run(() => Main.Resources.Configuration.Locale.Language));
            Assert.DoesNotContain(old, _app.Activities);
        }

        [Fact]
        public void HandednessMovesTabsSidebarAndPages()
        {
            // Right-handed places the tabs away from the left edge; one tap switches to
            // left-handed, which puts the tabs at x = 0 and the page to the right of the sidebar.
            _app.Run(() => AppSettings.Layout = ConfigLayout.RightHanded);
            _app.Relaunch();
            int TabsLeft() => _app.Run(() => Main.SidebarTabs.Left);
            Assert.True(TabsLeft() > 0);
            Plus(Resource.Id.layout_widget);
            Assert.Equal(ConfigLayout.LeftHanded, AppSettings.Layout);
            Assert.Equal(0, TabsLeft());
            Assert.True(_app.Run(() => Main.PageContent.Left > Main.SidebarContent.Left));
            Click(Resource.Id.statusBarModeAscan);
            var sidebar = _app.Run(() => Main.SidebarContent);
            if (_app.Run(() => sidebar.Visibility) != ViewStates.Visible) Click(Resource.Id.sidebar_config_bscan);
            // In the left-handed layout the closing swipe runs the other way, from x 300 to x 100.
            _app.Run(() =>
            {
                sidebar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 300, 100, 0));
                sidebar.DispatchTouchEvent(MotionEvent.Obtain(0, 20, MotionEventActions.Move, 100, 100, 0));
            });
            Assert.Equal(ViewStates.Gone, _app.Run(() => sidebar.Visibility));
            // Tapping again restores right-handed for later tests.
            Plus(Resource.Id.layout_widget);
            Assert.True(TabsLeft() > 0);
        }

        [Fact]
        public void SoundSwitchesAreStored()
        {
            // Both values are read before tapping, so the second pair of taps at the end restores
            // them.
            var sound = AppSettings.Sound;
            var device = AppSettings.DeviceSound;
            Plus(Resource.Id.sound_widget);
            Plus(Resource.Id.device_sounds_widget);
            Assert.Equal(!sound, AppSettings.Sound);
            Assert.Equal(!device, AppSettings.DeviceSound);
            Plus(Resource.Id.sound_widget);
            Plus(Resource.Id.device_sounds_widget);
        }

        [Fact]
        public void DeviceLedReachesTheUnit()
        {
            // A unit started on this loopback address becomes the master, and the relaunch makes
            // the activity connect to it; the connection is awaited for up to 30 s.
            using (var unit = CommsTests.StartUnit("127.0.6.1"))
            {
                _app.Run(() => MainApplication.ConfigConnection.Master = new Classes.Connection { IP = "127.0.6.1" });
                _app.Relaunch();
                try
                {
                    _app.WaitFor(() => Main.ConnectionManager.IsConnected, 30000);
                    var led = AppSettings.DeviceLED;
                    Plus(Resource.Id.device_led_widget);
                    Assert.Equal(!led, AppSettings.DeviceLED);
                    // The unit's LASER setting follows the switch: ON when the LED turns on and
                    // OFF when it turns off. The first wait uses TryGetValue because the key may
                    // not have arrived yet.
                    _app.WaitFor(() => unit.Settings.TryGetValue("LASER", out var v) && v == (led ? "OFF" : "ON"));
                    Plus(Resource.Id.device_led_widget);
                    _app.WaitFor(() => unit.Settings["LASER"] == (led ? "ON" : "OFF"));
                }
                finally
                {
                    // The master is cleared, the unit stopped and the disconnect awaited, so the
                    // next test starts with no connection.
                    _app.Run(() => MainApplication.ConfigConnection.Master = null);
                    unit.Dispose();
                    _app.WaitFor(() => !Main.ConnectionManager.IsConnected, 30000);
                }
            }
        }

        [Fact]
        public void AscanOverlayAndCursorTypeReachTheConfigs()
        {
            Click(Resource.Id.statusBarModeBscan);
            Click(Resource.Id.statusBarModeSetup);
            var ascan = MainApplication.CurrentConfig.AscanMode;
            var cursor = MainApplication.CurrentBscan.Config.CursorType;
            Plus(Resource.Id.ascan_mode_widget);
            Plus(Resource.Id.cursor_type_widget);
            Assert.NotEqual(ascan, MainApplication.CurrentConfig.AscanMode);
            Assert.NotEqual(cursor, MainApplication.CurrentBscan.Config.CursorType);
            // The cursor type tap changes the B-scan config and leaves the map config equal to it.
            Assert.Equal(MainApplication.CurrentBscan.Config.CursorType, MainApplication.CurrentMap.Config.CursorType);
        }

        [Fact]
        public void SevenVersionTapsToggleDeveloperMode()
        {
            // Developer mode is switched off before the relaunch; six taps on the version widget
            // leave it off, the seventh turns it on, and seven more turn it off again.
            _app.Run(() => CoreLibrary.AppSettings.IsDeveloperEnabled = false);
            _app.Relaunch();
            // The benchmark widget is fetched once, and its visibility follows developer mode with
            // no relaunch.
            var benchmark = SystemWidget(Resource.Id.do_benchmark_widget);
            void Taps(int n) { for (var i = 0; i < n; i++) _app.Run(() => SystemWidget(Resource.Id.version_widget).PerformClick()); }
            Taps(6);
            Assert.False(CoreLibrary.AppSettings.IsDeveloperEnabled);
            Taps(1);
            Assert.True(CoreLibrary.AppSettings.IsDeveloperEnabled);
            Assert.Equal(ViewStates.Visible, _app.Run(() => benchmark.Visibility));
            Click(Resource.Id.statusBarModeAscan);
            // The sidebar_config_scheme tab is Visible while developer mode is on and Gone after
            // the next seven taps.
            var reportTab = _app.Run(() => Main.FindViewById<View>(Resource.Id.sidebar_config_scheme));
            Assert.Equal(ViewStates.Visible, _app.Run(() => reportTab.Visibility));
            Taps(7);
            Assert.False(CoreLibrary.AppSettings.IsDeveloperEnabled);
            Assert.Equal(ViewStates.Gone, _app.Run(() => benchmark.Visibility));
            Assert.Equal(ViewStates.Gone, _app.Run(() => reportTab.Visibility));
        }

        [Fact]
        public void DeveloperWidgetsSetTheirOptions()
        {
            _app.Run(() => CoreLibrary.AppSettings.IsDeveloperEnabled = true);
            _app.Relaunch();
            var ui = MainApplication.ConfigUI;
            // The values are read before tapping; the three switches are flipped back by tapping
            // again at the end, while the vector limit is restored by assignment, since a tap
            // moves it to another value and not back.
            var (emulate, benchmark, save, vector) = (ui.EmulateData, ui.DoBenchmark, AppSettings.SaveReconstructedData, AppSettings.VectorLengthLimit);
            Plus(Resource.Id.emulate_data_widget);
            Plus(Resource.Id.do_benchmark_widget);
            Plus(Resource.Id.reconstruct_data_widget);
            Plus(Resource.Id.vector_length_widget);
            Assert.Equal(!emulate, MainApplication.ConfigUI.EmulateData);
            Assert.Equal(!benchmark, MainApplication.ConfigUI.DoBenchmark);
            Assert.Equal(!save, AppSettings.SaveReconstructedData);
            Assert.NotEqual(vector, AppSettings.VectorLengthLimit);
            Click(Resource.Id.statusBarModeCrack);
            var quality = MainApplication.CurrentConfig.MatrixQuality;
            // In Crack mode the matrix quality widget is enabled, and one tap changes the current
            // config's quality.
            Assert.True(_app.Run(() => SystemWidget(Resource.Id.matrix_quality_widget).Enabled));
            Plus(Resource.Id.matrix_quality_widget);
            Assert.NotEqual(quality, MainApplication.CurrentConfig.MatrixQuality);
            Plus(Resource.Id.emulate_data_widget);
            Plus(Resource.Id.do_benchmark_widget);
            Plus(Resource.Id.reconstruct_data_widget);
            // Developer mode is switched off directly here instead of through seven taps.
            _app.Run(() => { AppSettings.VectorLengthLimit = vector; CoreLibrary.AppSettings.IsDeveloperEnabled = false; });
        }
    }
}
