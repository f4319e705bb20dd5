using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Views;
using Device;
using Jalbetor.Classes;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Compute;
using Jalbetor.Ogl.Renders;
using Jalbetor.UI;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Pages;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;
using OpenTK;
using OpenTK.Graphics.ES31;
using XamarinControls;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>
    /// The 3D volume from the start, behind the licence gate (SW1 stored): map mode, matrix shots of the emulated
    /// data of developer mode (the simulated reflector, Reflector.Depth mm under the array's centre), the Volume
    /// projection, GL on Mesa. Frames are drawn and read back on the volume view's GL thread.
    /// </summary>
    [Collection("App")]
    public class VolumeTests
    {
        private readonly AppFixture _app;

        public VolumeTests(AppFixture app)
        {
            _app = app;
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                AppSettings.Mode = ModeOption.Map;
                MainApplication.ConfigUI.EmulateData = true;
                MainApplication.CurrentMap.Clear();
                MainApplication.CurrentMap.Config.ProjectionType = ConfigProjectionView.BScan;
                MainApplication.CurrentMap.Config.MeasurementMode = ConfigMeasurementMode.Matrix;
                MainApplication.Config3D.Reset();
                MainApplication.Config3D.ShowMiniCube = false;
            });
            _app.Relaunch();
        }

        private MainActivity Main => _app.Main;

        private VolumePage Page => _app.Run(() => (VolumePage)Main.PageContent.GetContent(PageContentType.Volume));

        private VolumeImage Plot => Field<VolumeImage>(Page, "_plot");

        private View ViewConfig => _app.Run(() => Main.SidebarContent.GetContent(SidebarContentType.ViewConfig));

        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>Chooses the Volume projection on the view panel.</summary>
        private VolumeImage ShowVolume()
        {
            _app.Run(() => ViewConfig.FindViewById<CollectionSelect>(Resource.Id.widget_config_view_view).SelectedKey = ((int)ConfigProjectionView.Volume).ToString());
            _app.WaitFor(() => Main.PageContent.CurrentItem == PageContentType.Volume);
            return Plot;
        }

        /// <summary>Shows the volume and takes one emulated shot with the volume page's own button.</summary>
        private VolumeImage ShotOnVolume()
        {
            var plot = ShowVolume();
            var fab = _app.Run(() => Page.FindViewById<View>(Resource.Id.volumeFab));
            _app.WaitFor(() => MainApplication.MatrixFakeData != null && fab.Enabled, 60000);
            _app.Run(() => fab.PerformClick());
            _app.WaitFor(() => MainApplication.CurrentMap.Items.Count == 1 && plot.IsDataLoaded, 60000);
            return plot;
        }

        /// <summary>Draws one frame on the view's GL thread and reads it back (RGBA, bottom row first).</summary>
        private static byte[] Frame(VolumeImage plot)
        {
            var pixels = new byte[plot.Width * plot.Height * 4];
            var done = new ManualResetEventSlim();
            plot.Render();
            plot.QueueEvent(() =>
            {
                plot.OnDrawFrame(null);
                GL.ReadPixels(0, 0, plot.Width, plot.Height, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
            }, done.Set);
            Assert.True(done.Wait(30000));
            return pixels;
        }

        /// <summary>Pixels (x, y from the bottom) of the given colour within a tolerance.</summary>
        private static (int X, int Y)[] Pixels(VolumeImage plot, byte[] frame, System.Drawing.Color color, int tolerance = 40) =>
            Enumerable.Range(0, frame.Length / 4)
                .Where(i => Math.Abs(frame[4 * i] - color.R) < tolerance && Math.Abs(frame[4 * i + 1] - color.G) < tolerance && Math.Abs(frame[4 * i + 2] - color.B) < tolerance)
                .Select(i => (i % plot.Width, i / plot.Width)).ToArray();

        private static readonly System.Drawing.Color Red = System.Drawing.Color.FromArgb(255, 0, 0);

        /// <summary>The store cell (x, row, slice) of the brightest voxel of the first map shot, from its saved record.</summary>
        private Vector3 RecordPeak()
        {
            float[] data = null;
            _app.WaitFor(() => MainApplication.CurrentMap.GetItem(1, 1, out data) != null, 30000);
            var (i, w, h) = (Array.IndexOf(data, data.Max()), SaftConfig.ImageWidth, SaftConfig.ImageHeight);
            return new Vector3(i % w, i / w % h, i / w / h);
        }

        /// <summary>Where a store cell lies on the view: its place in the MIP box, through the box's model matrix and the view's camera.</summary>
        private (float X, float Y) OnScreen(VolumeImage plot, Vector3 cell) => _app.Run(() =>
        {
            var mip = Field<MIPRender>(plot, "_mipRender");
            var camera = Field<PerspectiveCamera>(plot, "_camera3D");
            var index = mip.DataSize - Vector3.One;
            var local = new Vector3(cell.X / index.X, 1 - cell.Y / index.Y, cell.Z / index.Z) * mip.RealSize - new Vector3(0, 0, mip.BoundStart);
            var clip = Vector4.Transform(new Vector4(local, 1), mip.Model.ModelMatrix * camera.View * camera.Projection);
            return ((clip.X / clip.W + 1) / 2 * plot.Width, (clip.Y / clip.W + 1) / 2 * plot.Height);
        });

        /// <summary>The frame shows the store cell saturated (red), and nothing else as bright further than a blob's size from it.</summary>
        private void AssertShown(VolumeImage plot, byte[] frame, Vector3 cell)
        {
            var (x, y) = OnScreen(plot, cell);
            var red = Pixels(plot, frame, Red);
            Assert.Contains(((int)x, (int)y), red);
            Assert.All(red, p => Assert.InRange(Math.Sqrt((p.X - x) * (p.X - x) + (p.Y - y) * (p.Y - y)), 0, 80));
        }

        [Fact]
        public void VolumeProjection_RebuildsTheMapRecord_AndDrawsTheReflectorByMip()
        {
            var shot = _app.Run(() => Main.PageContent.GetContent(PageContentType.Bscan).FindViewById<View>(Resource.Id.shotBtn));
            _app.WaitFor(() => MainApplication.MatrixFakeData != null && shot.Enabled, 60000);
            _app.Run(() => shot.PerformClick());
            var peak = RecordPeak();

            var plot = ShowVolume();
            _app.WaitFor(() => plot.IsDataLoaded, 60000);

            AssertShown(plot, Frame(plot), peak);
        }
    }
}
