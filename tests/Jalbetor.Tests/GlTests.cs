/*
 * Runs the GL compute reconstructors on echoes computed for a single reflector, then checks where
 * the brightest pixel lands against the reflector's known position. Each GL test opens its own
 * EglContext, sized to the image, in a using so it is disposed when the test ends. The
 * volume-store test passes the array reconstructor's GPU output buffer straight in, with no copy.
 * The polygonizer test builds a Gaussian volume and reads the generated mesh back through Read.
 * The last test drives the running app: it fires a shot on emulated data and matches the rendered
 * frame's pixels of the peak colour to the peak cell's position.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Android.Opengl;
using Device;
using Jalbetor.Classes;
using Jalbetor.Ogl.Compute;
using Jalbetor.Ogl.Compute.Reconstructors;
using Jalbetor.Ogl.Textures;
using OpenTK;
using OpenTK.Graphics.ES31;
using Xunit;
using Application = Android.App.Application;

namespace Jalbetor.Tests
{
    /// <summary>
    /// The GL jobs on Mesa headless, through the reconstructors, the volume store and the
    /// polygonizer as the views run them, on data of the unit stand-in's simulated reflector
    /// (its defaults: a point 400 mm deep in a 2600 m/s material), with the array moved SHIFT mm
    /// along its rows, so that the point lies -SHIFT mm from the array centre; and what the B-scan view draws of the
    /// store, from the start (the volume view's drawing is in VolumeTests).
    /// </summary>
    [Collection("App")]
    public class GlTests
    {
        private const int FREQUENCY = 50;
        private const float PERIODS = 1f;
        /// <summary>
        /// Every element is moved by SHIFT, so the reflector shows at Reflector.X - SHIFT, which is
        /// Reflector.X + 100 mm.
        /// </summary>
        private const float SHIFT = -100f;

        /// <summary>
        /// xUnit builds a new instance for each test, so the MatrixQuality change in one test does
        /// not reach the others.
        /// </summary>
        private readonly SaftConfig _config = new SaftConfig();
        private readonly AppFixture _app;

        public GlTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Only X changes: an element at (12, 0) becomes (-88, 0).
        /// </summary>
        private static (float X, float Y) Moved((float X, float Y) element) => (element.X + SHIFT, element.Y);

        // Pair (k, s), k < s, k-major: quadro column k fires, column s receives.
        private static float[] ArrayShot(bool speed)
        {
            var samples = new short[SaftConfig.ARRAY_DATA_SIZE];
            // The pair counter sets each trace's offset; with four columns the pairs
            // (0,1),(0,2),(0,3),(1,2),(1,3),(2,3) take slots 0 to 5.
            var pair = 0;
            for (var k = 0; k < SaftConfig.SENSOR_COUNT_X - 1; k++)
                for (var s = k + 1; s < SaftConfig.SENSOR_COUNT_X; s++, pair++)
                    Reflector.Fill(samples, pair * SaftConfig.VECTOR_LENGTH, 1, Moved(Reflector.Column(k)), Moved(Reflector.Column(s)),
                        SaftConfig.VECTOR_LENGTH, FREQUENCY, PERIODS, speed);
            return samples.Select(v => (float)v).ToArray();
        }

        // Signal tx * 32 + rx of the 8x4 matrix.
        private static float[] MatrixShot()
        {
            var samples = new short[SaftConfig.MATRIX_DATA_SIZE];
            // Every ordered pair is filled, including tx == rx; for example, tx 2 and rx 5 start
            // at 69 * VECTOR_LENGTH.
            for (var tx = 0; tx < SaftConfig.SENSOR_COUNT; tx++)
                for (var rx = 0; rx < SaftConfig.SENSOR_COUNT; rx++)
                    Reflector.Fill(samples, (tx * SaftConfig.SENSOR_COUNT + rx) * SaftConfig.VECTOR_LENGTH, 1,
                        Moved(Reflector.Element(tx)), Moved(Reflector.Element(rx)), SaftConfig.VECTOR_LENGTH, FREQUENCY, PERIODS);
            return samples.Select(v => (float)v).ToArray();
        }

        // Position in mm (lateral, depth) of an image's brightest pixel.
        private (float X, float Depth) Peak(float[] image)
        {
            // IndexOf returns the first maximum in the row-major image; with width 100, index 1234
            // is column 34, row 12.
            var index = Array.IndexOf(image, image.Max());
            // One scale from SaftResolution.Y serves both axes; depth is counted from 0, and
            // lateral is offset by SaftArea.Left.
            var mmPerPixel = 1f / _config.SaftResolution.Y;
            return (_config.SaftArea.Left + index % SaftConfig.ImageWidth * mmPerPixel, index / SaftConfig.ImageWidth * mmPerPixel);
        }

        private static EglContext Gl() => new EglContext(SaftConfig.ImageWidth, SaftConfig.ImageHeight);

        [Fact]
        public void MeasurePipelineReturnsTheMaterialSpeed()
        {
            using var gl = Gl();
            // The call order is Init, LoadData, Reconstruct, then Read; this is the only test that
            // passes true to ArrayShot.
            var measure = new MeasureReconstructor(Application.Context);
            measure.Init();
            measure.LoadData(ArrayShot(true));
            measure.Reconstruct(_config);

            var result = measure.Read();

            // Speed must be within 3 % of Reflector.Velocity, and delay within 3 units of
            // Reflector.Delay.
            Assert.InRange(result.Speed, Reflector.Velocity * 0.97f, Reflector.Velocity * 1.03f);
            Assert.InRange(result.Delay, Reflector.Delay - 3, Reflector.Delay + 3);
        }

        [Fact]
        public void ArrayBscanPeaksAtTheReflector()
        {
            using var gl = Gl();
            var array = new ArrayReconstructor(Application.Context);
            array.Init();
            array.LoadData(ArrayShot(false));
            array.Reconstruct(_config);

            var (x, depth) = Peak(array.ReadData());

            Assert.InRange(x, Reflector.X - SHIFT - 10, Reflector.X - SHIFT + 10);
            Assert.InRange(depth, Reflector.Depth - 10, Reflector.Depth + 10);
        }

        [Fact]
        public void MatrixSliceShowsTheReflector()
        {
            using var gl = Gl();
            // This is set before Reconstruct, which reads the mode from _config.
            _config.MatrixQuality = ConfigMatrixQualityMode.Single;
            var matrix = new MatrixReconstructor(Application.Context);
            matrix.Init();
            matrix.LoadData(MatrixShot());
            matrix.Reconstruct(_config);

            // Only one slice's worth of values, ImageWidth * ImageHeight, is read back.
            var (x, depth) = Peak(matrix.ReadData(SaftConfig.ImageWidth * SaftConfig.ImageHeight));

            Assert.InRange(x, Reflector.X - SHIFT - 10, Reflector.X - SHIFT + 10);
            Assert.InRange(depth, Reflector.Depth - 10, Reflector.Depth + 10);
        }

        [Fact]
        public void VolumeStoreSlicesReturnWhatWasAdded()
        {
            using var gl = Gl();
            var array = new ArrayReconstructor(Application.Context);
            array.Init();
            array.LoadData(ArrayShot(false));
            array.Reconstruct(_config);
            var image = array.ReadData();
            var store = new VolumeStore2D(Application.Context);
            store.Init();

            // The reconstructor's output buffer goes in at slice index 0, which ProcessBSlice(0)
            // reads back below.
            store.AddData(array.OutputBuffer, 0, 0, false);

            Assert.Equal(image, store.ProcessBSlice(0).ReadFloats());
            // image.Length / ImageWidth is the image height, so row is its middle row.
            var row = image.Length / SaftConfig.ImageWidth / 2;
            var cut = store.ProcessCSlice(row).ReadFloats();
            // Only the first ImageWidth values of the C-slice are compared with that image row.
            Assert.Equal(image.Skip(row * SaftConfig.ImageWidth).Take(SaftConfig.ImageWidth), cut.Take(SaftConfig.ImageWidth));
        }

        [Fact]
        public void PolygonizerWrapsABrightBlob()
        {
            using var gl = Gl();
            const int size = 32;
            const float sigma = 5f;
            var voxels = new float[size * size * size];
            for (var i = 0; i < voxels.Length; i++)
            {
                // x varies fastest; index 0 maps to (-16, -16, -16), and index 16 * (1 + 32 +
                // 1024) maps to the centre (0, 0, 0).
                var (x, y, z) = (i % size - 16, i / size % size - 16, i / size / size - 16);
                // The blob peaks at 1 in the centre and falls off as a Gaussian of width sigma.
                voxels[i] = (float)Math.Exp(-(x * x + y * y + z * z) / (2 * sigma * sigma));
            }
            var volume = StorageTexture3D.CreateFromPixels(size, size, size, voxels);
            var polygonizer = new Polygonizer(Application.Context);
            polygonizer.Init();
            polygonizer.CreateModel(new Vector3(size), new Vector3(size - 1));

            // Level 50 % at gain 0 dB: the surface where the blob falls to half.
            polygonizer.Process(volume, new VolumeConfig { VolumeLevel = 50 }, new SaftConfig { ColorGain = 0 });

            // The first integer of the indirect buffer is the vertex count; each vertex spans six
            // floats, and its position is the first three.
            var count = (int)Read(polygonizer.Model.IndirectBufferId, 1, true)[0];
            var vertices = Read(polygonizer.Model.BufferId, count * 6);
            // A count divisible by 3 means whole triangles, and more than 100 vertices rules out a
            // trivial mesh.
            Assert.True(count > 100 && count % 3 == 0);
            // exp(-r² / 2σ²) = 0.5 gives r = σ√(2 ln 2), about 5.89 for sigma 5; each vertex may
            // miss this by at most 0.3.
            var radius = sigma * Math.Sqrt(2 * Math.Log(2));
            var centre = new Vector3(0.5f, -0.5f, 0.5f);
            for (var v = 0; v < count; v++)
            {
                var position = new Vector3(vertices[6 * v], vertices[6 * v + 1], vertices[6 * v + 2]);
                Assert.InRange((position - centre).Length, radius - 0.3, radius + 0.3);
            }
        }

        [Fact]
        public void BscanImageDrawsTheStoreSliceWhereItHasTheReflector()
        {
            // The settings are written on the app thread, and Relaunch makes the app start with
            // them.
            _app.Run(() =>
            {
                Utils.AppSettings.LicenseType = Utils.LicenseType.SW1;
                Utils.AppSettings.Mode = ModeOption.Bscan;
                MainApplication.ConfigUI.EmulateData = true;
                MainApplication.CurrentBscan.Config.ProjectionType = ConfigProjectionView.BScan;
            });
            _app.Relaunch();
            var page = _app.Run(() => _app.Main.PageContent.GetContent(PageContentType.Bscan));
            var plot = _app.BscanPlot;
            var shot = _app.Run(() => page.FindViewById<Android.Views.View>(Resource.Id.shotBtn));
            // Waits up to 60 s until the shot button can be used.
            _app.WaitFor(() => _app.CanShoot(shot), 60000);
            // The previous data reference is kept, so a new array after the click is recognised by
            // reference.
            var old = _app.Run(() => plot.Data);
            _app.Run(() => shot.PerformClick());
            _app.WaitFor(() => plot.Data != null && plot.Data != old, 60000);

            // The slice's brightest cell, where the view's data rectangle puts it (row 0 at the top).
            var (data, columns, area, image) = _app.Run(() => (plot.Data, plot.DataSize.Width, plot.Surface.Rect, plot.Surface));
            var peak = Array.IndexOf(data, data.Max());
            // The cell's column centre (+0.5) is placed in area.Left..Right and scaled to the
            // surface width in pixels.
            var x = (peak % columns + 0.5f - area.Left) / (area.Right - area.Left) * image.Width;
            // The row is flipped because the frame's rows run bottom first while the data's row 0
            // is at the top.
            var y = image.Height - (peak / columns + 0.5f - area.Top) / (area.Bottom - area.Top) * image.Height;

            // One frame drawn and read back on the view's GL thread (rows bottom first).
            _app.Run(() => image.Render());
            // The frame holds four bytes per pixel, R, G, B and a fourth that is skipped.
            var pixels = AppFixture.Frame(image);
            // The pixels of the peak's colour: table(clamp(value * gain, 0, 1)).
            var colour = CoreLibrary.Classes.Spectrum.MakeColorSpectrum(256, SaftConfig.COLOR_TABLE)
                .GetColor(data.Max() * CoreLibrary.Utils.MathHelper.GetCalculatedGain(_app.Run(() => MainApplication.CurrentConfig.ColorGain)));
            // A pixel counts as the peak colour when its summed R, G and B differences are below
            // 12.
            var peaks = Enumerable.Range(0, pixels.Length / 4)
                .Where(i => Math.Abs(pixels[4 * i] - colour.R) + Math.Abs(pixels[4 * i + 1] - colour.G) + Math.Abs(pixels[4 * i + 2] - colour.B) < 12)
                .Select(i => (X: i % image.Width, Y: i / image.Width)).ToArray();
            // The computed peak position must fall inside the bounding box of the matching pixels.
            Assert.InRange(x, peaks.Min(p => p.X), peaks.Max(p => p.X));
            Assert.InRange(y, peaks.Min(p => p.Y), peaks.Max(p => p.Y));
            // Every matching pixel must lie within 80 pixels of that position, so a stray patch
            // elsewhere fails the test.
            Assert.All(peaks, p => Assert.InRange(Math.Sqrt((p.X - x) * (p.X - x) + (p.Y - y) * (p.Y - y)), 0, 80));
        }

        // Maps a GL buffer of 32-bit floats, or of integers.
        private static float[] Read(int buffer, int count, bool integers = false)
        {
            GL.BindBuffer(BufferTarget.ShaderStorageBuffer, buffer);
            // count * 4 bytes are mapped, which is four bytes per value in either mode.
            var pointer = GL.MapBufferRange(BufferTarget.ShaderStorageBuffer, IntPtr.Zero, (IntPtr)(count * 4), BufferAccessMask.MapReadBit);
            var result = new float[count];
            if (integers)
                for (var i = 0; i < count; i++)
                    result[i] = Marshal.ReadInt32(pointer, 4 * i);
            else
                Marshal.Copy(pointer, result, 0, count);
            // The buffer is unmapped only after copying, because the pointer stops being valid
            // once it is unmapped.
            GL.UnmapBuffer(BufferTarget.ShaderStorageBuffer);
            return result;
        }
    }
}
