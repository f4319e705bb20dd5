/*
 * Runs a chain of compute passes over the first buffer, bound as a8, when UseSWCompensation is
 * set. One pass fills S for all 4096 samples. Then, for each of seven groups of sensor pairs
 * sorted by how far apart the two sensors are, it runs limit1 into Sh, limit2 into Za, four limit3
 * passes into the variable params, Zast, Kai and Ka, and limit4, which binds Sh, Ka and a8. The
 * constructor precomputes the pair offsets and groups, and Init builds the scratch buffers and
 * nine programs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK;
using OpenTK.Graphics.ES31;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Ogl.Compute.Stages.Array
{
	public class WaveElimitationStage : Stage
	{
		/// <summary>
		/// Sets the TIME1 define, the per-slot width of _zaBuffer and the extent split by the time
		/// dispatch.
		/// </summary>
		private const int TIME1 = 200;
		/// <summary>
		/// Sets the KAIN define, the per-slot width of _kaiBuffer and the X extent of the Kai
		/// dispatch.
		/// </summary>
		private const int KAIN = 50;
		/// <summary>
		/// The number of pair groups, which sets the loop count in Process and the lengths of c_ns
		/// and u_sigAscans.
		/// </summary>
		private const int SIGNIFICANT_ASCAN_COUNT = 7;

		private StorageBufferObject _variableParamsBuffer; // max_index, mean

		private StorageBufferObject _sBuffer;

		private StorageBufferObject _shBuffer;

		private StorageBufferObject _zaBuffer; // 28 x 200

		private StorageBufferObject _zaStdBuffer; // 28

		private StorageBufferObject _kaiBuffer; // 28 x 50

		private StorageBufferObject _kaBuffer; // 28

		private ShaderProgram _limit0Program;
		private ShaderProgram _limit1Program;
		private ShaderProgram _limit2Program;

		private ShaderProgram _limit3Program1;
		private ShaderProgram _limit3Program2;
		private ShaderProgram _limit3Program3;
		private ShaderProgram _limit3Program4;

		private ShaderProgram _limit4Program;

		private int _sampleProcessingWorkGroupSize;
		private int _sampleProcessingWorkGroupCount;
        
		private int _timeProcessingWorkGroupSize;
		private int _timeProcessingWorkGroupCount;

		private Vector2 _kaiProcessingWorkGroupSize;
		private Vector2 _kaiProcessingWorkGroupCount;

		/// <summary>
		/// Running pair offsets, emitted into the first shader as c_ns.
		/// </summary>
		private readonly int[] _ascanCountPerIteration;

		/// <summary>
		/// Pair indices grouped by sensor distance: entry i holds the pairs whose two sensors are i
		/// + 1 apart.
		/// </summary>
		private readonly List<int>[] _significantAscan;

		public WaveElimitationStage(Context context, ArrayReconstructor renderer) 
			: base(context, renderer)
		{
			_ascanCountPerIteration = new int[SIGNIFICANT_ASCAN_COUNT];
			_ascanCountPerIteration[0] = 0;

			for (int i = 1; i < _ascanCountPerIteration.Length; i++)
			{
				// Prefix sums of SENSOR_COUNT - i; with SENSOR_COUNT 8 this gives 0, 7, 13, 18,
				// 22, 25, 27, the index at which each first sensor's pairs begin.
				_ascanCountPerIteration[i] = _ascanCountPerIteration[i - 1] + (Defs.SENSOR_COUNT - i);
			}

			_significantAscan = new List<int>[SIGNIFICANT_ASCAN_COUNT];

			// Starts at -1 so the first pair gets index 0; every enumerated pair advances it,
			// including any whose distance is above seven and so joins no group.
			int index = -1;
			for (int sensor1 = 0; sensor1 < SIGNIFICANT_ASCAN_COUNT; sensor1++)
			{
				for (int sensor2 = sensor1 + 1; sensor2 < Defs.SENSOR_COUNT; sensor2++)
				{
					index++;

					int difference = sensor2 - sensor1;
					// Matches the distance to a group, so distances 1 to 7 land in entry distance
					// - 1; for example, with 8 sensors entry 0 receives 0, 7, 13, 18, 22, 25, 27
					// and entry 6 receives only 6.
					for (int i = 0; i < _significantAscan.Length; i++)
					{
						if (difference == i + 1)
						{
							// Each list is created on the first pair that reaches its distance.
							if (_significantAscan[i] == null)
								_significantAscan[i] = new List<int>();

							_significantAscan[i].Add(index);
						}
					}
				}
			}
		}

		public override void Init()
		{
			base.Init();

			_variableParamsBuffer?.Dispose();
			// Used only through ProcessLimit3, at binding 1 of the first limit3 pass and binding 3
			// of the third.
			_variableParamsBuffer = StorageBufferObject.CreateEmpty(4, BufferUsage.DynamicCopy);

			_sBuffer?.Dispose();
			// SENSOR_COUNT - 1 rows of 4096 four-unit entries; with 8 sensors that makes 7 rows,
			// matching the Y extent of 7 in the first dispatch.
			_sBuffer = StorageBufferObject.CreateEmpty(4096 * (Defs.SENSOR_COUNT - 1) * 4, BufferUsage.DynamicCopy);

			_shBuffer?.Dispose();
			// A single 4096-entry row, rewritten for every pair group in Process.
			_shBuffer = StorageBufferObject.CreateEmpty(4096 * 4, BufferUsage.DynamicCopy);

			_zaBuffer?.Dispose();
			_zaBuffer = StorageBufferObject.CreateEmpty(GlobalData.SLOT_COUNT * TIME1 * 4, BufferUsage.DynamicCopy);

			_zaStdBuffer?.Dispose();
			_zaStdBuffer = StorageBufferObject.CreateEmpty(GlobalData.SLOT_COUNT * 4, BufferUsage.DynamicCopy);

			_kaiBuffer?.Dispose();
			// Uses eight units per entry, where the other buffers here use four.
			_kaiBuffer = StorageBufferObject.CreateEmpty(GlobalData.SLOT_COUNT * KAIN * 8, BufferUsage.DynamicCopy);

			_kaBuffer?.Dispose();
			_kaBuffer = StorageBufferObject.CreateEmpty(GlobalData.SLOT_COUNT * 4, BufferUsage.DynamicCopy);

			{
				string defines =  "#define VECTOR_LENGTH 4096\n";
				defines += $"#define SENSOR_COUNT {Defs.SENSOR_COUNT}\n";
				// Emits c_ns as a GLSL array literal; for example, with 8 sensors: int c_ns[7] =
				// int[](0, 7, 13, 18, 22, 25, 27);
				defines += $"int c_ns[{_ascanCountPerIteration.Length}] = int[]({string.Join(", ", _ascanCountPerIteration)});\n";
				defines += ShaderSource("saft/array/sw_limit0.comp");
				_limit0Program?.Dispose();
				_limit0Program = ShaderProgram.Create(defines, _sampleProcessingWorkGroupSize, 1, 1);
			}
			{
				string defines = "#define VECTOR_LENGTH 4096\n";
				defines += "#define SENSOR_STEP " + MathHelper.FormatNumber(Defs.ELEMENT_STEP) + "\n";
				defines += ShaderSource("saft/array/sw_limit1.comp");
				_limit1Program?.Dispose();
				_limit1Program = ShaderProgram.Create(defines, _sampleProcessingWorkGroupSize, 1, 1);
			}
			{
				string defines = "#define VECTOR_LENGTH 4096\n";
				defines += "#define SENSOR_STEP " + MathHelper.FormatNumber(Defs.ELEMENT_STEP) + "\n";
				defines += $"#define TIME1 {TIME1}\n";
				// The array uniform is sized for SIGNIFICANT_ASCAN_COUNT entries, and Process
				// fills it once per group.
				defines += $"uniform int u_sigAscans[{SIGNIFICANT_ASCAN_COUNT}];\n";
				defines += ShaderSource("saft/array/sw_limit2.comp");
				_limit2Program?.Dispose();
				_limit2Program = ShaderProgram.Create(defines, _timeProcessingWorkGroupSize, 1, 1);
			}
			{
				var commandsCollection = new Dictionary<string, string>
				{
					{"TIME1", TIME1.ToString()},
					{"KAIN", KAIN.ToString()}
				};

				string defines = ToShaderDefineCommands(commandsCollection);
				defines += ShaderSource("saft/array/sw_limit3_1.comp");
				_limit3Program1?.Dispose();
				// Compiled for a single invocation and dispatched as one group.
				_limit3Program1 = ShaderProgram.Create(defines, 1, 1, 1);
			}
			{
				var commandsCollection = new Dictionary<string, string>
				{
					{"TIME1", TIME1.ToString()},
					{"KAIN", KAIN.ToString()}
				};

				string defines = ToShaderDefineCommands(commandsCollection);
				defines += ShaderSource("saft/array/sw_limit3_2.comp");
				_limit3Program2?.Dispose();
				// One group of SLOT_COUNT invocations, dispatched once.
				_limit3Program2 = ShaderProgram.Create(defines, GlobalData.SLOT_COUNT, 1, 1);
			}
			{
				var commandsCollection = new Dictionary<string, string>
				{
					{"TIME1", TIME1.ToString()},
					{"KAIN", KAIN.ToString()}
				};

				string defines = ToShaderDefineCommands(commandsCollection);
				defines += ShaderSource("saft/array/sw_limit3_3.comp");
				_limit3Program3?.Dispose();
				// The only 2D local size in this stage, spanning KAIN by SLOT_COUNT with the
				// counts from CalculateLimits.
				_limit3Program3 = ShaderProgram.Create(defines, _kaiProcessingWorkGroupSize);
			}
			{
				var commandsCollection = new Dictionary<string, string>
				{
					{"TIME1", TIME1.ToString()},
					{"KAIN", KAIN.ToString()}
				};

				string defines = ToShaderDefineCommands(commandsCollection);
				defines += ShaderSource("saft/array/sw_limit3_4.comp");
				_limit3Program4?.Dispose();
				_limit3Program4 = ShaderProgram.Create(defines, GlobalData.SLOT_COUNT, 1, 1);
			}
			{
				string defines = "#define VECTOR_LENGTH 4096\n";
				defines += "#define SENSOR_STEP " + MathHelper.FormatNumber(Defs.ELEMENT_STEP) + "\n";
				defines += $"uniform int u_sigAscans[{SIGNIFICANT_ASCAN_COUNT}];\n";
				defines += ShaderSource("saft/array/sw_limit4.comp");
				_limit4Program?.Dispose();
				_limit4Program = ShaderProgram.Create(defines, _timeProcessingWorkGroupSize, 1, 1);
			}
		}

		public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
		{
			if (buffers.Length < 1)
				return;

			// SW compensation skipped
			if (!config.UseSWCompensation)
				return;

			_limit0Program.Enable();
			buffers[0].EnableBinding(0); // a8
			_sBuffer.EnableBinding(1); // S

			// process all
			GL.DispatchCompute(_sampleProcessingWorkGroupCount, 7, 1);
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

			int speed = config.Speed;
			int delay = config.Delay;

			for (int sensorIndex = 0; sensorIndex < SIGNIFICANT_ASCAN_COUNT; sensorIndex++)
			{
				// Groups shrink with distance; with 8 sensors they run from 7 pairs at distance 1
				// down to 1 pair at distance 7. This count sets the Y extent of the limit2 and
				// limit4 dispatches.
				int significantAscanCount = _significantAscan[sensorIndex].Count;
				int[] significantAscanCollection = _significantAscan[sensorIndex].ToArray();

				_limit1Program.Enable();
				_limit1Program.SetUniform("u_sensorIndex", sensorIndex);
				_limit1Program.SetUniform("u_speed", (float) speed);
				// Speed is sent as a float but Delay as an int, so the shader's uniform types must
				// match these two calls.
				_limit1Program.SetUniform("u_delay", delay);
				_sBuffer.EnableBinding(0); // S
				_shBuffer.EnableBinding(1); // Sh

				// process all
				GL.DispatchCompute(_sampleProcessingWorkGroupCount, 1, 1);

				// No barrier follows limit1. The barrier after limit2 also covers Sh before
				// ProcessLimit3 reads it, since limit2 binds neither S nor Sh.
				_limit2Program.Enable();
				// Uploads this group's pair indices into u_sigAscans.
				_limit2Program.SetUniform("u_sigAscans", SIGNIFICANT_ASCAN_COUNT, significantAscanCollection);
				buffers[0].EnableBinding(0); // a8
				_zaBuffer.EnableBinding(1); // Za

				// process all
				GL.DispatchCompute(_timeProcessingWorkGroupCount, significantAscanCount, 1);
				// Makes Za, and the Sh written before it, visible to ProcessLimit3.
				GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

				// Fills the variable params, Zast, Kai and Ka from Sh and Za for this group,
				// before limit4 binds Ka.
				ProcessLimit3();

				_limit4Program.Enable();
				_limit4Program.SetUniform("u_sigAscans", SIGNIFICANT_ASCAN_COUNT, significantAscanCollection);
				_shBuffer.EnableBinding(0); // Sh
				_kaBuffer.EnableBinding(1); // Ka
				// a8 is bound again at binding 2, so each group's passes see a8 as it stands after
				// the previous group's limit4 and barrier.
				buffers[0].EnableBinding(2); // a8

				// process all
				GL.DispatchCompute(_timeProcessingWorkGroupCount, significantAscanCount, 1);
				// Closes the iteration so the next group's limit1 and limit2 start from settled
				// buffers.
				GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
			}
		}

		public override void Dispose()
		{
			_variableParamsBuffer?.Dispose();
			_sBuffer?.Dispose();
			_shBuffer?.Dispose();
			_zaBuffer?.Dispose();
			_zaStdBuffer?.Dispose();
			_kaiBuffer?.Dispose();
			_kaBuffer?.Dispose();
			_limit0Program?.Dispose();
			_limit1Program?.Dispose();
			_limit2Program?.Dispose();
			_limit3Program1?.Dispose();
			_limit3Program2?.Dispose();
			_limit3Program3?.Dispose();
			_limit3Program4?.Dispose();
			_limit4Program?.Dispose();
		}

		protected override void CalculateLimits()
		{
			var widthDividers = MathHelper.FindNumberDividers(4096);

			int samplingWorkGroupSize = FindWorkGroupSize1D(widthDividers);
			_sampleProcessingWorkGroupSize = samplingWorkGroupSize;
			// For example, a group size of 256 gives 16 groups over the 4096 samples.
			_sampleProcessingWorkGroupCount = 4096 / samplingWorkGroupSize;

			var widthKaiDividers = MathHelper.FindNumberDividers(KAIN);
			var heightKaiDividers = MathHelper.FindNumberDividers(GlobalData.SLOT_COUNT);

			var kaiWorkGroupSize = FindWorkGroupSize2D(widthKaiDividers, heightKaiDividers);
			_kaiProcessingWorkGroupSize.X = kaiWorkGroupSize.X;
			_kaiProcessingWorkGroupSize.Y = kaiWorkGroupSize.Y;
			// The kai counts are truncated to int in ProcessLimit3, so they are exact only for
			// sizes that divide KAIN and SLOT_COUNT; KAIN 50 has the divisors 1, 2, 5, 10, 25 and
			// 50.
			_kaiProcessingWorkGroupCount.X = (float) KAIN / kaiWorkGroupSize.X;
			_kaiProcessingWorkGroupCount.Y = (float) GlobalData.SLOT_COUNT / kaiWorkGroupSize.Y;

			var timeDividers = MathHelper.FindNumberDividers(TIME1);

			int timeWorkGroupSize = FindWorkGroupSize1D(timeDividers);
			_timeProcessingWorkGroupSize = timeWorkGroupSize;
			// For example, a time group size of 40 gives 200 / 40 = 5 groups.
			_timeProcessingWorkGroupCount = TIME1 / timeWorkGroupSize;
		}

		/// <summary>
		/// Runs the four limit3 passes in a fixed order. The first two bind disjoint buffers, so
		/// one barrier after the second covers both before the third binds all four of their
		/// buffers.
		/// </summary>
		private void ProcessLimit3()
		{
			_limit3Program1.Enable();
			_shBuffer.EnableBinding(0); // Sh
			_variableParamsBuffer.EnableBinding(1); // max_index, mean

			// process one
			GL.DispatchCompute(1, 1, 1);

			_limit3Program2.Enable();
			_zaBuffer.EnableBinding(0); // Za
			_zaStdBuffer.EnableBinding(1); // Zast

			// process one
			GL.DispatchCompute(1, 1, 1);
			// A single barrier for both preceding single-group passes.
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

			_limit3Program3.Enable();
			_zaBuffer.EnableBinding(0); // Za
			_zaStdBuffer.EnableBinding(1); // Zast
			_shBuffer.EnableBinding(2); // Sh
			_variableParamsBuffer.EnableBinding(3); // max_index, mean
			_kaiBuffer.EnableBinding(4); // Kai

			// process all
			GL.DispatchCompute((int) _kaiProcessingWorkGroupCount.X, (int) _kaiProcessingWorkGroupCount.Y, 1);
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

			_limit3Program4.Enable();
			_kaiBuffer.EnableBinding(0); // Kai
			_kaBuffer.EnableBinding(1); // Ka

			// process one
			GL.DispatchCompute(1, 1, 1);
			// Ka must be settled before limit4 binds it in Process.
			GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
		}
	}
}
