/*
 * Normalizes the s_length vectors in place, in two dependent compute passes. The first pass runs
 * one invocation per vector over s_length. It reads the data buffer and writes one float per
 * vector into _stdBuffer, and its shader is given START_INDEX and a matching RANGE. The second
 * pass covers an m_length by s_length grid, reads _stdBuffer and writes back into the same data
 * buffer. The barrier between the passes is needed because the second pass reads what the first
 * one wrote. CalculateLimits sets both group shapes, and Init bakes them into the programs.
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
    public class NormalizationStage : Stage
    {
        /// <summary>
        /// Passed to the first shader, and RANGE below is s_length minus this value. For example,
        /// s_length 1024 gives a RANGE of 525.
        /// </summary>
        private const int START_INDEX = 499;

        private StorageBufferObject _stdBuffer;
        private ShaderProgram _program1;
        private ShaderProgram _program2;

        private int _p1ProcessingWorkGroupSize;
        private int _p1ProcessingWorkGroupCount;
        private Vector2 _p2ProcessingWorkGroupSize;
        private Vector2 _p2ProcessingWorkGroupCount;

        public NormalizationStage(Context context, MatrixReconstructor renderer)
            : base(context, renderer)
        {
        }

        public override void Init()
        {
            base.Init();

            _stdBuffer?.Dispose();
            // Holds one float per vector. The first pass fills it and the second pass consumes it.
            _stdBuffer = StorageBufferObject.CreateEmpty(s_length * sizeof(float), BufferUsage.DynamicCopy);

            var csb1 = $"#define VECTOR_LENGTH {m_length}\n";
            csb1 += $"#define START_INDEX {START_INDEX}\n";
            csb1 += $"#define RANGE {s_length - START_INDEX}\n";
            csb1 += ShaderSource("saft/matrix/normalization1.comp");
            _program1?.Dispose();
            _program1 = ShaderProgram.Create(csb1, _p1ProcessingWorkGroupSize);

            var csb2 = $"#define VECTOR_LENGTH {m_length}\n";
            csb2 += ShaderSource("saft/matrix/normalization2.comp");
            _program2?.Dispose();
            _program2 = ShaderProgram.Create(csb2, _p2ProcessingWorkGroupSize);
        }

        public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
        {
            // Only buffers[0] is used. An empty array makes the call do nothing.
            if (buffers.Length < 1)
            {
                return;
            }

            _program1.Enable();
            buffers[0].EnableBinding(0);
            _stdBuffer.EnableBinding(1);
            GL.DispatchCompute(_p1ProcessingWorkGroupCount, 1, 1);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            _program2.Enable();
            // The bindings swap here: the scratch buffer becomes input 0 and the data buffer
            // becomes output 1, so the data is overwritten in place.
            _stdBuffer.EnableBinding(0);
            buffers[0].EnableBinding(1);
            GL.DispatchCompute((int)_p2ProcessingWorkGroupCount.X, (int)_p2ProcessingWorkGroupCount.Y, 1);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
        }

        public override void Dispose()
        {
            _stdBuffer?.Dispose();
            _program1?.Dispose();
            _program2?.Dispose();
        }

        protected override void CalculateLimits()
        {
            var dividers1 = MathHelper.FindNumberDividers(m_length);
            var dividers2 = MathHelper.FindNumberDividers(s_length);

            // The 1D size is chosen from the divisors of s_length, with 32 passed as an extra
            // argument. The count is s_length divided by that size, for example 1024 / 32 = 32
            // groups.
            var size1 = FindWorkGroupSize1D(dividers2, 32);
            _p1ProcessingWorkGroupSize = size1;
            _p1ProcessingWorkGroupCount = s_length / size1;

            var size2 = FindWorkGroupSize2D(dividers1, dividers2);
            _p2ProcessingWorkGroupSize.X = size2.X;
            _p2ProcessingWorkGroupSize.Y = size2.Y;

            _p2ProcessingWorkGroupCount.X = m_length / size2.X;
            _p2ProcessingWorkGroupCount.Y = s_length / size2.Y;
        }
    }
}
