/*
 * Runs a radix-2 FFT in place on a GPU storage buffer using compute shaders. Init picks work-group
 * sizes, either from the device limit or a fixed 64x1 fallback, then compiles four programs from
 * shader sources prefixed with #define lines. Calculate dispatches fft1 over the full length, then
 * the FIRST_PASS fft2 program, then the second fft2 program once per pass from 2 up to log2(Size),
 * and finally the ifft program when Inverse is set. A storage barrier follows every dispatch so
 * each program reads what the previous one wrote. Init must run before Calculate, and calling it
 * again rebuilds all four programs.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using OpenTK;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Compute
{
    public class FFT : ComputeObject
    {
        private readonly FFTOptions _options;
        
        /// <summary>
        /// The first count and size pair covers Size elements per row and is used by fft1 and ifft;
        /// the second pair covers Size/2 elements per row and is used by both fft2 programs.
        /// </summary>
        private Vector2 _workGroupCount;
        private Vector2 _workGroupCount2;
        private Vector2 _workGroupSize;
        private Vector2 _workGroupSize2;

        /// <summary>
        /// Number of fft2 passes. For Size 1024 this is 10, so Calculate runs the first pass plus
        /// passes 2 through 10.
        /// </summary>
        private readonly int _passesCount;
        /// <summary>
        /// Holds the same log2(Size) value and reaches only the fft1 shader, as LEADING_BITS.
        /// </summary>
        private readonly int _leadingBits;

        private ShaderProgram _fft1Program;
        private ShaderProgram _fft2Program1;
        private ShaderProgram _fft2Program2;
        private ShaderProgram _ifftProgram;

        public FFT(Context context, FFTOptions options) : base(context)
        {
            _options = options;
            _passesCount = (int)Math.Log(_options.Size, 2);
            _leadingBits = (int)Math.Log(_options.Size, 2);
        }

        public override void Init()
        {
            base.Init();

            // A positive invocation limit means the device reported one, so sizes are derived from
            // divisors; otherwise a fixed 64x1 group is used.
            if (MaxWorkGroupInvocations > 0)
                FindOptimalWorkGroupSize();
            else
            {
                _workGroupSize = new Vector2(64, 1);
                _workGroupSize2 = new Vector2(64, 1);
                // Example: Size 1024 and Count 28 give counts (16, 28). With IsSingle set, Y is 1
                // because only one row is transformed.
                _workGroupCount = new Vector2(_options.Size / _workGroupSize.X, _options.IsSingle ? 1 : _options.Count / _workGroupSize.Y);
                // Same example for the half-length dispatch: 512 / 64 gives 8 groups in X.
                _workGroupCount2 = new Vector2((_options.Size / 2f) / _workGroupSize2.X, _options.IsSingle ? 1 : _options.Count / _workGroupSize2.Y);
            }

            // LENGTH is the only define that all four programs share.
            var shaderLengthDefine = new Dictionary<string, string>()
            {
                { "LENGTH", _options.Size.ToString() }
            };

            var defines1 = ToShaderDefineCommands(shaderLengthDefine);
            if (_options.IsSingle)
                defines1 += "#define SINGLE\n";
            defines1 += $"#define LEADING_BITS {_leadingBits}\n";
            defines1 += ShaderSource("fft/radix2/fft1.comp");

            // Any earlier program is disposed before it is replaced, so a repeated Init does not
            // leak GPU programs.
            _fft1Program?.Dispose();
            _fft1Program = ShaderProgram.Create(defines1, _workGroupSize);

            var defines2 = ToShaderDefineCommands(shaderLengthDefine);
            if (_options.IsSingle)
                defines2 += "#define SINGLE\n";
            // This variant handles pass 1 only; the later-pass program has no FIRST_PASS define
            // and is driven by u_pass instead.
            defines2 += $"#define FIRST_PASS\n";
            defines2 += ShaderSource("fft/radix2/fft2.comp");

            _fft2Program1?.Dispose();
            _fft2Program1 = ShaderProgram.Create(defines2, _workGroupSize2);

            var defines3 = ToShaderDefineCommands(shaderLengthDefine);
            if (_options.IsSingle)
                defines3 += "#define SINGLE\n";
            // INVERSE reaches only the later-pass fft2 program, not the first-pass one.
            if (_options.Inverse)
                defines3 += "#define INVERSE\n";
            defines3 += ShaderSource("fft/radix2/fft2.comp");

            _fft2Program2?.Dispose();
            _fft2Program2 = ShaderProgram.Create(defines3, _workGroupSize2);

            var defines4 = ToShaderDefineCommands(shaderLengthDefine);
            if (_options.IsSingle)
                defines4 += "#define SINGLE\n";
            defines4 += ShaderSource("fft/ifft.comp");

            _ifftProgram?.Dispose();
            _ifftProgram = ShaderProgram.Create(defines4, _workGroupSize);
        }

        /// <summary>
        /// The buffer is bound at slot 0 for every program and is transformed in place, so the
        /// caller's data is overwritten.
        /// </summary>
        public void Calculate(StorageBufferObject buffer)
        {
            _fft1Program.Enable();
            buffer.EnableBinding(0);
            GL.DispatchCompute((int)_workGroupCount.X, (int)_workGroupCount.Y, 1);
            // Without this barrier the next dispatch could read storage writes that are not yet
            // visible.
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            _fft2Program1.Enable();
            buffer.EnableBinding(0);
            GL.DispatchCompute((int)_workGroupCount2.X, (int)_workGroupCount2.Y, 1);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            _fft2Program2.Enable();
            buffer.EnableBinding(0);
            // The program and binding stay the same across passes, so only the uniform changes; a
            // Size of 2 gives one pass and the loop does not run.
            for (int pass = 2; pass <= _passesCount; pass++)
            {
                _fft2Program2.SetUniform("u_pass", pass);
                GL.DispatchCompute((int)_workGroupCount2.X, (int)_workGroupCount2.Y, 1);
                GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
            }

            // The extra full-length ifft dispatch runs only for inverse transforms.
            if (_options.Inverse)
            {
                _ifftProgram.Enable();
                buffer.EnableBinding(0);
                GL.DispatchCompute((int)_workGroupCount.X, (int)_workGroupCount.Y, 1);
                GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
            }
        }

        public override void Dispose()
        {
            _fft1Program?.Dispose();
            _fft2Program1?.Dispose();
            _fft2Program2?.Dispose();
            _ifftProgram?.Dispose();
        }

        /// <summary>
        /// Divisor lists of Size, HalfSize and Count go to FindWorkGroupSize2D, and each count is
        /// that dimension divided by the chosen group size. Unlike the fallback branch, Y counts
        /// here use Count even when IsSingle is set.
        /// </summary>
        private void FindOptimalWorkGroupSize()
        {
            var dividersSize = CoreLibrary.Utils.MathHelper.FindNumberDividers(_options.Size);
            var dividersSize2 = CoreLibrary.Utils.MathHelper.FindNumberDividers(_options.HalfSize);
            var dividersCount = CoreLibrary.Utils.MathHelper.FindNumberDividers(_options.Count);

            _workGroupSize = FindWorkGroupSize2D(dividersSize, dividersCount);
            _workGroupSize2 = FindWorkGroupSize2D(dividersSize2, dividersCount);
            _workGroupCount = new Vector2(_options.Size / _workGroupSize.X, _options.Count / _workGroupSize.Y);
            _workGroupCount2 = new Vector2(_options.HalfSize / _workGroupSize2.X, _options.Count / _workGroupSize2.Y);
        }
    }
}
