/*
 * Maps one slice, or a range of slices, of a volume buffer to coloured output in a buffer holding
 * four floats per pixel. The constructor builds a 256-entry colour table once, and Init turns it
 * into a texture. Init also compiles the same shader twice, once plain and once with RANGE
 * defined. ProcessSlice and ProcessRange share the gain and threshold uniforms and the table
 * texture at unit 0; they differ only in the program used and the index uniforms. The generic
 * Process is not supported, so callers must use one of the two named methods.
 */
using Android.Content;
using CoreLibrary.Classes;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using Jalbetor.Ogl.Textures;
using OpenTK;
using OpenTK.Graphics.ES31;
using System;
using System.Collections.Generic;
using BufferUsage = OpenTK.Graphics.ES31.BufferUsage;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Ogl.Compute.Stages.Matrix
{
    public class ScreenStage : Stage
    {
        private Texture _spectrumTexture;
        /// <summary>
        /// Built once per stage. Init can run again, but only the texture made from this table is
        /// recreated.
        /// </summary>
        private readonly Spectrum _colorTable;

        private ShaderProgram _programSlice;
        private ShaderProgram _programRange;
        private StorageBufferObject _outputBuffer;

        private Vector2 _processingWorkGroupSize;
        private Vector2 _processingWorkGroupCount;

        public ScreenStage(Context context, MatrixReconstructor renderer)
            : base(context, renderer)
        {
            _colorTable = Spectrum.MakeColorSpectrum(256, SaftConfig.COLOR_TABLE);
        }

        public override void Init()
        {
            base.Init();

            var width = SaftConfig.ImageWidth;
            var height = SaftConfig.ImageHeight;

            _spectrumTexture?.Dispose();
            _spectrumTexture = Texture.CreateFromSpectrum(_colorTable, TextureWrapMode.ClampToEdge, TextureMinFilter.Linear, TextureMagFilter.Linear, false);

            _outputBuffer?.Dispose();
            // Four floats per pixel. For example, 256 by 128 pixels gives 131072 floats, or 524288
            // bytes.
            _outputBuffer = StorageBufferObject.CreateEmpty(width * height * 4 * sizeof(float), BufferUsage.DynamicCopy);

            // Shared by both variants, so the slice and range programs agree on width and length.
            var defines = new Dictionary<string, string> { { "DATA_WIDTH", width.ToString() ?? "" }, { "DATA_LENGTH", (width * height).ToString() ?? "" } };

            var commandSlice = ToShaderDefineCommands(defines);
            commandSlice += ShaderSource("saft/matrix/screen.comp");
            _programSlice?.Dispose();
            _programSlice = ShaderProgram.Create(commandSlice, _processingWorkGroupSize);

            var commandRange = ToShaderDefineCommands(defines);
            // This define is the only difference from the slice program; both programs use the
            // same shader file.
            commandRange += "#define RANGE\n";
            commandRange += ShaderSource("saft/matrix/screen.comp");
            _programRange?.Dispose();
            _programRange = ShaderProgram.Create(commandRange, _processingWorkGroupSize);
        }

        public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
        {
            throw new NotSupportedException();
        }

        public StorageBufferObject ProcessSlice(SaftConfig config, StorageBufferObject inputBuffer, int sliceIndex)
        {
            _programSlice.Enable();
            _programSlice.SetUniform("u_gain", (float)MathHelper.GetCalculatedGain(config.ColorGain));
            // Threshold is given in percent, so 25 becomes 0.25.
            _programSlice.SetUniform("u_threshold", config.Threshold / 100f);
            _programSlice.SetUniform("u_sliceIndex", sliceIndex);

            // The table texture is bound to unit 0, and the sampler uniform below points at that
            // same unit.
            GL.ActiveTexture(TextureUnit.Texture0);
            _spectrumTexture.Enable();
            _programSlice.SetUniform("u_colorTable", 0);

            inputBuffer.EnableBinding(0);
            _outputBuffer.EnableBinding(1);
            GL.DispatchCompute((int)_processingWorkGroupCount.X, (int)_processingWorkGroupCount.Y, 1);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            // Unbinds the table texture after the dispatch, so it does not stay bound for later GL
            // work.
            Texture.Disable();

            // Both methods return this same buffer on every call, so a later call overwrites the
            // earlier result. The stage keeps ownership and disposes the buffer itself.
            return _outputBuffer;
        }

        public StorageBufferObject ProcessRange(SaftConfig config, StorageBufferObject inputBuffer, int startIndex, int endIndex)
        {
            _programRange.Enable();
            _programRange.SetUniform("u_gain", (float)MathHelper.GetCalculatedGain(config.ColorGain));
            _programRange.SetUniform("u_threshold", config.Threshold / 100f);
            _programRange.SetUniform("u_startIndex", startIndex);
            _programRange.SetUniform("u_endIndex", endIndex);

            GL.ActiveTexture(TextureUnit.Texture0);
            _spectrumTexture.Enable();
            // Same unit binding as in ProcessSlice; the range program has its own sampler uniform,
            // so it is set here too.
            _programRange.SetUniform("u_colorTable", 0);

            inputBuffer.EnableBinding(0);
            _outputBuffer.EnableBinding(1);
            GL.DispatchCompute((int)_processingWorkGroupCount.X, (int)_processingWorkGroupCount.Y, 1);
            GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

            Texture.Disable();

            return _outputBuffer;
        }

        public override void Dispose()
        {
            _spectrumTexture?.Dispose();
            _programSlice?.Dispose();
            _programRange?.Dispose();
            _outputBuffer?.Dispose();
        }

        protected override void CalculateLimits()
        {
            var width = SaftConfig.ImageWidth;
            var height = SaftConfig.ImageHeight;

            var dividers1 = MathHelper.FindNumberDividers(width);
            var dividers2 = MathHelper.FindNumberDividers(height);
            // The size is picked from the divisors of width and height, with 64 and 64 passed in.
            // Counts follow by integer division, for example width 256 with size.X 16 gives 16
            // groups.
            var size = FindWorkGroupSize2D(dividers1, dividers2, 64, 64);

            _processingWorkGroupSize.X = size.X;
            _processingWorkGroupSize.Y = size.Y;
            _processingWorkGroupCount.X = width / size.X;
            _processingWorkGroupCount.Y = height / size.Y;
        }
    }
}
