/*
 * These xUnit tests drive the app's map mode through its real views and then check both the map
 * state and the files each shot leaves on disk. The constructor resets the settings and the
 * current map, then relaunches the app. Shot is the common starting step: it takes one emulated
 * shot and returns the cell key that names that shot's folder. SaveAs adds the save button and the
 * popup name keyboard, and Rows and TapRow read and tap the saved-map list. Views and map state
 * are only read or changed inside _app.Run, and file checks are wrapped in WaitFor because the
 * shot files are written in the background.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Views;
using Jalbetor.Classes;
using Jalbetor.UI;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Pages;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>Map mode from the start, behind the licence gate (SW1 stored), with the emulated data of developer mode and GL on Mesa.</summary>
    [Collection("App")]
    public class MapTests
    {
        private readonly AppFixture _app;

        public MapTests(AppFixture app)
        {
            _app = app;
            // Shots that an earlier test queued for saving are written before the map is cleared (the stop saves them).
            _app.WaitForMapSaves();
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                AppSettings.Mode = ModeOption.Map;
                CoreLibrary.AppSettings.Unit = CoreLibrary.MeasureUnit.Mm;
                AppSettings.Layout = ConfigLayout.RightHanded;
                MainApplication.ConfigUI.EmulateData = true;
                MainApplication.CurrentMap.Clear();
                MainApplication.CurrentMap.Config.ProjectionType = ConfigProjectionView.BScan;
            });
            _app.Relaunch();
        }

        /// <summary>
        /// The property is evaluated on every access, so after Relaunch it returns the new activity
        /// rather than a stale one.
        /// </summary>
        private MainActivity Main => _app.Main;

        private MeasureMap Map => MainApplication.CurrentMap;

        /// <summary>Taps the emulated-shot button of the B-scan page and waits until the cursor has left the cell.</summary>
        private string Shot()
        {
            // The cursor is read before the tap, because a completed shot is detected only by the
            // cursor changing.
            var (x, y) = _app.Run(() => (Map.CursorX, Map.CursorY));
            var button = _app.Run(() => Main.PageContent.GetContent(PageContentType.Bscan).FindViewById<View>(Resource.Id.shotBtn));
            // The shot button may stay unable to shoot for a while after a relaunch, hence the
            // longer wait before the click.
            _app.WaitFor(() => _app.CanShoot(button), 60000);
            _app.Run(() => button.PerformClick());
            // The method returns once the cursor moves, not once files exist, so callers that
            // check files wait for them on their own.
            _app.WaitFor(() => (Map.CursorX, Map.CursorY) != (x, y), 30000);
            // The key uses the cell the shot filled. For example, a cursor at (2,1) gives "2_1",
            // which is also the folder name the tests look for.
            return x + "_" + y;
        }

        private View MapList => _app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.MapList));

        private RecyclerView List => _app.Run(() => MapList.FindViewById<RecyclerView>(Resource.Id.list));

        /// <summary>
        /// There is one text per adapter position. FindViewHolderForAdapterPosition gives a holder
        /// only for rows that are laid out, so any row without a holder makes this throw.
        /// </summary>
        private string[] Rows() => _app.Run(() => Enumerable.Range(0, List.GetAdapter().ItemCount)
            .Select(i => List.FindViewHolderForAdapterPosition(i).ItemView.FindViewById<TextView>(Resource.Id.Text1).Text).ToArray());

        /// <summary>Types the letters on the name keyboard that the tap opened, then Done; returns the name typed.</summary>
        private string TypeName(params int[] keys) => _app.Run(() =>
        {
            // The keyboard is taken to be the last popup shown, meaning the one opened by the tap
            // just before.
            var shown = AppFixture.Popups();
            var keyboard = shown.Last().ContentView;
            var field = keyboard.FindViewById<EditText>(Resource.Id.keyboard_field);
            // Clearing the field first makes the returned text contain only the keys pressed here,
            // whatever the field held before.
            field.Text = "";
            foreach (var key in keys) keyboard.FindViewById<View>(key).PerformClick();
            // The text is read before Done, so the return value does not depend on what Done does
            // to the field.
            var text = field.Text;
            keyboard.FindViewById<View>(Resource.Id.keyboard_done_btn).PerformClick();
            return text;
        });

        [Fact]
        public void SavedMapIsListed_OpensOffline_AndNewGoesBackToLive()
        {
            // The letters typed are m, a and p. The cell's raw data must be in the saved folder,
            // and the live map must be left empty afterwards.
            var (name, cell) = SaveAs(Resource.Id.keyboard_m_btn, Resource.Id.keyboard_a_btn, Resource.Id.keyboard_p_btn);
            Assert.True(File.Exists(Path.Combine(Folder(name), cell, "raw_data.bin")));
            Assert.Equal(0, _app.Run(() => Map.Items.Count));

            // Opening the saved row switches to offline mode under its name and brings back its
            // one shot.
            TapRow(name);
            _app.WaitFor(() => Map.Config.OfflineMode && Map.Name == name);
            Assert.True(_app.Run(() => Map.Items.Count == 1));

            // Saving the open map again under its own name is taken.
            _app.Run(() => MapList.FindViewById<View>(Resource.Id.saveBtn).PerformClick());
            // After the same name is typed, no popup and no loader fragment may remain.
            TypeName(Resource.Id.keyboard_m_btn, Resource.Id.keyboard_a_btn, Resource.Id.keyboard_p_btn);
            Assert.Empty(_app.Run(AppFixture.Popups));
            _app.WaitFor(() => Main.SupportFragmentManager.FindFragmentByTag("loader") == null);

            // New leaves the offline map and returns to the live default map.
            _app.Run(() => MapList.FindViewById<View>(Resource.Id.newBtn).PerformClick());
            _app.WaitFor(() => !Map.Config.OfflineMode && Map.IsDefault);
        }

        /// <summary>
        /// If the name is missing, IndexOf gives -1, no holder is found, and the tap throws.
        /// </summary>
        private void TapRow(string name) => _app.Run(() => List.FindViewHolderForAdapterPosition(Rows().ToList().IndexOf(name)).ItemView.PerformClick());

        private (string Name, string Cell) SaveAs(params int[] keys)
        {
            // The shot comes first so the saved map has one cell to write.
            var cell = Shot();
            _app.Run(() => MapList.FindViewById<View>(Resource.Id.saveBtn).PerformClick());
            var name = TypeName(keys);
            _app.WaitFor(() => Rows().Contains(name));
            return (name, cell);
        }

        /// <summary>
        /// Saved maps are folders that sit beside the default map's folder and are named after the
        /// map.
        /// </summary>
        private static string Folder(string name) => Path.Combine(Path.GetDirectoryName(MeasureMap.DEFAULT_PATH), name);

        [Fact]
        public void RenameMovesTheOpenMapAndItsRow()
        {
            var (name, cell) = SaveAs(Resource.Id.keyboard_o_btn, Resource.Id.keyboard_l_btn, Resource.Id.keyboard_d_btn);
            TapRow(name);
            _app.WaitFor(() => Map.Config.OfflineMode && Map.Name == name);

            // Renaming must change the open map's name, its list row and its folder together, and
            // the shot's cell folder must move with it.
            _app.Run(() => MapList.FindViewById<View>(Resource.Id.renameBtn).PerformClick());
            var renamed = TypeName(Resource.Id.keyboard_n_btn, Resource.Id.keyboard_e_btn, Resource.Id.keyboard_w_btn);
            Assert.Equal(renamed, _app.Run(() => Map.Name));
            Assert.Contains(renamed, Rows());
            Assert.DoesNotContain(name, Rows());
            Assert.True(Directory.Exists(Path.Combine(Folder(renamed), cell)) && !Directory.Exists(Folder(name)));
        }

        [Fact]
        public void SwipingARowAsks_AndYesDeletesTheSavedMap()
        {
            var (name, _) = SaveAs(Resource.Id.keyboard_s_btn, Resource.Id.keyboard_w_btn);
            // The row position is taken once and reused for both swipes.
            var row = Rows().ToList().IndexOf(name);
            // The stand-in gives the list and its rows no size of their own (layout weight, wrap_content).
            _app.Run(() =>
            {
                // Without an explicit size the list lays out nothing, so no child row would exist
                // to swipe.
                List.LayoutParameters = new ViewGroup.LayoutParams(600, 1000);
                for (var i = 0; i < List.ChildCount; i++) List.GetChildAt(i).SetMinimumHeight(100);
            });
            void Swipe() => _app.Run(() =>
            {
                // The swipe runs through the vertical middle of the row.
                var y = (List.GetChildAt(row).Top + List.GetChildAt(row).Bottom) / 2f;
                // The finger goes from x 500 to x 20 within 60 ms, a fast leftward drag at a
                // constant height.
                List.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 500, y, 0));
                List.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Move, 20, y, 0));
                List.DispatchTouchEvent(MotionEvent.Obtain(0, 60, MotionEventActions.Up, 20, y, 0));
            });

            Swipe();
            // Answering No keeps the row; the same swipe then answered Yes deletes both the row
            // and its folder.
            _app.Answer(false);
            Assert.Contains(name, Rows());
            Swipe();
            _app.Answer(true);
            Assert.DoesNotContain(name, Rows());
            Assert.False(Directory.Exists(Folder(name)));
        }

        [Fact]
        public void DeletingAMapWhoseFolderIsGone_KeepsTheUnsavedShots()
        {
            var cell = Shot();
            var file = Path.Combine(MeasureMap.DEFAULT_PATH, cell, "raw_data.bin");
            // The unsaved shot's file must exist before the delete, otherwise the final check
            // would pass trivially.
            _app.WaitFor(() => File.Exists(file));
            // No saved map by this name exists, so the unsaved shots in the default folder must
            // stay untouched.
            _app.Run(() => MeasureMap.DeleteByName("gone"));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void UnsavedMapIsOfferedAtTheNextStart_AndYesSavesIt()
        {
            Shot();
            Shot();
            // The first shot fills cell 1_1 and the second fills 2_1. Waiting for the second file
            // means both cells are on disk before the restart.
            _app.WaitFor(() => File.Exists(Path.Combine(MeasureMap.DEFAULT_PATH, "2_1", "raw_data.bin")));
            // The flag makes the relaunch behave as a first start, which is when the unsaved map
            // is offered for saving.
            _app.Run(() => MainApplication.FirstMainLaunch = true);
            _app.Relaunch();
            _app.Answer(true);

            _app.WaitFor(() => Rows().Any(r => r.StartsWith("auto-saved_")));
            var name = Rows().First(r => r.StartsWith("auto-saved_"));
            // Both cells must appear under the auto-saved map's folder.
            Assert.True(File.Exists(Path.Combine(Folder(name), "1_1", "raw_data.bin")) && File.Exists(Path.Combine(Folder(name), "2_1", "raw_data.bin")));
        }

        [Fact]
        public void MapPanelArrowMovesTheCursor_AndDeleteRemovesThatCell()
        {
            Shot();
            Shot();
            var panel = _app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.Map));
            // After two shots, one press of the left arrow must bring the cursor back onto the
            // second shot's cell, (2,1).
            _app.Run(() => panel.FindViewById<View>(Resource.Id.btn_move_left).PerformClick());
            _app.WaitFor(() => (Map.CursorX, Map.CursorY) == (2, 1));

            _app.Run(() => panel.FindViewById<View>(Resource.Id.delete_btn).PerformClick());
            _app.Answer(true);
            // Only the cursor cell goes: cell (1,1) stays, and the 2_1 folder is removed from
            // disk.
            _app.WaitFor(() => !Map.HasItem(2, 1));
            Assert.True(_app.Run(() => Map.HasItem(1, 1)));
            Assert.False(Directory.Exists(Path.Combine(MeasureMap.DEFAULT_PATH, "2_1")));
        }

        private BscanView Plot => _app.BscanPlot;

        /// <summary>One finger on the map chart at a cell's place, down at one time and up at another (ms).</summary>
        private void Touch(MapView view, int cellX, int cellY, long down, long up) => _app.Run(() =>
        {
            // The cell's chart values are turned into pixels on the left axis, so the touch lands
            // on that cell's place.
            var point = view.Plot.GetPixelForValues(cellX, cellY, MikePhil.Charting.Components.YAxis.AxisDependency.Left);
            view.Plot.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, (float)point.X, (float)point.Y, 0));
            // The Up event keeps the Down time as its down time, so up minus down is the press
            // length.
            view.Plot.DispatchTouchEvent(MotionEvent.Obtain(down, up, MotionEventActions.Up, (float)point.X, (float)point.Y, 0));
        });

        [Fact]
        public void MapViewTouchMovesTheCursor_AndThePageLoadsThatCell()
        {
            Shot();
            Shot();
            // The page loads a cell from its saved files.
            _app.WaitForMapSaves();
            var plot = Plot;
            // The plot must show no data first, so data appearing later comes from the tapped
            // cell.
            _app.WaitFor(() => plot.Data == null);
            var view = _app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.Map).FindViewById<MapView>(Resource.Id.map_widget));
            // The map view sits under a layout weight, which the stand-in gives no size.
            _app.Run(() => view.Layout(0, 0, 600, 600));

            // A long press enters cursor mode, then a tap sets the cursor on the cell tapped.
            Touch(view, 3, 1, 0, 600);
            // The first press lasts 600 ms, a long press, and this 50 ms tap comes well after it.
            Touch(view, 1, 1, 5000, 5050);
            _app.WaitFor(() => (Map.CursorX, Map.CursorY) == (1, 1));
            // A positive maximum means the cell's samples were actually loaded, not just a zero
            // buffer.
            _app.WaitFor(() => plot.Data != null && plot.Data.Max() > 0, 30000);
        }

        /// <summary>Presses a button of a widget of the acquisition settings panel.</summary>
        private void Press(int widget, int button, int times = 1) => _app.Run(() =>
        {
            // Each press re-finds the widget, so a panel rebuilt between presses is still reached.
            for (var i = 0; i < times; i++)
                Main.SidebarContent.GetContent(SidebarContentType.BscanConfig).FindViewById<View>(widget).FindViewById<View>(button).PerformClick();
        });

        [Fact]
        public void MapSettings_SetStepsDirectionGridAndSize_AndThePanelShowsThem()
        {
            var panel = _app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.Map));
            string Label(int id) => _app.Run(() => panel.FindViewById<TextView>(id).Text);
            Press(Resource.Id.mapStepX, Resource.Id.btn_plus);
            Press(Resource.Id.mapStepY, Resource.Id.btn_minus);
            Press(Resource.Id.mapSizeX, Resource.Id.btn_plus, 3);
            Press(Resource.Id.mapSizeY, Resource.Id.btn_plus);
            Press(Resource.Id.mapDirection, Resource.Id.btnPlus);
            // One press on each step gives 105 and 95. The size presses, three on X and one on Y,
            // give 3 and 1, and one press on the direction gives Down.
            Assert.Equal((105, 95, 3, 1, ConfigMapDirection.Down), _app.Run(() => (Map.Config.StepX, Map.Config.StepY, Map.Config.SizeX, Map.Config.SizeY, Map.Config.ShotDirection)));
            Assert.Equal(("105", "95"), (Label(Resource.Id.step_x_label), Label(Resource.Id.step_y_label)));
            // The Down direction is shown by the vertical direction icon.
            Assert.Equal(ViewStates.Visible, _app.Run(() => panel.FindViewById(Resource.Id.dir_y_icon).Visibility));

            // A horizontal grid takes only sideways shots: the direction turns to Right.
            Press(Resource.Id.mapGrid, Resource.Id.btnPlus, 2);
            Assert.Equal((ConfigMapGrid.Horizontal, ConfigMapDirection.Right), _app.Run(() => (Map.Config.GridType, Map.Config.ShotDirection)));
            Assert.Equal(ViewStates.Visible, _app.Run(() => panel.FindViewById(Resource.Id.dir_x_icon).Visibility));
        }

        [Fact]
        public void HardwareSetting_ClearsTheMap_WhileItHoldsOneShot()
        {
            var cell = Shot();
            var view = _app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.Map).FindViewById<MapView>(Resource.Id.map_widget));
            // Data set 1 of the map chart holds the shot cells, one entry after one shot.
            Assert.Equal(1, _app.Run(() => view.Plot.Data.GetDataSetByIndex(1).EntryCount));
            // Waiting for the folder means the clear below also has files on disk to remove.
            _app.WaitFor(() => Directory.Exists(Path.Combine(MeasureMap.DEFAULT_PATH, cell)));

            Press(Resource.Id.configAnalogGain, Resource.Id.btn_plus);
            // Changing the gain with a single shot empties the map, puts the cursor at (1,1) and
            // deletes the default folder.
            Assert.Equal((0, 1, 1), _app.Run(() => (Map.Items.Count, Map.CursorX, Map.CursorY)));
            Assert.Equal(0, _app.Run(() => view.Plot.Data.GetDataSetByIndex(1).EntryCount));
            Assert.False(Directory.Exists(MeasureMap.DEFAULT_PATH));
            // The gain is set back so that later tests shoot with the same setting.
            Press(Resource.Id.configAnalogGain, Resource.Id.btn_minus);

            // With two shots the hardware settings are locked, so nothing clears the map.
            Shot();
            Shot();
            Assert.False(_app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.BscanConfig).FindViewById(Resource.Id.configAnalogGain).Enabled));
        }

        [Fact]
        public void ShotsFillTheCursorCell_SaveIt_AndAdvanceWrappingAtTheSize()
        {
            // With the direction Right and a width of 2, the cursor goes (1,1) then (2,1), then
            // wraps to (1,2).
            _app.Run(() =>
            {
                Map.Config.ShotDirection = ConfigMapDirection.Right;
                Map.Config.SizeX = 2;
            });
            Assert.Equal(PageContentType.Bscan, _app.Run(() => Main.PageContent.CurrentItem));

            Shot();
            Assert.Equal((2, 1), _app.Run(() => (Map.CursorX, Map.CursorY)));
            Shot();
            Assert.Equal((1, 2), _app.Run(() => (Map.CursorX, Map.CursorY)));
            Assert.True(_app.Run(() => Map.HasItem(1, 1) && Map.HasItem(2, 1) && Map.Items.Count == 2));
            // Waiting for the 2_1 file is enough before checking 1_1, since the test relies on the
            // first cell's raw data already being written by then.
            _app.WaitFor(() => File.Exists(Path.Combine(MeasureMap.DEFAULT_PATH, "2_1", "saft_data.bin")));
            Assert.True(File.Exists(Path.Combine(MeasureMap.DEFAULT_PATH, "1_1", "raw_data.bin")));

            _app.Run(() => { Map.CursorX = 1; Map.CursorY = 1; });
            // A shot on a cell that already holds data replaces it, so the count stays at 2.
            Shot();
            Assert.Equal(2, _app.Run(() => Map.Items.Count));
        }
    }
}
