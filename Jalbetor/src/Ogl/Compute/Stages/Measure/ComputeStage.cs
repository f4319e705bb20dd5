/*
 * Derives a measurement from the vectors in buffers[0] through three compute passes chained by
 * private buffers, and writes the final result into buffers[1]. The first pass covers the
 * SAFT_ARRAY_LENGTH samples along X and seven rows along Y, writing into _sBuffer. The second pass
 * is a single group of seven invocations that reads _sBuffer and writes seven ints into _nBuffer.
 * The third pass, one invocation, turns those ints into the output. Each pass reads what the
 * previous one wrote, so the order of the passes and the barriers between them must stay as they
 * are.
 */
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK.Graphics.ES31;
using System.Linq;
using BufferUsage = OpenTK.Graphics.ES31.BufferUsage;

namespace Jalbetor.Ogl.Compute.Stages.Measure
{
    public class ComputeStage : Stage
    {
        private StorageBufferObject _sBuffer;
        private StorageBufferObject _nBuffer;

        private ShaderProgram _program1;
        private ShaderProgram _program2;
        private ShaderProgram _program3;

        private int _sampleProcessingWorkGroupSize;
        private int _sampleProcessingWorkGroupCount;

        /// <summary>
        /// Running totals of the per-row counts, emitted into the first shader as the c_ns array.
        /// </summary>
        private readonly int[] _ascanCountPerIteration;

        public ComputeStage(Context context, MeasureReconstructor renderer)
            : base(context, renderer)
        {
            _ascanCountPerIteration = new int[7];
            _ascanCountPerIteration[0] = 0;
            for (var i = 1; i < _ascanCountPerIteration.Length; i++)
            {
                // Row i adds SAFT_SENSOR_COUNT minus i. With 8 sensors the table is 0, 7, 13, 18,
                // 22, 25, 27.
                _ascanCountPerIteration[i] = _ascanCountPerIteration[i - 1] + SAFT_SENSOR_COUNT - i;
            }
        }

        public override void Init()
        {
            base.Init();

            _sBuffer?.Dispose();
            // Sized at 28 bytes per sample of SAFT_ARRAY_LENGTH.
            _sBuffer = StorageBufferObject.CreateEmpty(SAFT_ARRAY_LENGTH * 28, BufferUsage.DynamicCopy);

            _nBuffer?.Dispose();
            // Seven ints, matching the seven invocations of the second program and the seven table
            // rows.
            _nBuffer = StorageBufferObject.CreateEmpty(7 * sizeof(int), BufferUsage.DynamicCopy);

            var commandSB = $"#define VECTOR_LENGTH {SAFT_ARRAY_LENGTH}\n";
            commandSB += $"#define SENSOR_COUNT {SAFT_SENSOR_COUNT}\n";
            // The table is written as a GLSL array initializer, for example int c_ns[7] = int[](0,
            // 7, 13, 18, 22, 25, 27);.
            commandSB += $"int c_ns[{_ascanCountPerIteration.Length}] = int[]({string.Join(", ", _ascanCountPerIteration)});\n";
            commandSB += ShaderSource("saft/array/sw_limit0.comp");

            _program1?.Dispose();
            _program1 = ShaderProgram.Create(commandSB, _sampleProcessingWorkGroupSize);

            var sb = $"#define VECTOR_LENGTH {SAFT_ARRAY_LENGTH}\n";
            sb += ShaderSource("saft/array/measure1.comp");

            _program2?.Dispose();
            // Group size 7, dispatched as a single group, so each of the seven rows gets one
            // invocation.
            _program2 = ShaderProgram.Create(sb, 7);

            var sb2 = $"#define SENSOR_COUNT {SAFT_SENSOR_COUNT}\n";
            sb2 += $"#define SENSOR_STEP {MathHelper.FormatNumber(25.0, 1)}\n";
            sb2 += $"#define VELOCITY_MIN {MathHelper.FormatNumber(1.0, 1)}\n";
            sb2 += $"#define VELOCITY_MAX {MathHelper.FormatNumber(9.999f, 1)}\n";
            sb2 += ShaderSource("saft/array/measure2.comp");

            _program3?.Dispose();
            // A single-invocation program, dispatched as one group in Process.
            _program3 = ShaderProgram.Create(sb2, 1);
        }

        public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
        {
            // The input is buffers[0] and the result goes to buffers[1]. With fewer buffers, no
            // pass runs.
            if (buffers.Length < 2)
            {
                return;
            }

            _program1.Enable();
            buffers[0].EnableBinding(0);
            _sBuffer.EnableBinding(1);
            // A Y count of 7 gives one row of groups per table entry.
            GL.DispatchCompute(_sampleProcessingWorkGroupCount, 7, 1);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            _program2.Enable();
            _sBuffer.EnableBinding(0);
            _nBuffer.EnableBinding(1);
            GL.DispatchCompute(1, 1, 1);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            _program3.Enable();
            _nBuffer.EnableBinding(0);
            // Only this final pass touches the caller's second buffer.
            buffers[1].EnableBinding(1);
            GL.DispatchCompute(1, 1, 1);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
        }

        public override void Dispose()
        {
            _sBuffer?.Dispose();
            _nBuffer?.Dispose();
            _program1?.Dispose();
            _program2?.Dispose();
            _program3?.Dispose();
        }

        protected override void CalculateLimits()
        {
            var dividers = MathHelper.FindNumberDividers(SAFT_ARRAY_LENGTH);
            var size = FindWorkGroupSize1D(dividers);
            _sampleProcessingWorkGroupSize = size;
            // For example, 2048 samples with size 64 gives 32 groups along X.
            _sampleProcessingWorkGroupCount = SAFT_ARRAY_LENGTH / size;
        }
    }
}
