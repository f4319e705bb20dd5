/*
 * Turns a reconstructed buffer into a colour image. A compute pass reads the input at binding 0,
 * looks colours up in a 256-entry spectrum texture on unit 0 and writes to _outputBuffer, which
 * the typed Process overload returns. The colour table is built once in the constructor, while the
 * texture, output buffer and program are rebuilt on each Init. CalculateLimits sizes the dispatch
 * to ImageWidth by ImageHeight.
 */
using Android.Content;
using CoreLibrary.Classes;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using Jalbetor.Ogl.Textures;
using OpenTK;
using OpenTK.Graphics.ES31;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Ogl.Compute.Stages.Array
{
	public class ScreenStage : Stage
	{
		private Texture _spectrumTexture;
		private readonly Spectrum _colorTable;

		private ShaderProgram _program;

		private StorageBufferObject _outputBuffer;

		private Vector2 _processingWorkGroupSize;
		private Vector2 _processingWorkGroupCount;

		public ScreenStage(Context context, ArrayReconstructor renderer) 
			: base(context, renderer)
		{
			// Built only once, and Init only turns it into a texture, so a COLOR_TABLE changed
			// after construction is not picked up.
			_colorTable = Spectrum.MakeColorSpectrum(256, SaftConfig.COLOR_TABLE);
		}

		public override void Init()
		{
			base.Init();

			int sensorWidth = SaftConfig.ImageWidth;
			int sensorHeight = SaftConfig.ImageHeight;

			_spectrumTexture?.Dispose();
			_spectrumTexture = Texture.CreateFromSpectrum(_colorTable);

			_outputBuffer?.Dispose();
			// Allocates sixteen units per pixel; for example, 512 by 256 pixels gives 2,097,152.
			_outputBuffer = StorageBufferObject.CreateEmpty(sensorWidth * sensorHeight * 4 * 4, BufferUsage.DynamicCopy);

			{
				string defines = $"#define DATA_WIDTH {sensorWidth}\n";
				defines += ShaderSource("saft/array/screen.comp");
				_program?.Dispose();
				_program = ShaderProgram.Create(defines, _processingWorkGroupSize);
			}
		}

		public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
		{
			if (buffers.Length < 1)
				return;

			// The returned output buffer is dropped here; callers that need the image use the
			// typed overload instead.
			Process(config, buffers[0]);
		}

		public StorageBufferObject Process(SaftConfig config, StorageBufferObject inputBuffer)
		{
			_program.Enable();
			// ColorGain goes through GetCalculatedGain before upload, and Threshold is a
			// percentage, so 50 becomes 0.5.
			_program.SetUniform("u_gain", (float) MathHelper.GetCalculatedGain(config.ColorGain));
			_program.SetUniform("u_threshold", config.Threshold / 100.0f);

			GL.ActiveTexture(TextureUnit.Texture0);
			_spectrumTexture.Enable();
			// The sampler value 0 matches the texture unit activated above, so the two must change
			// together.
			_program.SetUniform("u_colorTable", 0);

			inputBuffer.EnableBinding(0);
			_outputBuffer.EnableBinding(1);

			GL.DispatchCompute((int) _processingWorkGroupCount.X, (int) _processingWorkGroupCount.Y, 1);
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

			// Runs only after the dispatch and barrier, once this pass no longer needs the
			// texture.
			Texture.Disable();

			// The stage keeps ownership of this buffer: the next call overwrites it and Dispose or
			// the next Init frees it, so callers must not dispose it or hold it past those points.
			return _outputBuffer;
		}

		public override void Dispose()
		{
			_spectrumTexture?.Dispose();
			_outputBuffer?.Dispose();
			_program?.Dispose();
		}

		protected override void CalculateLimits()
		{
			int sensorWidth = SaftConfig.ImageWidth;
			int sensorHeight = SaftConfig.ImageHeight;

			var widthDividers = MathHelper.FindNumberDividers(sensorWidth);
			var heightDividers = MathHelper.FindNumberDividers(sensorHeight);

			var workGroupSizeData = FindWorkGroupSize2D(widthDividers, heightDividers);
			_processingWorkGroupSize.X = workGroupSizeData.X;
			_processingWorkGroupSize.Y = workGroupSizeData.Y;
			_processingWorkGroupCount.X = (float) sensorWidth / workGroupSizeData.X;
			_processingWorkGroupCount.Y = (float) sensorHeight / workGroupSizeData.Y;
		}
	}
}
