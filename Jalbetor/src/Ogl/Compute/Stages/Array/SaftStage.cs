/*
 * Compiles one compute shader sized to the image from SaftConfig, with the sensor step, sensor
 * count, output scale and vector sizes built in as defines. Each Process call runs it once over
 * the whole image. Process uploads the per-call scan settings as uniforms and binds the first
 * three buffers to bindings 0 to 2. CalculateLimits picks a 2D group size and a count that
 * together span ImageWidth by ImageHeight.
 */
using Android.Content;
using CoreLibrary;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK;
using OpenTK.Graphics.ES31;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Ogl.Compute.Stages.Array
{
	public class SaftStage : Stage
	{
		private ShaderProgram _program;

		private Vector2 _processingWorkGroupSize;
		private Vector2 _processingWorkGroupCount;

		public SaftStage(Context context, ArrayReconstructor renderer) 
			: base(context, renderer)
		{ }

		public override void Init()
		{
			base.Init();

			{
				// The defines are fixed when the shader compiles, so a change to ImageWidth or to
				// the Defs values only takes effect after Init runs again.
				int sensorWidth = SaftConfig.ImageWidth;

				string defines = $"#define DATA_WIDTH {sensorWidth}\n";
				defines += "#define SENSOR_STEP " + MathHelper.FormatNumber(Defs.ELEMENT_STEP) + "\n";
				defines += $"#define SENSORS_COUNT {Defs.SENSOR_COUNT}\n";
				defines += "#define OUTPUT_SCALE " + MathHelper.FormatNumber(Defs.AMPLITUDE) + "\n";
				defines += $"#define VECTOR_COUNT {GlobalData.SLOT_COUNT}\n";
				defines += "#define VECTOR_LENGTH 4096\n";
				defines += ShaderSource("saft/array/saft.comp");
				_program?.Dispose();
				_program = ShaderProgram.Create(defines, _processingWorkGroupSize);
			}
		}

		public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
		{
			if (buffers.Length < 3)
				return;

			_program.Enable();
			// The reciprocal of the vertical resolution; for example, a SaftResolution.Y of 0.5
			// gives 2.
			_program.SetUniform("u_resolution", 1.0f / config.SaftResolution.Y);
			// The negated sum of the area's left edge and START_DELAY_MM; for example, Left 10
			// with a delay of 5 gives -15.
			_program.SetUniform("u_pos0", -(config.SaftArea.Left + GlobalData.START_DELAY_MM));
			// The 1000.0f forces float division even when Speed is an integer, so a Speed of 5000
			// gives 0.2 rather than 0.
			_program.SetUniform("u_freqSpeed", 1000.0f / config.Speed);
			_program.SetUniform("u_delay", (float) config.Delay);

			buffers[0].EnableBinding(0);
			buffers[1].EnableBinding(1);
			buffers[2].EnableBinding(2);

			GL.DispatchCompute((int) _processingWorkGroupCount.X, (int) _processingWorkGroupCount.Y, 1);
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
		}

		public override void Dispose()
		{
			_program?.Dispose();
		}

		protected override void CalculateLimits()
		{
			int sensorWidth = SaftConfig.ImageWidth;
			int sensorHeight = SaftConfig.ImageHeight;

			var widthDividers = MathHelper.FindNumberDividers(sensorWidth);
			var heightDividers = MathHelper.FindNumberDividers(sensorHeight);

			// Passed to FindWorkGroupSize2D together with the divisor lists; this is the only
			// stage here that supplies these two values.
			const int stepX = 32;
			const int stepY = 4;
			var workGroupSizeData = FindWorkGroupSize2D(widthDividers, heightDividers, stepX, stepY);
			_processingWorkGroupSize.X = workGroupSizeData.X;
			_processingWorkGroupSize.Y = workGroupSizeData.Y;
			// The count is exact only when the chosen size divides the image size; the int casts
			// in Process drop any remainder.
			_processingWorkGroupCount.X = (float) sensorWidth / workGroupSizeData.X;
			_processingWorkGroupCount.Y = (float) sensorHeight / workGroupSizeData.Y;
		}
	}
}
