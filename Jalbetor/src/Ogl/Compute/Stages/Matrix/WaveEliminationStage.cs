/*
 * Runs a seven-pass GPU compute pipeline over the stage's first input buffer, using OpenGL ES 3.1
 * compute shaders. Init uploads two lookup tables from SaftMath.CreateMatrixBase, allocates the
 * intermediate storage buffers and compiles each shader with a generated #define header. Process
 * binds buffers to numbered slots and dispatches programs 1 to 7 in order, passing data between
 * passes through the shared intermediate buffers; memory barriers separate the dependent passes.
 * CalculateLimits supplies each program's local work group size and group counts, and Init reads
 * those sizes, so they must be set before Init compiles the programs.
 */
using System;
using System.Text;
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK;
using OpenTK.Graphics.ES31;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Ogl.Compute.Stages.Matrix
{
    public class WaveEliminationStage : Stage
    {
        /// <summary>
        /// Sent as a #define to programs 2 to 5; its value 200 is also written as a literal X
        /// extent for dispatches 2 and 7 in CalculateLimits, so both must change together.
        /// </summary>
        private const int TIME1 = 200;
        /// <summary>
        /// Sent as a #define to programs 5 and 6; its value 50 is also the literal X extent of
        /// dispatch 5 in CalculateLimits.
        /// </summary>
        private const int KAIN = 50;
        private const int DELAY = 50;

        /// <summary>
        /// Reaches only program 1, as the TIME2 #define.
        /// </summary>
        private const int TIME2 = 99;

        // шаблон
        private const int BASE_SIZE = 32;

        // шаблон
        private const int BASE_ITEM_SIZE = 128;

        // буфер сигналов со множественной разверсткой
        private const int ZA_ITEM_SIZE = 4096 * 50;

        // матрица максимальных сигналов
        private const int MP_ITEM_SIZE = 1024 * 50;

        // 4096 * 4
        private StorageBufferObject _baseIndBuffer;

        // 32 * 4
        private StorageBufferObject _baseNumBuffer;

        // 32 * 4 * 4096
        private StorageBufferObject _shBuffer;

        // 4096 * 50 * 128
        private StorageBufferObject _zaBuffer;

        // 32 * 4 * 1024
        private StorageBufferObject _dzaBuffer;

        // 32 * 4
        private StorageBufferObject _dusBuffer;

        // 1024 * 50 * 256
        private StorageBufferObject _mpBuffer;

        // 1024 * 32 * 4
        private StorageBufferObject _kaBuffer;

        /// <summary>
        /// Compiled in Init, each with its own header of #define lines, and dispatched in numeric
        /// order by Process.
        /// </summary>
        private ShaderProgram _program1;
        private ShaderProgram _program2;
        private ShaderProgram _program3;
        private ShaderProgram _program4;
        private ShaderProgram _program5;
        private ShaderProgram _program6;
        private ShaderProgram _program7;

        /// <summary>
        /// The sizes are passed to ShaderProgram.Create in Init and the counts to
        /// GL.DispatchCompute in Process; CalculateLimits fills both for every program.
        /// </summary>
        private Vector2 _p1ProcessingWorkGroupSize;
        private Vector2 _p1ProcessingWorkGroupCount;

        private Vector3 _p2ProcessingWorkGroupSize;
        private Vector3 _p2ProcessingWorkGroupCount;

        private Vector2 _p3ProcessingWorkGroupSize;
        private Vector2 _p3ProcessingWorkGroupCount;

        /// <summary>
        /// Program 4 is one-dimensional, so plain ints are used instead of vectors.
        /// </summary>
        private int _p4ProcessingWorkGroupSize;
        private int _p4ProcessingWorkGroupCount;

        private Vector3 _p5ProcessingWorkGroupSize;
        private Vector3 _p5ProcessingWorkGroupCount;

        private Vector2 _p6ProcessingWorkGroupSize;
        private Vector2 _p6ProcessingWorkGroupCount;

        private Vector3 _p7ProcessingWorkGroupSize;
        private Vector3 _p7ProcessingWorkGroupCount;

        public WaveEliminationStage(Context context, MatrixReconstructor renderer) : base(context, renderer)
        {
        }

        /// <summary>
        /// Uploads the base tables, then allocates the intermediate buffers and compiles the
        /// shaders; every resource is disposed before it is recreated, so Init can run again
        /// without leaking GPU objects.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // baseInd goes to a 4096 * 4 buffer and baseNum to a 32 * 4 buffer; these tables are
            // written only here and are read by programs 1, 2 and 7.
            SaftMath.CreateMatrixBase(out var baseInd, out var baseNum);

            _baseIndBuffer?.Dispose();
            _baseIndBuffer = StorageBufferObject.CreateEmpty(4096 * 4, BufferUsage.StaticDraw);
            _baseIndBuffer.Update(baseInd);

            _baseNumBuffer?.Dispose();
            _baseNumBuffer = StorageBufferObject.CreateEmpty(32 * 4, BufferUsage.StaticDraw);
            _baseNumBuffer.Update(baseNum);

            _shBuffer?.Dispose();
            _shBuffer = StorageBufferObject.CreateEmpty(
                32 * 4 * 4096, BufferUsage.DynamicDraw);

            _zaBuffer?.Dispose();
            // 204800 * 128 gives 26,214,400, the largest allocation in the stage.
            _zaBuffer = StorageBufferObject.CreateEmpty(
                ZA_ITEM_SIZE * BASE_ITEM_SIZE, BufferUsage.DynamicDraw);

            _dzaBuffer?.Dispose();
            _dzaBuffer = StorageBufferObject.CreateEmpty(
                32 * 4 * 1024, BufferUsage.DynamicDraw);

            _dusBuffer?.Dispose();
            _dusBuffer = StorageBufferObject.CreateEmpty(
                32 * 4, BufferUsage.DynamicDraw);

            _mpBuffer?.Dispose();
            // 51200 * 256 gives 13,107,200.
            _mpBuffer = StorageBufferObject.CreateEmpty(
                MP_ITEM_SIZE * 256, BufferUsage.DynamicDraw);

            _kaBuffer?.Dispose();
            _kaBuffer = StorageBufferObject.CreateEmpty(
                1024 * 32 * 4, BufferUsage.DynamicDraw);

            // The define lines come before the shader text, so the shader can use these names as
            // compile-time constants.
            var sb1 = new StringBuilder();
            sb1.AppendFormat("#define TIME2 {0}\n", TIME2);
            sb1.AppendFormat("#define VECTOR_LENGTH {0}\n", 4096);
            sb1.AppendFormat("#define BASE_ITEM_SIZE {0}\n", BASE_ITEM_SIZE);
            sb1.Append(ShaderSource("saft/matrix/sw_filter1.comp"));

            _program1?.Dispose();
            // _p1ProcessingWorkGroupSize is read here, so CalculateLimits must already have set
            // it; otherwise the program is built with a zero vector.
            _program1 = ShaderProgram.Create(sb1.ToString(), _p1ProcessingWorkGroupSize);

            var sb2 = new StringBuilder();
            sb2.AppendFormat("#define TIME1 {0}\n", TIME1);
            sb2.AppendFormat("#define VECTOR_LENGTH {0}\n", 4096);
            sb2.AppendFormat("#define BASE_ITEM_SIZE {0}\n", BASE_ITEM_SIZE);
            sb2.AppendFormat("#define ZA_ITEM_SIZE {0}\n", ZA_ITEM_SIZE);
            sb2.Append(ShaderSource("saft/matrix/sw_filter2.comp"));

            _program2?.Dispose();
            _program2 = ShaderProgram.Create(sb2.ToString(), _p2ProcessingWorkGroupSize);

            var sb3 = new StringBuilder();
            sb3.AppendFormat("#define TIME1 {0}\n", TIME1);
            sb3.AppendFormat("#define VECTOR_COUNT {0}\n", 1024);
            sb3.AppendFormat("#define ZA_ITEM_SIZE {0}\n", ZA_ITEM_SIZE);
            sb3.Append(ShaderSource("saft/matrix/sw_filter3.comp"));

            _program3?.Dispose();
            _program3 = ShaderProgram.Create(sb3.ToString(), _p3ProcessingWorkGroupSize);

            var sb4 = new StringBuilder();
            sb4.AppendFormat("#define TIME1 {0}\n", TIME1);
            sb4.AppendFormat("#define VECTOR_LENGTH {0}\n", 4096);
            sb4.Append(ShaderSource("saft/matrix/sw_filter4.comp"));

            _program4?.Dispose();
            // Uses the one-dimensional form, with 1 and 1 as the Y and Z local sizes.
            _program4 = ShaderProgram.Create(sb4.ToString(), _p4ProcessingWorkGroupSize, 1, 1);

            var sb5 = new StringBuilder();
            sb5.AppendFormat("#define TIME1 {0}\n", TIME1);
            sb5.AppendFormat("#define KAIN {0}\n", KAIN);
            sb5.AppendFormat("#define VECTOR_COUNT {0}\n", 1024);
            sb5.AppendFormat("#define VECTOR_LENGTH {0}\n", 4096);
            sb5.AppendFormat("#define ZA_ITEM_SIZE {0}\n", ZA_ITEM_SIZE);
            sb5.AppendFormat("#define MP_ITEM_SIZE {0}\n", MP_ITEM_SIZE);
            sb5.Append(ShaderSource("saft/matrix/sw_filter5.comp"));

            _program5?.Dispose();
            _program5 = ShaderProgram.Create(sb5.ToString(), _p5ProcessingWorkGroupSize);

            var sb6 = new StringBuilder();
            sb6.AppendFormat("#define KAIN {0}\n", KAIN);
            sb6.AppendFormat("#define VECTOR_COUNT {0}\n", 1024);
            sb6.AppendFormat("#define MP_ITEM_SIZE {0}\n", MP_ITEM_SIZE);
            sb6.Append(ShaderSource("saft/matrix/sw_filter6.comp"));

            _program6?.Dispose();
            _program6 = ShaderProgram.Create(sb6.ToString(), _p6ProcessingWorkGroupSize);

            var sb7 = new StringBuilder();
            sb7.AppendFormat("#define VECTOR_LENGTH {0}\n", 4096);
            sb7.AppendFormat("#define VECTOR_COUNT {0}\n", 1024);
            sb7.AppendFormat("#define BASE_ITEM_SIZE {0}\n", BASE_ITEM_SIZE);
            sb7.Append(ShaderSource("saft/matrix/sw_filter7.comp"));

            _program7?.Dispose();
            _program7 = ShaderProgram.Create(sb7.ToString(), _p7ProcessingWorkGroupSize);
        }

        /// <summary>
        /// Does nothing if no buffer is passed or if compensation is off or crack detection is on;
        /// otherwise it runs all seven passes and leaves the results to program 7, which has
        /// buffers[0] bound.
        /// </summary>
        public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
        {
            if (buffers.Length < 1)
            {
                return;
            }

            if (!config.UseSWCompensation || config.CrackDetection)
            {
                return;
            }

            // Example: a MaterialSpeed of 0.005 gives 25 / 0.005 / 1000 = 5, so timeCount becomes
            // 4096 - 5 = 4091. A speed near zero makes the quotient very large before the int
            // cast.
            var timeCount = (int) Math.Round(25f / config.MaterialSpeed / 1000f);
            timeCount = 4096 - timeCount;

            // Pass 1 reads the input data and both base tables, with _shBuffer bound at slot 3;
            // the slot numbers here must match the binding numbers in the shader.
            _program1.Enable();
            _program1.SetUniform("u_timeCount", timeCount);
            buffers[0].EnableBinding(0); // data
            _baseIndBuffer.EnableBinding(1);
            _baseNumBuffer.EnableBinding(2);
            _shBuffer.EnableBinding(3);

            GL.DispatchCompute(
                (int) _p1ProcessingWorkGroupCount.X,
                (int) _p1ProcessingWorkGroupCount.Y,
                1);

            // Allocates a zero-filled float array of Size / 4 elements, which assumes Size is in
            // bytes with 4 bytes per float, and uploads it. Pass 2 therefore starts on a cleared
            // buffer, and nothing from the last Process call remains.
            _zaBuffer.Update(new float[_zaBuffer.Size / 4]);

            _program2.Enable();
            buffers[0].EnableBinding(0); // data
            _baseIndBuffer.EnableBinding(1);
            _zaBuffer.EnableBinding(2);

            GL.DispatchCompute(
                (int) _p2ProcessingWorkGroupCount.X,
                (int) _p2ProcessingWorkGroupCount.Y,
                (int) _p2ProcessingWorkGroupCount.Z);
            // Makes storage writes from dispatches 1 and 2 visible before pass 3 reads _zaBuffer.
            // It also covers _shBuffer, which pass 4 uses next.
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            _program3.Enable();
            _zaBuffer.EnableBinding(0);
            _dzaBuffer.EnableBinding(1);

            GL.DispatchCompute(
                (int) _p3ProcessingWorkGroupCount.X,
                (int) _p3ProcessingWorkGroupCount.Y,
                1);

            // Pass 4 is one-dimensional and binds only _shBuffer and _dusBuffer.
            _program4.Enable();
            _shBuffer.EnableBinding(0);
            _dusBuffer.EnableBinding(1);

            GL.DispatchCompute(
                _p4ProcessingWorkGroupCount,
                1, 1);
            // Pass 5 binds the outputs of passes 1 to 4, so this barrier must stay before it.
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            // Pass 5 has the most inputs: _shBuffer, _zaBuffer, _dzaBuffer and _dusBuffer at slots
            // 0 to 3, plus _mpBuffer at slot 4.
            _program5.Enable();
            _shBuffer.EnableBinding(0);
            _zaBuffer.EnableBinding(1);
            _dzaBuffer.EnableBinding(2);
            _dusBuffer.EnableBinding(3);
            _mpBuffer.EnableBinding(4);

            GL.DispatchCompute(
                (int) _p5ProcessingWorkGroupCount.X,
                (int) _p5ProcessingWorkGroupCount.Y,
                (int) _p5ProcessingWorkGroupCount.Z);
            // Pass 6 reads _mpBuffer, so this barrier must stay before it.
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            _program6.Enable();
            _mpBuffer.EnableBinding(0);
            _kaBuffer.EnableBinding(1);

            GL.DispatchCompute(
                (int) _p6ProcessingWorkGroupCount.X,
                (int) _p6ProcessingWorkGroupCount.Y,
                1);
            // Makes the writes from pass 6 visible to pass 7, which binds _kaBuffer.
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            // The input buffer is bound again at slot 3 rather than slot 0, because pass 7 uses a
            // different slot layout from pass 1.
            _program7.Enable();
            _shBuffer.EnableBinding(0);
            _kaBuffer.EnableBinding(1);
            _baseIndBuffer.EnableBinding(2); // baseInd
            buffers[0].EnableBinding(3); // data 

            GL.DispatchCompute(
                (int) _p7ProcessingWorkGroupCount.X,
                (int) _p7ProcessingWorkGroupCount.Y,
                (int) _p7ProcessingWorkGroupCount.Z);
            // Applies to storage reads by any later stage or pass that follows this one.
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
        }

        /// <summary>
        /// Releases the eight buffers and seven programs; the null checks allow Dispose to run even
        /// if Init never ran.
        /// </summary>
        public override void Dispose()
        {
            _baseIndBuffer?.Dispose();
            _baseNumBuffer?.Dispose();
            _shBuffer?.Dispose();
            _zaBuffer?.Dispose();
            _dzaBuffer?.Dispose();
            _dusBuffer?.Dispose();
            _mpBuffer?.Dispose();
            _kaBuffer?.Dispose();

            _program1?.Dispose();
            _program2?.Dispose();
            _program3?.Dispose();
            _program4?.Dispose();
            _program5?.Dispose();
            _program6?.Dispose();
            _program7?.Dispose();
        }

        /// <summary>
        /// Builds divisor lists for each problem extent, chooses local sizes from them, and sets
        /// group count = extent / size. The extents are repeated as literals here, so changing a
        /// constant above needs the matching literal changed too.
        /// </summary>
        protected override void CalculateLimits()
        {
            var divVectorCount = MathHelper.FindNumberDividers(1024);
            var divVectorLength = MathHelper.FindNumberDividers(4096);
            var divBaseSize = MathHelper.FindNumberDividers(BASE_SIZE);
            var divBaseItemSize = MathHelper.FindNumberDividers(BASE_ITEM_SIZE);
            var divTime1 = MathHelper.FindNumberDividers(TIME1);
            var divKain = MathHelper.FindNumberDividers(KAIN);
            
            // X covers the 4096-sample vector length and Y covers the 32 BASE_SIZE entries.
            // Example: a chosen size of (64, 8) gives counts of 4096 / 64 = 64 and 32 / 8 = 4.
            var wg1 = FindWorkGroupSize2D(divVectorLength, divBaseSize);
            _p1ProcessingWorkGroupSize.X = wg1.X;
            _p1ProcessingWorkGroupSize.Y = wg1.Y;
            _p1ProcessingWorkGroupCount.X = 4096f / wg1.X;
            _p1ProcessingWorkGroupCount.Y = 32f / wg1.Y;

            var wg2 = FindWorkGroupSize2D(divTime1, divBaseItemSize);
            _p2ProcessingWorkGroupSize.X = wg2.X;
            _p2ProcessingWorkGroupSize.Y = wg2.Y;
            _p2ProcessingWorkGroupSize.Z = 1;
            // The counts are float divisions cast to int in Process, so they are whole only when
            // the chosen size divides 200 and 128; a remainder would be cut off.
            _p2ProcessingWorkGroupCount.X = 200f / wg2.X;
            _p2ProcessingWorkGroupCount.Y = 128f / wg2.Y;
            // The Z group count of 32 matches BASE_SIZE. With the local Z size at 1, each Z group
            // handles one of the 32 entries.
            _p2ProcessingWorkGroupCount.Z = 32;

            var wg3 = FindWorkGroupSize2D(divVectorCount, divBaseSize, 2, 1);
            _p3ProcessingWorkGroupSize.X = wg3.X;
            _p3ProcessingWorkGroupSize.Y = wg3.Y;
            _p3ProcessingWorkGroupCount.X = 1024f / wg3.X;
            _p3ProcessingWorkGroupCount.Y = 32f / wg3.Y;

            var wg4 = FindWorkGroupSize1D(divBaseSize);
            _p4ProcessingWorkGroupSize = wg4;
            // This is integer division; for example, a size of 8 gives 32 / 8 = 4 groups.
            _p4ProcessingWorkGroupCount = BASE_SIZE / wg4;

            var wg5 = FindWorkGroupSize2D(divKain, divVectorCount, 1, 1);
            _p5ProcessingWorkGroupSize.X = wg5.X;
            _p5ProcessingWorkGroupSize.Y = wg5.Y;
            _p5ProcessingWorkGroupSize.Z = 1;
            _p5ProcessingWorkGroupCount.X = 50f / wg5.X;
            _p5ProcessingWorkGroupCount.Y = 1024f / wg5.Y;
            _p5ProcessingWorkGroupCount.Z = 32;

            // The extra arguments 16 and 8 are passed in the same position as 2, 1 for pass 3 and
            // 1, 1 for pass 5.
            var wg6 = FindWorkGroupSize2D(divVectorCount, divBaseSize, 16, 8);
            _p6ProcessingWorkGroupSize.X = wg6.X;
            _p6ProcessingWorkGroupSize.Y = wg6.Y;
            _p6ProcessingWorkGroupCount.X = 1024f / wg6.X;
            _p6ProcessingWorkGroupCount.Y = 32f / wg6.Y;
            
            // This uses the same extents and divisor lists as pass 2 (200 by 128 by 32), so passes
            // 2 and 7 cover the same grid.
            var wg7 = FindWorkGroupSize2D(divTime1, divBaseItemSize);
            _p7ProcessingWorkGroupSize.X = wg7.X;
            _p7ProcessingWorkGroupSize.Y = wg7.Y;
            _p7ProcessingWorkGroupSize.Z = 1;
            _p7ProcessingWorkGroupCount.X = 200f / wg7.X;
            _p7ProcessingWorkGroupCount.Y = 128f / wg7.Y;
            _p7ProcessingWorkGroupCount.Z = 32;
        }
    }
}
