/*
 * Tests the sidebar lists of saved B-scans and cracks: saving under a name, reopening offline,
 * renaming, deletion by swipe, auto-save on leaving and discard on New. A record gets data either
 * from a real shot on a unit that Shot starts and stops, or from Samples, which puts 16 zero
 * samples into the live record. Record, Sidebar and List all follow AppSettings.Mode, so the same
 * helpers serve the crack list and the B-scan list. The constructor and Dispose reset both
 * records, so each test starts and ends with empty live records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Jalbetor.Classes;
using Jalbetor.UI;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Pages;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>
    /// The saved lists of B-scans and cracks from the start, behind the licence gate (SW1 stored); live shots come
    /// from a stand-in unit on 127.0.11.x, and GL runs on Mesa.
    /// </summary>
    [Collection("App")]
    public class BscanListTests : IDisposable
    {
        private readonly AppFixture _app;

        public BscanListTests(AppFixture app)
        {
            _app = app;
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                MainApplication.ConfigConnection.Type = ConfigConnectionType.Single;
                MainApplication.CurrentBscan.Reset();
                MainApplication.CurrentCrack.Reset();
            });
        }

        /// <summary>Both records back to live work, as the other test classes expect them.</summary>
        public void Dispose() => _app.Run(() =>
        {
            MainApplication.CurrentBscan.Reset();
            MainApplication.CurrentCrack.Reset();
        });

        private MainActivity Main => _app.Main;

        /// <summary>
        /// Evaluated on each access, so it follows any mode change made during the test.
        /// </summary>
        private static MeasureBscan Record => AppSettings.Mode == ModeOption.Crack ? MainApplication.CurrentCrack : MainApplication.CurrentBscan;

        /// <summary>Starts in the mode, then makes one live shot with a stand-in unit's button (as BscanTests does) and lets the unit go.</summary>
        private void Shot(ModeOption mode, string address)
        {
            // Mode and master are stored before Relaunch so that the relaunched app starts with
            // them.
            _app.Run(() =>
            {
                AppSettings.Mode = mode;
                MainApplication.ConfigConnection.Master = new Connection { IP = address };
            });
            using (var unit = CommsTests.StartUnit(address))
            {
                _app.Relaunch();
                try
                {
                    _app.WaitFor(() => Main.ConnectionManager.IsConnected && unit.MeasuringState != 0, 30000);
                    // Cleared first, so that the wait below sees only data from this shot.
                    _app.Run(() => Record.ReconstructedData = null);
                    unit.Press(1);
                    // The shot is given up to 60 s.
                    _app.WaitFor(() => Record.ReconstructedData != null, 60000);
                }
                finally
                {
                    // In finally, so that the master is cleared and the unit stopped even when the
                    // shot times out.
                    _app.Run(() => MainApplication.ConfigConnection.Master = null);
                    unit.Dispose();
                    _app.WaitFor(() => !Main.ConnectionManager.IsConnected, 30000);
                }
            }
        }

        private View Sidebar => _app.Run(() => Main.SidebarContent.GetContent(AppSettings.Mode == ModeOption.Crack ? SidebarContentType.CrackList : SidebarContentType.BscanList));

        private RecyclerView List => _app.Run(() => Sidebar.FindViewById<RecyclerView>(Resource.Id.list));

        private void Click(int id) => _app.Run(() => Sidebar.FindViewById<View>(id).PerformClick());

        /// <summary>
        /// Reads the text of every row by adapter position; this assumes every row is bound, since
        /// an unbound position yields no view holder.
        /// </summary>
        private string[] Rows() => _app.Run(() => Enumerable.Range(0, List.GetAdapter().ItemCount)
            .Select(i => List.FindViewHolderForAdapterPosition(i).ItemView.FindViewById<TextView>(Resource.Id.Text1).Text).ToArray());

        /// <summary>The name keyboard showing (the last of the stand-in's open popups that has one), or null.</summary>
        internal static View NameKeyboard() =>
            AppFixture.Popups()
            .Select(p => p.ContentView).LastOrDefault(v => v.FindViewById(Resource.Id.keyboard_field) != null);

        /// <summary>Puts the name in the name keyboard's field and presses Done.</summary>
        private void Name(string name) => _app.Run(() =>
        {
            // The field and Done are looked up on the same last keyboard popup.
            NameKeyboard().FindViewById<EditText>(Resource.Id.keyboard_field).Text = name;
            NameKeyboard().FindViewById<View>(Resource.Id.keyboard_done_btn).PerformClick();
        });

        /// <summary>
        /// Saved records are folders next to the directory of the record's file path.
        /// </summary>
        private static string Folder(string name) => Path.Combine(Path.GetDirectoryName(Record.FilePath), name);

        /// <summary>Saves the live record under the name and waits for its row.</summary>
        private void Save(string name)
        {
            Click(Resource.Id.saveBtn);
            Name(name);
            _app.WaitFor(() => Rows().Contains(name), 30000);
        }

        [Fact]
        public void SaveWithAValidName_ListsTheBscan_AnEmptyOrInvalidNameIsRefused()
        {
            Shot(ModeOption.Bscan, "127.0.11.1");
            Click(Resource.Id.saveBtn);
            // A blank name and a name with a NUL character are both refused: the keyboard stays
            // open and no "bad" folder is created.
            Name("   ");
            Name("bad\0name");
            Assert.NotNull(_app.Run(NameKeyboard));
            Assert.Empty(Directory.GetDirectories(Path.GetDirectoryName(MeasureBscan.DEFAULT_PATH), "bad*"));

            // Surrounding spaces are trimmed, so the row reads "kept".
            Name(" kept ");
            _app.WaitFor(() => Rows().Contains("kept"), 30000);
            Assert.Null(_app.Run(NameKeyboard));
            // A saved record's folder must hold all five files.
            foreach (var file in new[] { "config.json", "params.txt", "raw_data.bin", "vel_data.bin", "saft_data.bin" })
                Assert.True(File.Exists(Path.Combine(Folder("kept"), file)), file);
            // Saving a live record puts it back to live work, empty.
            _app.WaitFor(() => Record.IsDefault && Record.RawData == null && !Record.Config.OfflineMode);
            // A new start lists what storage holds, the working folder aside.
            _app.Relaunch();
            _app.WaitFor(() => Rows().Contains("kept"));
            // The working folder "tmp" is not listed.
            Assert.DoesNotContain("tmp", Rows());
        }

        private BscanView Plot => _app.BscanPlot;

        /// <summary>Where the image shown is brightest, or -1 while none is shown.</summary>
        private int Brightest() => _app.Run(() => Plot.Data is float[] data ? Array.IndexOf(data, data.Max()) : -1);

        /// <summary>
        /// Row found by its index in Rows, which relies on the same binding as Rows.
        /// </summary>
        private void TapRow(string name) => _app.Run(() => List.FindViewHolderForAdapterPosition(Rows().ToList().IndexOf(name)).ItemView.PerformClick());

        [Fact]
        public void OpenedCrack_IsShownOffline_FromItsFiles_AndNewGoesBackToLive()
        {
            Shot(ModeOption.Crack, "127.0.11.2");
            _app.WaitFor(() => Brightest() >= 0, 30000);
            // The live image's bright spot and raw data, to compare with the reopened record.
            var (live, raw) = (Brightest(), _app.Run(() => Record.RawData));
            Save("crack one");
            // Saving empties the live record, so no image is shown.
            _app.WaitFor(() => Brightest() == -1);

            TapRow("crack one");
            _app.WaitFor(() => Record.Config.OfflineMode && Record.Name == "crack one" && Brightest() >= 0, 60000);
            Assert.Equal(live, Brightest());
            // Raw data read back from the files must equal the live data element for element.
            Assert.Equal(raw, _app.Run(() => Record.RawData));

            Click(Resource.Id.newBtn);
            // New leaves offline mode and returns to an empty live record.
            _app.WaitFor(() => !Record.Config.OfflineMode && Record.IsDefault && Record.RawData == null);
        }

        /// <summary>Starts live in the mode, the record holding a few samples where what it holds does not matter (a shot takes long on Mesa).</summary>
        private void Samples(ModeOption mode)
        {
            _app.Run(() => AppSettings.Mode = mode);
            _app.Relaunch();
            // RawData and MeasureData share one 16-element array.
            _app.Run(() => Record.RawData = Record.MeasureData = new float[16]);
        }

        [Fact]
        public void RenameMovesTheOpenBscan_ItsFolderAndRow_OverAListedName()
        {
            Samples(ModeOption.Bscan);
            // "after" is saved first, so the rename below targets a name that is already listed.
            Save("after");
            Shot(ModeOption.Bscan, "127.0.11.3");
            Save("before");
            TapRow("before");
            _app.WaitFor(() => Record.Config.OfflineMode && Record.Name == "before", 60000);

            Click(Resource.Id.renameBtn);
            // The keyboard opens with the current name filled in.
            Assert.Equal("before", _app.Run(() => NameKeyboard().FindViewById<EditText>(Resource.Id.keyboard_field).Text));
            Name("after");
            Assert.Equal("after", _app.Run(() => Record.Name));
            // Exactly one "after" row remains, the renamed record having taken the name.
            Assert.Equal(1, Rows().Count(r => r == "after"));
            Assert.DoesNotContain("before", Rows());
            Assert.True(File.Exists(Path.Combine(Folder("after"), "saft_data.bin")) && !Directory.Exists(Folder("before")));
            // The report base path follows the record to its new folder.
            Assert.Equal(Path.Combine(Folder("after"), "reporting"), _app.Run(() => MainApplication.Report.BasePath));
        }

        /// <summary>A finger swipes the row toward the screen's edge (left, or right when left-handed); the list and rows get the sizes the stand-in leaves 0.</summary>
        private void Swipe(string name)
        {
            _app.Run(() =>
            {
                // The list and its rows get real sizes so that touch coordinates fall on a row.
                List.LayoutParameters = new ViewGroup.LayoutParams(600, 1200);
                for (var i = 0; i < List.ChildCount; i++) List.GetChildAt(i).SetMinimumHeight(100);
            });
            _app.Run(() =>
            {
                var row = List.FindViewHolderForAdapterPosition(Rows().ToList().IndexOf(name)).ItemView;
                // The swipe covers 80 % of the width, to the right in the left-handed layout and
                // to the left otherwise.
                float x = List.Width / 2f, y = (row.Top + row.Bottom) / 2f, dx = List.Width * (AppSettings.Layout == ConfigLayout.LeftHanded ? 0.8f : -0.8f);
                // Down, one Move and Up within 60 ms make a swipe.
                List.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
                List.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Move, x + dx, y, 0));
                List.DispatchTouchEvent(MotionEvent.Obtain(0, 60, MotionEventActions.Up, x + dx, y, 0));
            });
        }

        [Fact]
        public void SwipeDeletesTheCrack_OnlyAfterYes()
        {
            Samples(ModeOption.Crack);
            Save("swiped");
            Swipe("swiped");
            // Declining keeps both the row and the folder.
            _app.Answer(false);
            Assert.Contains("swiped", Rows());
            Assert.True(Directory.Exists(Folder("swiped")));

            Swipe("swiped");
            _app.Answer(true);
            Assert.DoesNotContain("swiped", Rows());
            Assert.False(Directory.Exists(Folder("swiped")));
        }

        [Fact]
        public void LeavingALiveBscanWithData_AutoSavesItOnYes()
        {
            Shot(ModeOption.Bscan, "127.0.11.5");
            var bscans = Path.GetDirectoryName(MeasureBscan.DEFAULT_PATH);
            var before = Directory.GetDirectories(bscans);
            // Switching to crack mode with unsaved data asks for confirmation, and yes saves the
            // record.
            _app.Run(() => Main.FindViewById<View>(Resource.Id.statusBarModeCrack).PerformClick());
            _app.Answer(true);

            // Exactly one new folder must appear, or Single throws; its name must begin
            // "auto-saved_".
            var saved = Path.GetFileName(Directory.GetDirectories(bscans).Except(before).Single());
            Assert.StartsWith("auto-saved_", saved);
            Assert.True(File.Exists(Path.Combine(bscans, saved, "raw_data.bin")));
            // After the auto-save, the live B-scan holds no data.
            Assert.Null(_app.Run(() => MainApplication.CurrentBscan.RawData));
            _app.Run(() => Main.FindViewById<View>(Resource.Id.statusBarModeBscan).PerformClick());
            _app.WaitFor(() => Rows().Contains(saved));
        }

        [Fact]
        public void NewOnALiveBscanWithData_DiscardsItOnlyAfterYes()
        {
            Samples(ModeOption.Bscan);
            Click(Resource.Id.newBtn);
            // Declining keeps the samples in the record.
            _app.Answer(false);
            Assert.NotNull(_app.Run(() => Record.RawData));

            Click(Resource.Id.newBtn);
            _app.Answer(true);
            // Yes clears the record back to an empty, default live state.
            _app.WaitFor(() => Record.RawData == null && Record.IsDefault && !Record.Config.OfflineMode);
        }
    }
}
