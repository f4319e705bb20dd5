using System.IO;
using Android.Views;
using Jalbetor.Classes;
using Jalbetor.UI;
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
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                AppSettings.Mode = ModeOption.Map;
                MainApplication.ConfigUI.EmulateData = true;
                MainApplication.CurrentMap.Delete();
                MainApplication.CurrentMap.Config.ProjectionType = ConfigProjectionView.BScan;
            });
            _app.Relaunch();
        }

        private MainActivity Main => _app.Main;

        private MeasureMap Map => MainApplication.CurrentMap;

        /// <summary>Taps the emulated-shot button of the B-scan page and waits until the cursor has left the cell.</summary>
        private void Shot()
        {
            var (x, y) = _app.Run(() => (Map.CursorX, Map.CursorY));
            var button = _app.Run(() => Main.PageContent.GetContent(PageContentType.Bscan).FindViewById<View>(Resource.Id.shotBtn));
            _app.WaitFor(() => MainApplication.MatrixFakeData != null && button.Enabled);
            _app.Run(() => button.PerformClick());
            _app.WaitFor(() => (Map.CursorX, Map.CursorY) != (x, y), 30000);
        }

        [Fact]
        public void ShotsFillTheCursorCell_SaveIt_AndAdvanceWrappingAtTheSize()
        {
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
            _app.WaitFor(() => File.Exists(Path.Combine(MeasureMap.DEFAULT_PATH, "2_1", "saft_data.bin")));
            Assert.True(File.Exists(Path.Combine(MeasureMap.DEFAULT_PATH, "1_1", "raw_data.bin")));

            _app.Run(() => { Map.CursorX = 1; Map.CursorY = 1; });
            Shot();
            Assert.Equal(2, _app.Run(() => Map.Items.Count));
        }
    }
}
