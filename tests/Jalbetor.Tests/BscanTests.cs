using System;
using System.Linq;
using System.Reflection;
using Device;
using Jalbetor.Classes;
using Jalbetor.UI;
using Jalbetor.UI.Pages;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;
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
        private readonly AppFixture _app;

        public BscanTests(AppFixture app)
        {
            _app = app;
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                AppSettings.Mode = ModeOption.Bscan;
                MainApplication.ConfigConnection.Type = ConfigConnectionType.Single;
            });
        }

        private MainActivity Main => _app.Main;

        private BscanPage Page => _app.Run(() => (BscanPage)Main.PageContent.GetContent(PageContentType.Bscan));

        private BscanView Plot => _app.Run(() => (BscanView)typeof(BscanPage).GetField("_plot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Page));

        // The value a top bar item of the B-scan page shows.
        private double Bar(string field) => _app.Run(() =>
            ((UI.Controls.TopBarItem)typeof(BscanPage).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Page)).Value);

        [Fact]
        public void LiveShot_IsReconstructed_AndTheCursorFindsTheReflector()
        {
            using (var unit = CommsTests.StartUnit("127.0.8.1"))
            {
                _app.Run(() => MainApplication.ConfigConnection.Master = new Connection { IP = "127.0.8.1" });
                _app.Relaunch();
                try
                {
                    _app.WaitFor(() => Main.ConnectionManager.IsConnected && unit.MeasuringState != 0, 30000);
                    _app.Run(() => MainApplication.CurrentBscan.ReconstructedData = null);
                    var plot = Plot;
                    var old = _app.Run(() => plot.Data);
                    unit.Press(1);
                    _app.WaitFor(() => MainApplication.CurrentBscan.ReconstructedData != null, 60000);
                    _app.WaitFor(() => plot.Data != null && plot.Data != old, 30000);
                    var (x, y) = _app.Run(() =>
                    {
                        var data = plot.Data;
                        var i = Array.IndexOf(data, data.Max());
                        return (i % plot.DataSize.Width, i / plot.DataSize.Width);
                    });
                    // The cursor set on the image's brightest pixel: the top bar shows where it is and how strong.
                    _app.Run(() => plot.UpdateCursors(x, y));
                    Assert.InRange(Bar("_xBarItem"), Reflector.X - 10, Reflector.X + 10);
                    Assert.InRange(Bar("_zBarItem"), Reflector.Depth - 10, Reflector.Depth + 10);
                    var peak = _app.Run(() => plot.GetAmplitudeDecibel(x, y));
                    _app.WaitFor(() => Math.Abs(Bar("_amplitudeBarItem") - peak) < 0.01);
                    Assert.InRange(_app.Run(() => MainApplication.CurrentBscan.Velocity), Reflector.Velocity * 0.97f, Reflector.Velocity * 1.03f);
                }
                finally
                {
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
                _app.Run(() => MainApplication.CurrentBscan.ReconstructedData = null);
                var shot = _app.Run(() => Page.FindViewById<Android.Views.View>(Resource.Id.shotBtn));
                // The dumps load behind a loading indicator, with the shot button disabled until both are in.
                _app.WaitFor(() => MainApplication.MatrixFakeData != null, 60000);
                _app.WaitFor(() => shot.Visibility == Android.Views.ViewStates.Visible && shot.Enabled);
                var plot = Plot;
                var old = _app.Run(() => plot.Data);
                _app.Run(() => shot.PerformClick());
                _app.WaitFor(() => MainApplication.CurrentBscan.ReconstructedData != null, 60000);

                Assert.Same(_app.Run(() => MainApplication.ArrayFakeData), _app.Run(() => MainApplication.CurrentBscan.RawData));
                _app.WaitFor(() => plot.Data != null && plot.Data != old && plot.Data.Max() > 0, 30000);
            }
            finally
            {
                Developer(false);
            }
        }

        // Developer mode, and the emulate-data switch of the system panel.
        private void Developer(bool enabled) => _app.Run(() =>
        {
            _app.DeveloperMode(enabled);
            if (MainApplication.ConfigUI.EmulateData != enabled)
                Main.SidebarContent.GetContent(SidebarContentType.SystemConfig).FindViewById<Android.Views.View>(Resource.Id.emulate_data_widget)
                    .FindViewById<Android.Views.View>(Resource.Id.btnPlus).PerformClick();
        });

        [Fact]
        public void CrackMatrixShot_GivesTheSlices_WithTheReflector()
        {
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
                    Assert.Equal(SaftConfig.ImageWidth * SaftConfig.ImageHeight * slices, _app.Run(() => MainApplication.CurrentCrack.ReconstructedData.Length));
                    var (x, y) = _app.Run(() =>
                    {
                        var i = Array.IndexOf(plot.Data, plot.Data.Max());
                        return (i % plot.DataSize.Width, i / plot.DataSize.Width);
                    });
                    _app.Run(() => plot.UpdateCursors(x, y));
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
    }
}
