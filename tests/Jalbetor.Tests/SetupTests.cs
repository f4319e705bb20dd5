/*
 * Exercises Setup mode's Connection page against units started by CommsTests.StartUnit on loopback
 * addresses under a scan prefix set for these tests. Every unit writes what it receives into one
 * shared log. The constructor stores a licence and the prefix, forgets any stored master, slave
 * and topology, relaunches and selects Setup mode; Dispose forgets again and sets the prefix back.
 * Scan, Rows, Tap and TouchRow drive the page's list and popup as touches would. The tests then
 * check AppSettings.ConnectionConfig, the ConnectionManager's state, what each unit recorded, and
 * the dialogs that open.
 */
using System;
using System.IO;
using System.Linq;
using Android.Views;
using Android.Widget;
using Device;
using Jalbetor.Adapters;
using Jalbetor.Classes;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Pages;
using Jalbetor.Utils;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>
    /// Setup mode jobs from the start, behind the licence gate (SW1 stored), against stand-in units on 127.0.5.x.
    /// </summary>
    [Collection("App")]
    public class SetupTests : IDisposable
    {
        private readonly AppFixture _app;
        /// <summary>
        /// All units write here through one synchronized wrapper, so writes from several threads do
        /// not interleave; Identify reads it and clears it.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();

        public SetupTests(AppFixture app)
        {
            _app = app;
            AppSettings.LicenseType = LicenseType.SW1;
            AppSettings.DeviceScanPrefix = "127.0.5.";
            // Forget runs before Relaunch so the launch starts without a stored unit; it skips the
            // manager when no activity exists yet.
            Forget();
            _app.Relaunch();
            // Setup mode shows the Connection page that the helpers below drive.
            _app.Run(() => _app.Main.StatusBar.SelectMode(ModeOption.Setup));
        }

        /// <summary>
        /// Looked up on the main thread on each use; the cast throws if the page content is not the
        /// Connection page.
        /// </summary>
        private ConnectionPage Page => _app.Run(() => (ConnectionPage)_app.Main.PageContent.GetContent(PageContentType.Connection));

        private ConnectionManager Manager => _app.Main.ConnectionManager;

        /// <summary>
        /// The same object that Forget clears and then stores back into
        /// AppSettings.ConnectionConfig.
        /// </summary>
        private ConnectionConfig Config => MainApplication.ConfigConnection;

        [Fact]
        public void Discover_RefreshAndPull_ListUnitsOnThePrefix_WithIpMacSerialVersion()
        {
            // No unit on the prefix: no row shows a unit (every loopback address answers, none has an identity).
            Scan();
            // For that reason only rows with a MAC line are counted as units.
            Assert.DoesNotContain(Rows(), row => row.Contains("MAC"));

            using (var a = StartUnit("127.0.5.2"))
            using (var b = StartUnit("127.0.5.5"))
            {
                // This scan starts from a pull down on the list instead of the refresh button.
                Scan(pull: true);

                // Each unit's row holds IP, MAC, SN and V on CRLF-separated lines. The found rows
                // are sorted by text, and a's row sorts before b's because a's address is lower.
                Assert.Equal(new[] { a, b }.Select(u => $"IP: {u.Address}\r\nMAC: {u.Mac}\r\nSN: {u.Serial}\r\nV: {u.Version}"),
                    Rows().Where(row => row.Contains("MAC")).OrderBy(row => row));
            }
        }

        [Fact]
        public void AssignMaster_StoresIt_AndForgetClearsIt()
        {
            using (var unit = StartUnit("127.0.5.3"))
            {
                Scan();
                // Setting master stores the unit's serial and shows its address in the config
                // item.
                Tap(unit.Address, Resource.Id.action_set_master);

                Assert.Equal(unit.Serial, AppSettings.ConnectionConfig.Master?.Serial);
                Assert.Equal("IP: " + unit.Address, _app.Run(() => Config1().Text));
                // The delete button on the config item forgets the master, and the item falls back
                // to the zero address.
                _app.Run(() => Page.FindViewById(Resource.Id.connection_item_delete_btn).PerformClick());

                Assert.Null(AppSettings.ConnectionConfig.Master);
                Assert.Equal("IP: 0.0.0.0", _app.Run(() => Config1().Text));
            }
        }

        [Fact]
        public void Topology_Double16x4InDeveloperMode_IsStored_AndRestartsTheSessionAsAPair()
        {
            // Developer mode is on for this test only and is switched off again in finally.
            _app.DeveloperMode(true);
            using (var master = StartUnit("127.0.5.8"))
            using (var slave = StartUnit("127.0.5.9"))
            {
                try
                {
                    Scan();
                    Tap(master.Address, Resource.Id.action_set_master);
                    // Each unit's MainState is compared with the value the session is expected to
                    // set; 30 seconds leaves room for connection attempts.
                    _app.WaitFor(() => Manager.IsConnected && master.MainState == 1, 30000);
                    // The double horizontal topology is chosen before the slave is assigned.
                    _app.Run(() => Page.FindViewById(Resource.Id.type_double_horizontal).PerformClick());
                    Tap(slave.Address, Resource.Id.action_set_slave);

                    // Type and slave serial are compared as one pair, so a failure shows both.
                    Assert.Equal((ConfigConnectionType.Horizontal, slave.Serial), (AppSettings.ConnectionConfig.Type, AppSettings.ConnectionConfig.Slave?.Serial));
                    // After the slave is assigned, the session restarts with both units, each
                    // reaching its own expected state.
                    _app.WaitFor(() => Manager.IsConnected && master.MainState == 2 && slave.MainState == 4, 30000);

                    // Going back to single changes the stored type at once, and the master then
                    // returns to the state it had alone.
                    _app.Run(() => Page.FindViewById(Resource.Id.type_single).PerformClick());
                    Assert.Equal(ConfigConnectionType.Single, AppSettings.ConnectionConfig.Type);
                    _app.WaitFor(() => Manager.IsConnected && master.MainState == 1, 30000);
                }
                finally
                {
                    _app.DeveloperMode(false);
                }
            }
        }

        [Fact]
        public void Identify_LongPressAndPopupAction_SendBlink()
        {
            using (var unit = StartUnit("127.0.5.4"))
            {
                Scan();
                // A long press on the row must send BLINK, which shows up in the log.
                _app.Run(() => TouchRow(unit.Address, true));
                _app.WaitFor(() => _log.ToString().Contains("BLINK"));

                // The log is cleared so the next wait is met only by a new BLINK from the popup
                // action.
                _log.GetStringBuilder().Clear();
                Tap(unit.Address, Resource.Id.action_doindent);
                _app.WaitFor(() => _log.ToString().Contains("BLINK"));
            }
        }

        [Fact]
        public void AutoConnect_SendsSettings_ShowsConnected_AndRetriesWhenTheUnitStops()
        {
            // Not in a using block, because the unit is disposed and replaced midway; finally
            // disposes whichever unit is current.
            var unit = StartUnit("127.0.5.6");
            try
            {
                Scan();
                Tap(unit.Address, Resource.Id.action_set_master);
                var status = _app.Run(() => Page.FindViewById<ImageView>(Resource.Id.connection_item_status));
                // The status icon's non-public ImageResource must show the positive icon while
                // connected.
                _app.WaitFor(() => Manager.IsConnected && (int)Internal(status, "ImageResource") == Resource.Drawable.icon_status_pos, 30000);
                // MEASURING STATE is waited for before the other settings are checked against the
                // unit's record.
                _app.WaitFor(() => unit.Settings.ContainsKey("MEASURING STATE"));

                Assert.Equal(1, unit.MainState);
                Assert.All(new[] { "GAIN", "TGC X 100", "TGC DELAY", "ZONDER PERIODS", "ZONDER FREQUENCY", "VECTOR LENGTH", "LASER" },
                    key => Assert.Contains(key, unit.Settings.Keys));

                // Stopping the unit must drop the connection and turn the status icon negative.
                unit.Dispose();
                _app.WaitFor(() => !Manager.IsConnected && (int)Internal(status, "ImageResource") == Resource.Drawable.icon_status_neg, 30000);
                // A new unit at the same address must be reconnected without any tap.
                unit = StartUnit("127.0.5.6");
                _app.WaitFor(() => Manager.IsConnected && Config.Master.IsOnline, 30000);
            }
            finally
            {
                unit.Dispose();
            }
        }

        [Fact]
        public void AutoConnect_RefusesOlderFirmware_AndClearsTheStoredUnit()
        {
            using (var unit = StartUnit("127.0.5.7"))
            {
                // The unit reports an older firmware. The app must refuse it, clear the stored
                // master, leave MainState at 0 and show a warning that names 2.43.0.
                unit.Version = "1 | 0 | 0 | 2.42.9";
                Scan();
                Tap(unit.Address, Resource.Id.action_set_master);
                _app.WaitFor(() => Config.Master == null, 30000);

                Assert.Null(AppSettings.ConnectionConfig.Master);
                Assert.Equal(0, unit.MainState);
                _app.WaitFor(() => _app.Main.SupportFragmentManager.FindFragmentByTag(Alert.TAG) is Alert alert && alert.IsShowing
                    && alert.View.FindViewById<TextView>(Resource.Id.warning_text)?.Text.Contains("2.43.0") == true);
            }
        }

        [Fact]
        public void SensorTest_ShowsEachSensorPassedOrFailed()
        {
            using (var unit = StartUnit("127.0.5.11"))
            {
                // Sensor 19 is made faulty; exactly that one is expected to fail.
                unit.FaultySensor = 19;
                Scan();
                Tap(unit.Address, Resource.Id.action_set_master);
                _app.WaitFor(() => Manager.IsConnected, 30000);

                _app.Run(() => Page.FindViewById(Resource.Id.connection_item_test_btn).PerformClick());
                // Pressing test must bring the unit into measuring state 9 as the unit records it.
                _app.WaitFor(() => unit.MeasuringState == 9);
                var grid = _app.Run(() => ((SensorTestDialog)_app.Main.SupportFragmentManager.FindFragmentByTag(SensorTestDialog.TAG)).View
                    .FindViewById<GridLayout>(Resource.Id.grid_sensors));
                // Each tile shows its probability once judged (tints are not kept by the stand-in views): the silent sensor
                // has no correlated neighbour, every other one passes the 0.9 and 14 dB rule.
                string Probability(int i) => grid.GetChildAt(i).FindViewById<TextView>(Resource.Id.field_probability).Text;
                // Up to 60 seconds for all 32 tiles to show a probability.
                _app.WaitFor(() => Enumerable.Range(0, 32).All(i => !string.IsNullOrEmpty(Probability(i))), 60000);
                // Parsed with the invariant culture so the result does not depend on the machine's
                // locale.
                var probabilities = _app.Run(() => Enumerable.Range(0, 32).Select(i => float.Parse(Probability(i), System.Globalization.CultureInfo.InvariantCulture)).ToList());

                Assert.Equal(new[] { 19 }, Enumerable.Range(0, 32).Where(i => probabilities[i] < 0.9f));
                // Each tile's amplitude text is cut at the first space and its leading number is
                // read as dB.
                Assert.All(_app.Run(() => Enumerable.Range(0, 32).Where(i => i != 19)
                    .Select(i => int.Parse(grid.GetChildAt(i).FindViewById<TextView>(Resource.Id.field_amplitude).Text.Split(' ')[0])).ToList()),
                    db => Assert.True(db >= 14));
                // Hiding the dialog must take the unit out of state 9 again.
                _app.Run(() => ((SensorTestDialog)_app.Main.SupportFragmentManager.FindFragmentByTag(SensorTestDialog.TAG)).Hide());
                _app.WaitFor(() => unit.MeasuringState != 9);
            }
        }

        [Fact]
        public void Battery_StatusBarShowsTheLevel_AndTheTapOpensThePerUnitDetails()
        {
            using (var unit = StartUnit("127.0.5.10"))
            {
                Scan();
                Tap(unit.Address, Resource.Id.action_set_master);
                var icon = _app.Run(() => _app.Main.FindViewById<ImageView>(Resource.Id.statusBarBatteryIcon));
                // Reads the icon's non-public ImageResource on each call.
                int Shown() => (int)Internal(icon, "ImageResource");
                // Waits until the icon is no longer battery_unknown_bolt, which means a level has
                // been read.
                _app.WaitFor(() => Manager.IsConnected && Shown() != Resource.Drawable.battery_unknown_bolt, 30000);

                _app.Run(() => _app.Main.FindViewById(Resource.Id.statusBarBatteryContainer).PerformClick());
                _app.WaitFor(() => _app.Main.SupportFragmentManager.FindFragmentByTag(BatteryInfoDialog.TAG) is BatteryInfoDialog d && d.IsShowing && d.View != null);
                _app.Run(() =>
                {
                    var dialog = (BatteryInfoDialog)_app.Main.SupportFragmentManager.FindFragmentByTag(BatteryInfoDialog.TAG);
                    // The level text ends in '%', which is trimmed before parsing.
                    var level = int.Parse(dialog.View.FindViewById<TextView>(Resource.Id.level_number).Text.TrimEnd('%'));
                    Assert.InRange(level, 1, 100);
                    // The status bar icon must be the one GuiHelper picks for that level.
                    Assert.Equal(GuiHelper.GetBatteryIcon(level), Shown());
                    var items = dialog.View.FindViewById<LinearLayout>(Resource.Id.items_container);
                    // One unit is connected, so the dialog has one row, labelled with that unit's
                    // serial.
                    Assert.Equal(1, items.ChildCount);
                    Assert.Equal("SN. " + unit.Serial, items.GetChildAt(0).FindViewById<TextView>(Resource.Id.fieldSerial).Text);
                    dialog.Hide();
                });
            }
        }

        public void Dispose()
        {
            // The scan prefix is set back so the classes that run afterwards scan as before.
            Forget();
            AppSettings.DeviceScanPrefix = "127.0.0.";
        }

        private void Forget()
        {
            _app.Run(() =>
            {
                // Both units are cleared and the topology reset to single on the shared config,
                // which is then stored. When an activity with a manager exists, the manager is
                // also told of the change.
                Config.Master = null;
                Config.Slave = null;
                Config.Type = ConfigConnectionType.Single;
                AppSettings.ConnectionConfig = Config;
                if (_app.Main?.ConnectionManager != null)
                    _app.Main.ConnectionManager.OnConfigChanged(Config);
            });
        }

        /// <summary>
        /// Looks the property up on the static type T, not on the runtime type; an absent property
        /// makes GetValue throw.
        /// </summary>
        private static object Internal<T>(T target, string property) =>
            typeof(T).GetProperty(property, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);

        /// <summary>
        /// Every unit logs into a synchronized writer over the same _log.
        /// </summary>
        private Unit StartUnit(string address) => CommsTests.StartUnit(address, TextWriter.Synchronized(_log));

        // The Connection page's refresh button (or a pull down on the list), then waits for the scan to end.
        private void Scan(bool pull = false)
        {
            // The refresh layout is fetched first so that its Refreshing flag can be polled after
            // either start.
            var refresh = _app.Run(() => Page.FindViewById<Android.Support.V4.Widget.SwipeRefreshLayout>(Resource.Id.device_select_refresh_layout));
            if (pull)
                _app.Run(() =>
                {
                    // A drag of 595 down from near the top over 200 ms, which is the pull that
                    // starts the refresh.
                    refresh.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 5, 5, 0));
                    refresh.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Move, 5, 600, 0));
                    refresh.DispatchTouchEvent(MotionEvent.Obtain(0, 200, MotionEventActions.Up, 5, 600, 0));
                });
            else
                _app.Run(() => Page.FindViewById(Resource.Id.refresh).PerformClick());
            // The scan is given up to 60 seconds to end.
            _app.WaitFor(() => !refresh.Refreshing, 60000);
        }

        // The text of each row the list shows.
        private string[] Rows() => _app.Run(() =>
        {
            var list = Page.FindViewById<ListView>(Resource.Id.device_select_list);
            // Only the child rows the list has laid out are read, each by its Text1 view.
            return Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i).FindViewById<TextView>(Resource.Id.Text1).Text).ToArray();
        });

        // Taps the row of the unit at ip, then the popup action.
        private void Tap(string ip, int action)
        {
            _app.Run(() =>
            {
                // The tap opens the page's non-public _popup, and its action is clicked in the
                // same main-thread step.
                TouchRow(ip, false);
                var popup = (PopupWindow)typeof(ConnectionPage).GetField("_popup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Page);
                popup.ContentView.FindViewById(action).PerformClick();
            });
        }

        // A tap (or a long press) on the row of the unit at ip, as the list raises it from a touch.
        private void TouchRow(string ip, bool held)
        {
            var list = Page.FindViewById<ListView>(Resource.Id.device_select_list);
            var adapter = (ConnectionAdapter)list.Adapter;
            // The position is found in the adapter by IP; First throws if no row has it.
            var position = Enumerable.Range(0, adapter.Count).First(i => adapter.GetItem(i).IP == ip);
            // PerformItemLongClick is non-public on AdapterView, so it is called by reflection
            // with the view, position and id. GetChildAt(position) finds the right row only while
            // the list is scrolled to its top.
            if (held)
                typeof(AdapterView).GetMethod("PerformItemLongClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(list, new object[] { list.GetChildAt(position), position, (long)position });
            else
                list.PerformItemClick(list.GetChildAt(position), position, position);
        }

        /// <summary>
        /// The IP field of the config item that shows the stored master.
        /// </summary>
        private TextView Config1() => Page.FindViewById<TextView>(Resource.Id.connection_item_ip);
    }
}
