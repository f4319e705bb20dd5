/*
 * Runs two compute passes over the first buffer given to Process. A single group of 28 invocations
 * works from that buffer into _stdBuffer, which holds one entry per slot. A 2D dispatch over 4096
 * samples by SLOT_COUNT slots then reads _stdBuffer at binding 0 and the input at binding 1. Init
 * builds the scratch buffer and both programs, CalculateLimits fixes the 2D group size and count,
 * and Dispose frees all three.
 */
using System;
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK;
using OpenTK.Graphics.ES31;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Ogl.Compute.Stages.Array
{
	public class NormalizationStage : Stage
	{
		/// <summary>
		/// Compiled into the first shader as the START_INDEX define, beside the fixed RANGE of 525;
		/// a new value only takes effect after the next Init.
		/// </summary>
		private const int START_INDEX = 499;

		private StorageBufferObject _stdBuffer;
		private ShaderProgram _program1;
		private ShaderProgram _program2;

		private Vector2 _processingWorkGroupSize;
		private Vector2 _processingWorkGroupCount;

		public NormalizationStage(Context context, ArrayReconstructor renderer) 
			: base(context, renderer)
		{ }

		public override void Init()
		{
			base.Init();

			_stdBuffer?.Dispose();
			// Holds one 4-unit entry per slot and is disposed and recreated on every Init.
			_stdBuffer = StorageBufferObject.CreateEmpty(GlobalData.SLOT_COUNT * 4, BufferUsage.DynamicCopy);

			{
				string defines = "#define VECTOR_LENGTH 4096\n";
				defines += $"#define START_INDEX {START_INDEX}\n";
				defines += "#define RANGE 525\n";
				defines += ShaderSource("saft/array/normalization1.comp");
				_program1?.Dispose();
				_program1 = ShaderProgram.Create(defines, 28, 1, 1);
			}
			{
				string defines = "#define VECTOR_LENGTH 4096\n";
				defines += ShaderSource("saft/array/normalization2.comp");
				_program2?.Dispose();
				// The local size comes from _processingWorkGroupSize, so CalculateLimits must
				// already have filled it when this line runs.
				_program2 = ShaderProgram.Create(defines, _processingWorkGroupSize);
			}
		}

		public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
		{
			if (buffers.Length < 1)
				return;

			_program1.Enable();
			buffers[0].EnableBinding(0);
			_stdBuffer.EnableBinding(1);
			GL.DispatchCompute(1, 1, 1);
			// Makes the first pass's storage writes visible to the second pass, which reads
			// _stdBuffer at binding 0.
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

			_program2.Enable();
			_stdBuffer.EnableBinding(0);
			buffers[0].EnableBinding(1);
			// The float counts are truncated here, so they are exact only when the chosen size
			// divides 4096 and SLOT_COUNT.
			GL.DispatchCompute((int) _processingWorkGroupCount.X, (int) _processingWorkGroupCount.Y, 1);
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
			var widthDividers = MathHelper.FindNumberDividers(4096);
			var heightDividers = MathHelper.FindNumberDividers(GlobalData.SLOT_COUNT);

			var workGroupSizeData = FindWorkGroupSize2D(widthDividers, heightDividers);
			_processingWorkGroupSize.X = workGroupSizeData.X;
			_processingWorkGroupSize.Y = workGroupSizeData.Y;
			// For example, a group width of 64 gives 4096 / 64 = 64 groups across.
			_processingWorkGroupCount.X = 4096.0f / workGroupSizeData.X;
			_processingWorkGroupCount.Y = (float) GlobalData.SLOT_COUNT / workGroupSizeData.Y;
		}
	}
}
