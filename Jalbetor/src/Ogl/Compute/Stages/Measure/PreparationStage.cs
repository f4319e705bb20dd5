/*
 * Prepares raw measure data in two GPU dispatches. The first program runs 28 invocations in a
 * single group, reads the data at binding 0 and writes 28 four-byte values into _sumBuffer. The
 * second program binds _sumBuffer at 0 and the data at 1, then rewrites the data over a 4096 x 28
 * grid. Its group size comes from CalculateLimits, which base.Init runs before the program is
 * compiled.
 */
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Compute.Stages.Measure
{
    public class PreparationStage : Stage
    {
        private StorageBufferObject _sumBuffer;
        private ShaderProgram _program1, _program2;
        private Vector2 _processingWorkGroupSize;
        private Vector2 _processingWorkGroupCount;

        public PreparationStage(Context context, MeasureReconstructor renderer) : base(context, renderer)
        {
        }
        
        public override void Init()
        {
            base.Init();
            
            _sumBuffer?.Dispose();
            // 112 bytes, one 4-byte value for each of the 28 invocations of the first program.
            _sumBuffer = StorageBufferObject.CreateEmpty(7 * 4 * 4, BufferUsage.DynamicCopy);

            string localVectorDefine = $"#define VECTOR_LENGTH {4096}\n";
            localVectorDefine += $"#define RANGE {1024}\n";
            localVectorDefine += ShaderSource("saft/matrix/preparation1.comp");

            _program1?.Dispose();
            // A single 28x1x1 group, matching the one-group dispatch in Process.
            _program1 = ShaderProgram.Create(localVectorDefine, 28, 1, 1);

            string localVectorDefine2 = $"#define VECTOR_LENGTH {4096}\n";
            // Only the second program receives INPUT_LEVEL; RANGE is given only to the first.
            localVectorDefine2 += $"#define INPUT_LEVEL {2047}\n";
            localVectorDefine2 += ShaderSource("saft/matrix/preparation2.comp");

            _program2?.Dispose();
            _program2 = ShaderProgram.Create(localVectorDefine2, _processingWorkGroupSize);
        }

        public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
        {
            // Does nothing when no buffer is supplied.
            if (buffers.Length < 1)
                return;
            
            _program1.Enable();
            buffers[0].EnableBinding(0);
            _sumBuffer.EnableBinding(1);
            GL.DispatchCompute(1, 1, 1);
            // Makes _sumBuffer writes visible before the second program reads them.
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
            
            _program2.Enable();
            _sumBuffer.EnableBinding(0);
            buffers[0].EnableBinding(1);
            GL.DispatchCompute((int)_processingWorkGroupCount.X, (int)_processingWorkGroupCount.Y, 1);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
        }

        public override void Dispose()
        {
            _sumBuffer?.Dispose();
            _program1?.Dispose();
            _program2?.Dispose();
        }

        /// <summary>
        /// Example: a group size of (128, 2) gives counts of 4096 / 128 = 32 and 28 / 2 = 14.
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
