/*
 * Prepares data with two compute passes. A single group of 28 invocations works from the first
 * buffer into _sumBuffer, which holds one entry per slot. A 2D dispatch over 4096 samples by
 * SLOT_COUNT slots then reads _sumBuffer at binding 0 and binds the first three buffers given to
 * Process at bindings 1 to 3. CalculateLimits must have set the group size before Init compiles
 * the second program.
 */
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK;
using OpenTK.Graphics.ES31;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Ogl.Compute.Stages.Array
{
	public class PreparationStage : Stage
	{
		private StorageBufferObject _sumBuffer;
		private ShaderProgram _program1;
		private ShaderProgram _program2;

		private Vector2 _processingWorkGroupSize;
		private Vector2 _processingWorkGroupCount;

		public PreparationStage(Context context, ArrayReconstructor renderer) 
			: base(context, renderer)
		{ }

		public override void Init()
		{
			base.Init();

			_sumBuffer?.Dispose();
			// Scratch storage with one 4-unit entry per slot, disposed and recreated on each Init
			// so the stage can be initialised again.
			_sumBuffer = StorageBufferObject.CreateEmpty(GlobalData.SLOT_COUNT * 4, BufferUsage.DynamicCopy);

			{
				string defines = "#define VECTOR_LENGTH 4096\n";
				// RANGE and INPUT_LEVEL are compiled into the shaders as fixed defines, so
				// changing them needs a new Init.
				defines += "#define RANGE 1024\n";
				defines += ShaderSource("saft/array/preparation1.comp");
				_program1?.Dispose();
				_program1 = ShaderProgram.Create(defines, 28, 1, 1);
			}
			{
				string defines = "#define VECTOR_LENGTH 4096\n";
				defines += "#define INPUT_LEVEL 2047\n";
				defines += ShaderSource("saft/array/preparation2.comp");
				_program2?.Dispose();
				_program2 = ShaderProgram.Create(defines, _processingWorkGroupSize);
			}	
		}

		public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
		{
			// With fewer than three buffers the whole stage does nothing; there is no partial run.
			if (buffers.Length < 3)
				return;

			_program1.Enable();
			buffers[0].EnableBinding(0);
			_sumBuffer.EnableBinding(1);
			GL.DispatchCompute(1, 1, 1);
			// Without this barrier the second pass could read _sumBuffer before the first pass's
			// storage writes are visible.
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

			_program2.Enable();
			_sumBuffer.EnableBinding(0);
			buffers[0].EnableBinding(1);
			buffers[1].EnableBinding(2);
			buffers[2].EnableBinding(3);
			// The counts are floats truncated here, so they are exact only when the group size
			// divides 4096 and SLOT_COUNT.
			GL.DispatchCompute((int) _processingWorkGroupCount.X, (int) _processingWorkGroupCount.Y, 1);
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
		}

		public override void Dispose()
		{
			_sumBuffer?.Dispose();
			_program1?.Dispose();
			_program2?.Dispose();
		}

		protected override void CalculateLimits()
		{
			var widthDividers = MathHelper.FindNumberDividers(4096);
			var heightDividers = MathHelper.FindNumberDividers(GlobalData.SLOT_COUNT);

			var workGroupSizeData = FindWorkGroupSize2D(widthDividers, heightDividers);
			_processingWorkGroupSize.X = workGroupSizeData.X;
			_processingWorkGroupSize.Y = workGroupSizeData.Y;
			// For example, a group size of (64, 4) with SLOT_COUNT 28 gives 64 by 7 groups.
			_processingWorkGroupCount.X = 4096.0f / workGroupSizeData.X;
			_processingWorkGroupCount.Y = (float) GlobalData.SLOT_COUNT / workGroupSizeData.Y;
		}
	}
}
