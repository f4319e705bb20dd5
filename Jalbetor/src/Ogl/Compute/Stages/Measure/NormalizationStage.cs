/*
 * Normalises measure data in two dispatches. The first program runs as a single work group of 28
 * invocations and writes 28 four-byte values into a small buffer. The second program reads those
 * values and rewrites the data buffer over a 4096 x 28 grid. Bindings swap between the two
 * programs: the data is bound at 0 for the first and at 1 for the second. CalculateLimits runs
 * inside base.Init, before the second program is built with its size.
 */
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Compute.Stages.Measure
{
    public class NormalizationStage : Stage
    {
        private const int START_INDEX = 499;
        
        private StorageBufferObject _stdBuffer;
        private ShaderProgram _program1, _program2;
        private Vector2 _processingWorkGroupSize;
        private Vector2 _processingWorkGroupCount;

        public NormalizationStage(Context context, MeasureReconstructor renderer) : base(context, renderer)
        {
        }
        
        public override void Init()
        {
            base.Init();
            
            _stdBuffer?.Dispose();
            // 7 * 4 * 4 = 112 bytes, 28 four-byte values, one for each invocation of the first
            // program.
            _stdBuffer = StorageBufferObject.CreateEmpty(7 * 4 * 4, BufferUsage.DynamicCopy);

            string localVectorDefine = $"#define VECTOR_LENGTH {4096}\n";
            localVectorDefine += $"#define START_INDEX {START_INDEX}\n";
            localVectorDefine += $"#define RANGE {525}\n";
            localVectorDefine += ShaderSource("saft/matrix/normalization1.comp");

            _program1?.Dispose();
            // The local size is 28x1x1 and Process dispatches one group, so exactly 28 invocations
            // run.
            _program1 = ShaderProgram.Create(localVectorDefine, 28, 1, 1);

            string localVectorDefine2 = $"#define VECTOR_LENGTH {4096}\n";
            localVectorDefine2 += ShaderSource("saft/matrix/normalization2.comp");

            _program2?.Dispose();
            // _processingWorkGroupSize is already set at this point because base.Init called
            // CalculateLimits.
            _program2 = ShaderProgram.Create(localVectorDefine2, _processingWorkGroupSize);
        }

        public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
        {
            // With no buffer passed, the stage does nothing.
            if (buffers.Length < 1)
                return;
            
            _program1.Enable();
            buffers[0].EnableBinding(0);
            _stdBuffer.EnableBinding(1);
            GL.DispatchCompute(1, 1, 1);
            // The barrier lets the second program read values the first just wrote.
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
            
            _program2.Enable();
            _stdBuffer.EnableBinding(0);
            buffers[0].EnableBinding(1);
            GL.DispatchCompute((int)_processingWorkGroupCount.X, (int)_processingWorkGroupCount.Y, 1);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
        }

        public override void Dispose()
        {
            _stdBuffer?.Dispose();
            _program1?.Dispose();
            _program2?.Dispose();
        }

        /// <summary>
        /// Example: if FindWorkGroupSize2D returned (64, 4), the counts would be 4096 / 64 = 64 and
        /// 28 / 4 = 7.
        /// </summary>
        protected override void CalculateLimits()
        {
            var xDividers = CoreLibrary.Utils.MathHelper.FindNumberDividers(4096);
            var yDividers = CoreLibrary.Utils.MathHelper.FindNumberDividers(28);

            var toUpdate = FindWorkGroupSize2D(xDividers, yDividers);
            
            _processingWorkGroupSize.X = toUpdate.X;
            _processingWorkGroupSize.Y = toUpdate.Y;

            _processingWorkGroupCount.X = 4096 / toUpdate.X;
            _processingWorkGroupCount.Y = 28 / toUpdate.Y;
        }
    }
}
