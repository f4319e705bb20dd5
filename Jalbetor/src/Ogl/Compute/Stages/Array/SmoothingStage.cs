/*
 * Smooths the image buffer in place through two compute passes, or does nothing when Smoothing is
 * Off. The first pass reads the caller's buffer and writes to the intermediate _convBuffer, using
 * half the kernel size. The second pass reads _convBuffer back into the caller's buffer, scaled by
 * one over the kernel area. The first pass launches ImageHeight invocations in total and the
 * second ImageWidth, using 1D group sizes from CalculateLimits.
 */
using System;
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Compute.Stages.Array
{
	public class SmoothingStage : Stage
	{
		private ShaderProgram _program1;
		private ShaderProgram _program2;

		private StorageBufferObject _convBuffer;

		private int _widthProcessingWorkGroupSize;
		private int _widthProcessingWorkGroupCount;

		private int _heightProcessingWorkGroupSize;
		private int _heightProcessingWorkGroupCount;

		public SmoothingStage(Context context, ArrayReconstructor renderer) 
			: base(context, renderer)
		{ }

		public override void Init()
		{
			base.Init();

			int sensorWidth = SaftConfig.ImageWidth;
			int sensorHeight = SaftConfig.ImageHeight;

			_convBuffer?.Dispose();
			// Holds one 4-unit entry per pixel and is recreated on each Init.
			_convBuffer = StorageBufferObject.CreateEmpty(sensorWidth * sensorHeight * 4, BufferUsage.DynamicCopy);

			{
				string defines = $"#define DATA_WIDTH {sensorWidth}\n";
				defines += ShaderSource("saft/array/smooth1.comp");
				_program1?.Dispose();
				// The local size is tied to the height split, matching the ImageHeight-based count
				// dispatched in Process.
				_program1 = ShaderProgram.Create(defines, _heightProcessingWorkGroupSize, 1, 1);
			}
			{
				string defines = $"#define DATA_WIDTH {sensorWidth}\n";
				defines += $"#define DATA_HEIGHT {sensorHeight}\n";
				defines += ShaderSource("saft/array/smooth2.comp");
				_program2?.Dispose();
				_program2 = ShaderProgram.Create(defines, _widthProcessingWorkGroupSize, 1, 1);
			}
		}

		public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
		{
			if (buffers.Length < 1)
				return;

			// Smoothing skipped
			if (config.Smoothing == ConfigFilter2D.Off)
				return;

			int size = config.KernelSize;
			int halfSize = size / 2;
			// The averaging weight over the full square kernel; for example, KernelSize 5 gives a
			// halfSize of 2 and a factor of 1/25 = 0.04.
			float factor = 1.0f / (size * size);

			_program1.Enable();
			_program1.SetUniform("u_halfSize", halfSize);
			buffers[0].EnableBinding(0);
			_convBuffer.EnableBinding(1);
			GL.DispatchCompute(_heightProcessingWorkGroupCount, 1, 1);
			// The second pass reads _convBuffer, so it must wait for these storage writes.
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

			_program2.Enable();
			_program2.SetUniform("u_halfSize", halfSize);
			_program2.SetUniform("u_factor", factor);
			_convBuffer.EnableBinding(0);
			// The bindings are swapped against the first pass: _convBuffer becomes binding 0 and
			// the caller's buffer takes binding 1, where _convBuffer was before.
			buffers[0].EnableBinding(1);
			GL.DispatchCompute(_widthProcessingWorkGroupCount, 1, 1);
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
		}

		public override void Dispose()
		{
			_program1?.Dispose();
			_program2?.Dispose();
			_convBuffer?.Dispose();
		}

		protected override void CalculateLimits()
		{
			int sensorWidth = SaftConfig.ImageWidth;
			int sensorHeight = SaftConfig.ImageHeight;

			var widthDividers = MathHelper.FindNumberDividers(sensorWidth);
			var heightDividers = MathHelper.FindNumberDividers(sensorHeight);

			int widthWorkGroupSize = FindWorkGroupSize1D(widthDividers);
			_widthProcessingWorkGroupSize = widthWorkGroupSize;
			// Integer division; for example, a width of 512 with a group size of 64 gives 8
			// groups, and a size that does not divide the width leaves the remainder undispatched.
			_widthProcessingWorkGroupCount = sensorWidth / widthWorkGroupSize;

			int heightWorkGroupSize = FindWorkGroupSize1D(heightDividers);
			_heightProcessingWorkGroupSize = heightWorkGroupSize;
			_heightProcessingWorkGroupCount = sensorHeight / heightWorkGroupSize;
		}
	}
}
