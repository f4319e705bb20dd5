using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Views;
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
            // Shots that an earlier test queued for saving are written before the map is cleared (the stop saves them).
            _app.WaitForMapSaves();
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                AppSettings.Mode = ModeOption.Map;
                MainApplication.ConfigUI.EmulateData = true;
                MainApplication.CurrentMap.Clear();
                MainApplication.CurrentMap.CursorX = MainApplication.CurrentMap.CursorY = 1;
                // The cursor stays on the shot's cell, the one the volume shows.
                MainApplication.CurrentMap.Config.ShotDirection = ConfigMapDirection.None;
                MainApplication.CurrentMap.Config.ProjectionType = ConfigProjectionView.BScan;
                MainApplication.CurrentMap.Config.MeasurementMode = ConfigMeasurementMode.Matrix;
                MainApplication.CurrentMap.Config.MatrixQuality = ConfigMatrixQualityMode.Normal;
                // Each shot's reconstruction is saved with its record (RecordPeak reads it).
                AppSettings.SaveReconstructedData = true;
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
            // Ready once the view has loaded the (empty) map: the top bar then shows the volume's width.
            var width = Field<TopBarItem>(Page, "_xBarItem");
            _app.WaitFor(() => MainApplication.MatrixFakeData != null && fab.Enabled && width.Value > 0, 60000);
            _app.Run(() => fab.PerformClick());
            _app.WaitFor(() => MainApplication.CurrentMap.Items.Count == 1 && plot.IsDataLoaded, 60000);
            return plot;
        }

        /// <summary>Draws one frame on the view's GL thread and reads it back (RGBA, bottom row first).</summary>
        private static byte[] Frame(VolumeImage plot)
        {
            plot.Render();
            return AppFixture.Frame(plot);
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
            var (w, h) = (SaftConfig.ImageWidth, SaftConfig.ImageHeight);
            // Read once it is written in full (the save runs in the background).
            _app.WaitFor(() => MainApplication.CurrentMap.GetItem(1, 1, out data) != null && data.Length == w * h * MainApplication.CurrentConfig.SliceCount, 30000);
            var i = Array.IndexOf(data, data.Max());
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

        /// <summary>The pixels (saturated red by default) lie around the store cell on the view, none further than a blob's size from it.</summary>
        private void AssertShown(VolumeImage plot, byte[] frame, Vector3 cell, (int X, int Y)[] pixels = null)
        {
            var (x, y) = OnScreen(plot, cell);
            pixels ??= Pixels(plot, frame, Red);
            Assert.InRange(x, pixels.Min(p => p.X), pixels.Max(p => p.X));
            Assert.InRange(y, pixels.Min(p => p.Y), pixels.Max(p => p.Y));
            Assert.All(pixels, p => Assert.InRange(Math.Sqrt((p.X - x) * (p.X - x) + (p.Y - y) * (p.Y - y)), 0, 80));
        }

        [Fact]
        public void VolumeProjection_RebuildsTheMapRecord_AndDrawsTheReflectorByMip()
        {
            var shot = _app.Run(() => Main.PageContent.GetContent(PageContentType.Bscan).FindViewById<View>(Resource.Id.shotBtn));
            _app.WaitFor(() => _app.CanShoot(shot), 60000);
            _app.Run(() => shot.PerformClick());
            var peak = RecordPeak();

            var plot = ShowVolume();
            _app.WaitFor(() => plot.IsDataLoaded, 60000);

            AssertShown(plot, Frame(plot), peak);
        }

        /// <summary>Sends a touch to a view; several points give several fingers.</summary>
        private void Touch(View view, MotionEventActions action, long time, params (float X, float Y)[] fingers) => _app.Run(() =>
            view.DispatchTouchEvent(MotionEvent.Obtain(0, time, action, fingers.Length,
                fingers.Select((f, i) => new MotionEvent.PointerProperties { Id = i }).ToArray(),
                fingers.Select(f => new MotionEvent.PointerCoords { X = f.X, Y = f.Y }).ToArray(), 0, 0, 1, 1, 0, 0, 0, 0)));

        private static bool Near(Matrix4 a, Matrix4 b) =>
            (a.Row0 - b.Row0).Length + (a.Row1 - b.Row1).Length + (a.Row2 - b.Row2).Length + (a.Row3 - b.Row3).Length < 1e-4;

        [Fact]
        public void Gestures_RotateAndZoomTheView_AndDoubleTapResetsIt()
        {
            var plot = ShotOnVolume();
            var camera = Field<PerspectiveCamera>(plot, "_camera3D");
            var (view, projection) = _app.Run(() => (camera.View, camera.Projection));

            // One finger drags: the view turns, and the frame shows the reflector where the turned view puts it.
            Touch(plot, MotionEventActions.Down, 0, (600, 500));
            Touch(plot, MotionEventActions.Move, 50, (700, 540));
            Touch(plot, MotionEventActions.Up, 100, (700, 540));
            var rotated = _app.Run(() => camera.View);
            Assert.False(Near(view, rotated));
            AssertShown(plot, Frame(plot), RecordPeak());

            // Two fingers spread from 100 to 200 px apart: zoom doubles, the projection changes, the view stays.
            Touch(plot, MotionEventActions.Down, 1000, (500, 500));
            Touch(plot, MotionEventActions.Move, 1050, (520, 500), (620, 500));
            Touch(plot, MotionEventActions.Move, 1100, (540, 500), (740, 500));
            Touch(plot, MotionEventActions.Up, 1150, (540, 500));
            Assert.Equal(3f, _app.Run(() => plot.ZoomFactor));
            Assert.False(Near(projection, _app.Run(() => camera.Projection)));
            Assert.True(Near(rotated, _app.Run(() => camera.View)));

            // A double tap puts both back.
            foreach (var time in new[] { 2000L, 2100L })
            {
                Touch(plot, MotionEventActions.Down, time, (600, 500));
                Touch(plot, MotionEventActions.Up, time + 20, (600, 500));
            }
            Assert.True(Near(view, _app.Run(() => camera.View)));
            Assert.True(Near(projection, _app.Run(() => camera.Projection)));
        }

        [Fact]
        public void SliceRangeSeekBar_CutsTheVolume()
        {
            var plot = ShotOnVolume();
            var peak = RecordPeak();
            var seekbar = _app.Run(() => Page.FindViewById<RangeSeekbar>(Resource.Id.volumeSeekbar));
            var before = Pixels(plot, Frame(plot), Red).Length;

            // The low thumb dragged from the first slice to five past the reflector's: less of its blob is left.
            var last = _app.Run(() => ConfigManager.GetMaxSliceIndex());
            var width = _app.Run(() => seekbar.Width);
            Touch(seekbar, MotionEventActions.Down, 0, (0, 10));
            Touch(seekbar, MotionEventActions.Move, 50, (width * (peak.Z + 5) / last, 10));
            Touch(seekbar, MotionEventActions.Up, 100, (width * (peak.Z + 5) / last, 10));

            Assert.Equal((int)peak.Z + 5, _app.Run(() => MainApplication.CurrentConfig.SliceStartIndex));
            Assert.InRange(Pixels(plot, Frame(plot), Red).Length, 1, before * 0.8);
        }

        [Fact]
        public void Threshold_DropsTheFainterVoxels()
        {
            var plot = ShotOnVolume();
            // Pixels not of the background (the first pixel's colour).
            int Shown(byte[] frame) => Enumerable.Range(0, frame.Length / 4).Count(i => frame[4 * i] != frame[0] || frame[4 * i + 1] != frame[1] || frame[4 * i + 2] != frame[2]);
            var before = Shown(Frame(plot));
            try
            {
                _app.Run(() => ViewConfig.FindViewById<NumericUpDown>(Resource.Id.widget_config_view_threshold).Value = 50);
                Assert.InRange(Shown(Frame(plot)), 1, before * 0.8);
            }
            finally
            {
                _app.Run(() => ViewConfig.FindViewById<NumericUpDown>(Resource.Id.widget_config_view_threshold).Value = 0);
            }
        }

        [Fact]
        public void BoundingBoxAndMiniCubeSwitches_ShowAndHideThem()
        {
            var plot = ShotOnVolume();
            _app.DeveloperMode(true);
            try
            {
                var blue = _app.Run(() => System.Drawing.Color.FromArgb(Main.GetColor(Resource.Color.cBlue)));
                // The mini cube's corner: the top left fifth of the view's height.
                int Corner(byte[] frame) => Enumerable.Range(0, frame.Length / 4).Count(i =>
                    i % plot.Width < plot.Height / 5 && i / plot.Width > plot.Height * 4 / 5 && frame[4 * i] + frame[4 * i + 1] + frame[4 * i + 2] > 0);
                void Switch(int id) => _app.Run(() => ViewConfig.FindViewById<View>(id).FindViewById<View>(Resource.Id.btnPlus).PerformClick());

                var frame = Frame(plot);
                Assert.NotEmpty(Pixels(plot, frame, blue, 10));

                Switch(Resource.Id.widget_config_view_bounding_box);
                frame = Frame(plot);
                Assert.Empty(Pixels(plot, frame, blue, 10));
                var corner = Corner(frame);

                Switch(Resource.Id.widget_config_view_mini_cube);
                Assert.True(Corner(Frame(plot)) > corner + 100);
            }
            finally
            {
                _app.DeveloperMode(false);
            }
        }

        [Fact]
        public void IsoSurfaceMode_RunsThePolygonizer_AndDrawsItsTriangles()
        {
            var plot = ShotOnVolume();
            var peak = RecordPeak();
            _app.DeveloperMode(true);
            try
            {
                var polygonizer = Field<ISORender>(plot, "_isoRender").Processor;
                // Lit surface pixels: the iso colour times a light of 0.3..1.
                var iso = _app.Run(() => System.Drawing.Color.FromArgb(Main.GetColor(Resource.Color.cIsoSurColor)));
                (int X, int Y)[] Lit(byte[] frame) => Enumerable.Range(0, frame.Length / 4).Where(i => frame[4 * i] > 40
                    && Math.Abs(frame[4 * i + 1] / (float)frame[4 * i] - iso.G / (float)iso.R) < 0.08
                    && Math.Abs(frame[4 * i + 2] / (float)frame[4 * i] - iso.B / (float)iso.R) < 0.08).Select(i => (i % plot.Width, i / plot.Width)).ToArray();

                _app.Run(() => ViewConfig.FindViewById<CollectionSelect>(Resource.Id.widget_config_view_type).SelectedKey = ((int)ConfigVolumeType.MarchingCubes).ToString());
                // The volume is rebuilt first (in MIP, then again for the surface).
                var frame = Frame(plot);
                for (var i = 0; i < 100 && Lit(frame).Length == 0; i++)
                    frame = Frame(plot);

                Assert.True(Triangles(plot, polygonizer) > 100);
                Assert.Empty(Pixels(plot, frame, Red));
                AssertShown(plot, frame, peak, Lit(frame));
            }
            finally
            {
                _app.DeveloperMode(false);
                _app.Run(() => MainApplication.Config3D.VolumeType = ConfigVolumeType.MIP);
            }
        }

        /// <summary>The polygonizer's vertex count (the first int of its indirect draw buffer), read on the view's GL thread.</summary>
        private static int Triangles(VolumeImage plot, Polygonizer polygonizer)
        {
            var count = 0;
            var done = new ManualResetEventSlim();
            plot.QueueEvent(() =>
            {
                GL.BindBuffer(BufferTarget.ShaderStorageBuffer, polygonizer.Model.IndirectBufferId);
                count = System.Runtime.InteropServices.Marshal.ReadInt32(GL.MapBufferRange(BufferTarget.ShaderStorageBuffer, IntPtr.Zero, (IntPtr)4, BufferAccessMask.MapReadBit));
                GL.UnmapBuffer(BufferTarget.ShaderStorageBuffer);
            }, done.Set);
            Assert.True(done.Wait(30000));
            return count / 3;
        }
    }
}
