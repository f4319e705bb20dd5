/*
 * Runs the reconstruction pass that turns the prepared vectors in buffers[0] into an image volume
 * in buffers[1], with one dispatch layer per slice. Init uploads the sensor coordinate table and a
 * per-vector integer table once. It also bakes the image size, vector sizes and output constants
 * into the shader. Process sets per-frame uniforms from the config and dispatches. The image grid
 * comes from the static SaftConfig.ImageWidth and ImageHeight, which both CalculateLimits and Init
 * read, so the two see the same grid.
 */
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK;
using OpenTK.Graphics.ES31;
using BufferUsage = OpenTK.Graphics.ES31.BufferUsage;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Ogl.Compute.Stages.Matrix
{
    public class SaftStage : Stage
    {
        private ShaderProgram _program;
        private StorageBufferObject _coordBuffer;
        private StorageBufferObject _crackBuffer;

        private Vector2 _processingWorkGroupSize;
        private Vector2 _processingWorkGroupCount;

        public SaftStage(Context context, MatrixReconstructor renderer)
            : base(context, renderer)
        {
        }

        public override void Init()
        {
            base.Init();

            var width = SaftConfig.ImageWidth;
            var height = SaftConfig.ImageHeight;

            _coordBuffer?.Dispose();
            // Sized for 64 floats. Its content comes from
            // SaftMath.CalculateMatrixSensorCoordinates and is bound at slot 1.
            _coordBuffer = StorageBufferObject.CreateEmpty(64 * sizeof(float), BufferUsage.StaticDraw);
            _coordBuffer.Update(SaftMath.CalculateMatrixSensorCoordinates());

            _crackBuffer?.Dispose();
            // Holds s_length ints, one per vector. It is filled from SaftMath.CreateCrackBase and
            // bound at slot 2.
            _crackBuffer = StorageBufferObject.CreateEmpty(s_length * sizeof(int), BufferUsage.StaticDraw);
            _crackBuffer.Update(SaftMath.CreateCrackBase());

            var commandSB = $"#define VECTOR_LENGTH {m_length}\n";
            commandSB += $"#define VECTOR_COUNT {s_length}\n";
            commandSB += $"#define DATA_WIDTH {width}\n";
            commandSB += $"#define DATA_LENGTH {width * height}\n";
            commandSB += $"#define SENSORS_COUNT {SaftConfig.MATRIX_SENSOR_COUNT}\n";
            // FormatNumber renders these constants as shader literals, here with 2 and 1 decimal
            // places.
            commandSB += $"#define OUTPUT_FACTOR {MathHelper.FormatNumber(4.24f, 2)}\n";
            commandSB += $"#define OUTPUT_SCALE {MathHelper.FormatNumber(256.0, 1)}\n";
            commandSB += ShaderSource("saft/matrix/saft.comp");

            _program?.Dispose();
            _program = ShaderProgram.Create(commandSB, _processingWorkGroupSize);
        }

        public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
        {
            // Needs the input at index 0 and the output volume at index 1. With fewer buffers,
            // nothing is dispatched.
            if (buffers.Length < 2)
            {
                return;
            }

            var slices = config.MatrixSliceCount;

            _program.Enable();
            // The shader receives the reciprocal, so a resolution Y of 0.5 becomes 2.
            _program.SetUniform("u_resolution", 1f / config.SaftResolution.Y);
            _program.SetUniform("u_recStep", config.MatrixReconstructStep);
            _program.SetUniform("u_posX", config.SaftArea.Left);
            // Centres the slices around zero. For example, 5 slices with step 2 give 2 * (4 / 2) =
            // 4. The 2f divisor keeps the half step for even counts, so 4 slices give 1.5 steps.
            _program.SetUniform("u_posZ", config.MatrixReconstructStep * ((slices - 1) / 2f));
            // The flag is sent as an int uniform, either 0 or 1.
            _program.SetUniform("u_crackDetection", config.CrackDetection ? 1 : 0);
            _program.SetUniform("u_freqSpeed", 1000f / config.Speed);
            _program.SetUniform("u_delay", (float)config.Delay);

            buffers[0].EnableBinding(0);
            _coordBuffer.EnableBinding(1);
            _crackBuffer.EnableBinding(2);
            buffers[1].EnableBinding(3);
            // The Z count equals the slice count, so each work-group layer handles one slice of
            // the image grid.
            GL.DispatchCompute((int)_processingWorkGroupCount.X, (int)_processingWorkGroupCount.Y, slices);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
        }

        public override void Dispose()
        {
            _program?.Dispose();
            _coordBuffer?.Dispose();
            _crackBuffer?.Dispose();
        }

        protected override void CalculateLimits()
        {
            var width = SaftConfig.ImageWidth;
            var height = SaftConfig.ImageHeight;

            var dividers1 = MathHelper.FindNumberDividers(width);
            var dividers2 = MathHelper.FindNumberDividers(height);
            var size = FindWorkGroupSize2D(dividers1, dividers2, 16, 2);

            _processingWorkGroupSize.X = size.X;
            _processingWorkGroupSize.Y = size.Y;
            _processingWorkGroupCount.X = width / size.X;
            _processingWorkGroupCount.Y = height / size.Y;
        }
    }
}
