/*
 * Runs one compute pass that filters each of the s_length vectors of m_length values from the
 * first bound buffer into the second. The filter uses a table taken from the config, which is
 * uploaded again on every call. Init creates the table buffer and compiles the shader.
 * CalculateLimits fills the group size and count that Init and Process read, so those fields must
 * hold their values before Init compiles.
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
    public class FiltrationStage : Stage
    {
        private StorageBufferObject _gptfBuffer;
        private ShaderProgram _program;

        private Vector2 _processingWorkGroupSize;
        private Vector2 _processingWorkGroupCount;

        public FiltrationStage(Context context, MatrixReconstructor renderer)
            : base(context, renderer)
        {
        }

        public override void Init()
        {
            base.Init();

            _gptfBuffer?.Dispose();
            // Fixed at 256 floats. Process copies config.GaussTransferData into it on every call.
            _gptfBuffer = StorageBufferObject.CreateEmpty(256 * sizeof(float), BufferUsage.DynamicCopy);

            // The constants go in as #define lines ahead of the shader text, so a change to
            // m_length takes effect only after Init runs again.
            var sb = $"#define VECTOR_LENGTH {m_length}\n";
            sb += $"#define FILTER_LENGTH {128}\n";
            sb += $"#define FILTER_SHIFT {-62}\n";
            sb += ShaderSource("saft/matrix/gauss.comp");

            _program?.Dispose();
            _program = ShaderProgram.Create(sb, _processingWorkGroupSize);
        }

        public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
        {
            // With fewer than two buffers nothing is dispatched, and the output buffer keeps
            // whatever it held before.
            if (buffers.Length < 2)
            {
                return;
            }

            _gptfBuffer.Update(config.GaussTransferData);

            _program.Enable();
            buffers[0].EnableBinding(0);
            _gptfBuffer.EnableBinding(1);
            buffers[1].EnableBinding(2);
            // Group counts come from integer division. For example, m_length 1024 with size.X 16
            // gives 64 groups along X.
            GL.DispatchCompute((int)_processingWorkGroupCount.X, (int)_processingWorkGroupCount.Y, 1);
            // Makes the shader's writes to buffers[1] visible to later storage reads by the next
            // pass or stage.
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
        }

        public override void Dispose()
        {
            _gptfBuffer?.Dispose();
            _program?.Dispose();
        }

        protected override void CalculateLimits()
        {
            var dividers1 = MathHelper.FindNumberDividers(m_length);
            var dividers2 = MathHelper.FindNumberDividers(s_length);
            var size = FindWorkGroupSize2D(dividers1, dividers2);

            _processingWorkGroupSize.X = size.X;
            _processingWorkGroupSize.Y = size.Y;

            _processingWorkGroupCount.X = m_length / size.X;
            _processingWorkGroupCount.Y = s_length / size.Y;
        }
    }
}
