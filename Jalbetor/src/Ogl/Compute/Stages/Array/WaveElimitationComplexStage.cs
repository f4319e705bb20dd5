/*
 * Runs a chain of compute-shader passes over one caller-supplied buffer, organized around the 28
 * sensor-index pairs (k, s) with 0 ≤ k < s < 8. The constructor numbers these pairs and splits
 * them by index distance into groups 1, 2, 3 and 4–7. Init bakes those lists into shader source
 * and reads the work-group sizes, so CalculateLimits must run first. Process fills a seven-row
 * scratch buffer, then for each group in turn runs a per-sample pass, a per-time pass, the shared
 * four-pass threshold chain and a final per-time pass. Every group reuses the same scratch
 * buffers, so the order of passes and barriers matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES31;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Ogl.Compute.Stages.Array;

public class WaveElimitationComplexStage : Stage
{
    /// <summary>
    /// Time samples handled per pair by the Program2/Program4 grids and the threshold step. It
    /// sizes _zaBuffer at 200 × 28 floats and is the X extent of every time grid.
    /// </summary>
    private const int TIME1 = 200;
    /// <summary>
    /// Second extent of the threshold step. It sizes _kaiBuffer at 8 × 50 × 7 floats and sets the X
    /// extent of the sw_limit3_3 grid.
    /// </summary>
    private const int KAIN = 50;

    /// <summary>
    /// A single 4-byte value, bound by both the first and the third threshold pass.
    /// </summary>
    private StorageBufferObject _variableParamsBuffer;
    /// <summary>
    /// Seven rows of 4096 floats, filled by sw_limit0 (dispatched with 7 along Y) and bound as
    /// input by every Program1 pass.
    /// </summary>
    private StorageBufferObject _sBuffer;
    /// <summary>
    /// One 4096-float row bound by the current group's Program1, by the threshold passes and by
    /// Program4. All four groups overwrite and reuse it.
    /// </summary>
    private StorageBufferObject _shBuffer;
    /// <summary>
    /// TIME1 × 28 floats, one slot per time sample and pair. Program2 binds it, and sw_limit3_2 and
    /// sw_limit3_3 bind it afterwards.
    /// </summary>
    private StorageBufferObject _zaBuffer;
    private StorageBufferObject _zaStdBuffer;
    private StorageBufferObject _kaiBuffer;
    /// <summary>
    /// 28 floats, one per pair, bound by the last threshold pass and then by each group's Program4.
    /// </summary>
    private StorageBufferObject _kaBuffer;
    private ShaderProgram _limit0Program;
    private ShaderProgram _s1LimitProgram1;
    private ShaderProgram _s2LimitProgram1;
    private ShaderProgram _s3LimitProgram1;
    private ShaderProgram _mLimitProgram1;
    private ShaderProgram _s1LimitProgram2;
    private ShaderProgram _s2LimitProgram2;
    private ShaderProgram _s3LimitProgram2;
    private ShaderProgram _mLimitProgram2;
    private ShaderProgram _limit3Program1;
    private ShaderProgram _limit3Program2;
    private ShaderProgram _limit3Program3;
    private ShaderProgram _limit3Program4;
    private ShaderProgram _s1LimitProgram4;
    private ShaderProgram _s2LimitProgram4;
    private ShaderProgram _s3LimitProgram4;
    private ShaderProgram _mLimitProgram4;

    private int _sampleProcessingWorkGroupSize;
    private int _sampleProcessingWorkGroupCount;

    private Vector2 _kaiProcessingWorkGroupSize;
    private Vector2 _kaiProcessingWorkGroupCount;

    private Vector2 _s1TimeProcessingWorkGroupSize;
    private Vector2 _s1TimeProcessingWorkGroupCount;

    private Vector2 _s2TimeProcessingWorkGroupSize;
    private Vector2 _s2TimeProcessingWorkGroupCount;

    private Vector2 _s3TimeProcessingWorkGroupSize;
    private Vector2 _s3TimeProcessingWorkGroupCount;

    private Vector2 _mTimeProcessingWorkGroupSize;
    private Vector2 _mTimeProcessingWorkGroupCount;

    /// <summary>
    /// Start offset of each first-sensor block in the 28-pair numbering. Block k holds 7 − k pairs.
    /// </summary>
    private readonly int[] _ascanCountPerIteration;

    /// <summary>
    /// Pair numbers whose sensor indices differ by 1, 2, 3 or 4 to 7. _mSignificantIndexAscan
    /// stores the matching distance for each _mSignificantAscan entry, in the same order.
    /// </summary>
    private readonly List<int> _s1SignificantAscan = new();
    private readonly List<int> _s2SignificantAscan = new();
    private readonly List<int> _s3SignificantAscan = new();
    private readonly List<int> _mSignificantAscan = new();
    private readonly List<int> _mSignificantIndexAscan = new();

    public WaveElimitationComplexStage(Context context, ArrayReconstructor renderer) : base(context, renderer)
    {
        _ascanCountPerIteration = new int[7];
        _ascanCountPerIteration[0] = 0;
        // Running sum of 7, 6, 5, 4, 3, 2, giving [0, 7, 13, 18, 22, 25, 27]. Pair (k, s)
        // therefore has number offset[k] + (s − k − 1).
        for (var it = 1; it < _ascanCountPerIteration.Length; it++)
            _ascanCountPerIteration[it] = _ascanCountPerIteration[it - 1] + (8 - it);

        // Walks every pair in the same order as the offsets, so the numbers run 0 to 27. Distance
        // 1 gets [0, 7, 13, 18, 22, 25, 27], distance 2 gets [1, 8, 14, 19, 23, 26] and distance 3
        // gets [2, 9, 15, 20, 24].
        int ascanNumber = -1;
        for (int k = 0; k < 7; k++)
        {
            for (int s = k + 1; s < 8; s++)
            {
                ascanNumber++;
                int diff = s - k;
                if (diff == 1) _s1SignificantAscan.Add(ascanNumber);
                if (diff == 2) _s2SignificantAscan.Add(ascanNumber);
                if (diff == 3) _s3SignificantAscan.Add(ascanNumber);
                if (diff is >= 4 and <= 7)
                {
                    // The M lists end up as [3, 4, 5, 6, 10, 11, 12, 16, 17, 21], with distances
                    // [4, 5, 6, 7, 4, 5, 6, 4, 5, 4].
                    _mSignificantAscan.Add(ascanNumber);
                    _mSignificantIndexAscan.Add(diff);
                }
            }
        }
    }
    public override void Init()
    {
        base.Init();

        // Every buffer and program is disposed before being recreated, so repeated Init calls
        // replace GPU objects instead of leaking them.
        _variableParamsBuffer?.Dispose();
        _variableParamsBuffer = StorageBufferObject.CreateEmpty(4);

        _sBuffer?.Dispose();
        _sBuffer = StorageBufferObject.CreateEmpty(sizeof(float) * 4096 * 7);

        _shBuffer?.Dispose();
        _shBuffer = StorageBufferObject.CreateEmpty(sizeof(float) * 4096);

        _zaBuffer?.Dispose();
        _zaBuffer = StorageBufferObject.CreateEmpty(sizeof(float) * TIME1 * 28);

        _zaStdBuffer?.Dispose();
        _zaStdBuffer = StorageBufferObject.CreateEmpty(sizeof(float) * 28);

        _kaiBuffer?.Dispose();
        _kaiBuffer = StorageBufferObject.CreateEmpty(sizeof(float) * 8 * KAIN * 7);

        _kaBuffer?.Dispose();
        _kaBuffer = StorageBufferObject.CreateEmpty(sizeof(float) * 28);

        string header = "";
        header += "#define VECTOR_LENGTH 4096\n";
        header += "#define SENSOR_COUNT 8\n";
        // Emits a GLSL constant array, "int c_ns[7] = int[](0, 7, 13, 18, 22, 25, 27);". Only
        // sw_limit0 gets this header.
        header += $"int c_ns[{_ascanCountPerIteration.Length}] = int[]({string.Join(", ", _ascanCountPerIteration)});\n";

        string buffer = header + ShaderSource("saft/array/sw_limit0.comp");
        _limit0Program?.Dispose();
        // The Y and Z extents are 1 in the group size; the seven rows come from the dispatch count
        // of 7 in Process.
        _limit0Program = ShaderProgram.Create(buffer, _sampleProcessingWorkGroupSize, 1, 1);
        Dictionary<string, string> commandItems = new Dictionary<string, string>
        {
            { "VECTOR_LENGTH", 4096.ToString() },
            { "SENSOR_STEP", MathHelper.FormatNumber(25d, 1) },
        };

        buffer = ToShaderDefineCommands(commandItems) + ShaderSource("saft/array/sw_limit1.comp");
        _s1LimitProgram1?.Dispose();
        // The three single-distance Program1 builds use identical source. They differ only by the
        // u_sensorIndex uniform (0, 1, 2) that Process sets before each dispatch.
        _s1LimitProgram1 = ShaderProgram.Create(buffer, _sampleProcessingWorkGroupSize, 1, 1);

        buffer = ToShaderDefineCommands(commandItems) + ShaderSource("saft/array/sw_limit1.comp");
        _s2LimitProgram1?.Dispose();
        _s2LimitProgram1 = ShaderProgram.Create(buffer, _sampleProcessingWorkGroupSize, 1, 1);

        buffer = ToShaderDefineCommands(commandItems) + ShaderSource("saft/array/sw_limit1.comp");
        _s3LimitProgram1?.Dispose();
        _s3LimitProgram1 = ShaderProgram.Create(buffer, _sampleProcessingWorkGroupSize, 1, 1);

        // The M build adds MULTI and a sensor range of 4 to 7, matching the distances gathered
        // into the M lists. Process sets no u_sensorIndex for it.
        buffer = ToShaderDefineCommands(commandItems) + "#define MULTI\n#define SENSOR_START 4\n#define SENSOR_END 7\n" + ShaderSource("saft/array/sw_limit1.comp");
        _mLimitProgram1?.Dispose();
        _mLimitProgram1 = ShaderProgram.Create(buffer, _sampleProcessingWorkGroupSize, 1, 1);

        commandItems = new Dictionary<string, string>
        {
            { "VECTOR_LENGTH", 4096.ToString() },
            { "SENSOR_STEP", MathHelper.FormatNumber(25d, 1) },
            { "TIME1", TIME1.ToString() },
        };

        // Bakes this group's pair numbers into the shader as u_sigAscans. The grid is TIME1 along
        // X by the list length along Y, so for distance 1 that is 200 × 7 invocations.
        buffer = ToShaderDefineCommands(commandItems) + $"int u_sigAscans[{_s1SignificantAscan.Count}] = int[]({string.Join(", ", _s1SignificantAscan)});\n" + ShaderSource("saft/array/sw_limit2.comp");
        _s1LimitProgram2?.Dispose();
        _s1LimitProgram2 = ShaderProgram.Create(buffer, _s1TimeProcessingWorkGroupSize);

        buffer = ToShaderDefineCommands(commandItems) + $"int u_sigAscans[{_s2SignificantAscan.Count}] = int[]({string.Join(", ", _s2SignificantAscan)});\n" + ShaderSource("saft/array/sw_limit2.comp");
        _s2LimitProgram2?.Dispose();
        _s2LimitProgram2 = ShaderProgram.Create(buffer, _s2TimeProcessingWorkGroupSize);

        buffer = ToShaderDefineCommands(commandItems) + $"int u_sigAscans[{_s3SignificantAscan.Count}] = int[]({string.Join(", ", _s3SignificantAscan)});\n" + ShaderSource("saft/array/sw_limit2.comp");
        _s3LimitProgram2?.Dispose();
        _s3LimitProgram2 = ShaderProgram.Create(buffer, _s3TimeProcessingWorkGroupSize);

        // The M build also carries u_sigIndexAscans, the per-pair distance list, index-aligned
        // with u_sigAscans.
        buffer = ToShaderDefineCommands(commandItems) + $"#define MULTI\nint u_sigAscans[{_mSignificantAscan.Count}] = int[]({string.Join(", ", _mSignificantAscan)});\nint u_sigIndexAscans[{_mSignificantIndexAscan.Count}] = int[]({string.Join(", ", _mSignificantIndexAscan)});\n" + ShaderSource("saft/array/sw_limit2.comp");
        _mLimitProgram2?.Dispose();
        _mLimitProgram2 = ShaderProgram.Create(buffer, _mTimeProcessingWorkGroupSize);

        commandItems = new Dictionary<string, string>
        {
            { "TIME1", TIME1.ToString() },
            { "KAIN", KAIN.ToString() },
        };
        buffer = ToShaderDefineCommands(commandItems) + ShaderSource("saft/array/sw_limit3_1.comp");
        _limit3Program1?.Dispose();
        // Built as a single invocation and always dispatched as 1 × 1 × 1.
        _limit3Program1 = ShaderProgram.Create(buffer, 1, 1, 1);

        buffer = ToShaderDefineCommands(commandItems) + ShaderSource("saft/array/sw_limit3_2.comp");
        _limit3Program2?.Dispose();
        // One group of 28 invocations, the same count as the entries in _zaStdBuffer and
        // _kaBuffer.
        _limit3Program2 = ShaderProgram.Create(buffer, 28, 1, 1);

        buffer = ToShaderDefineCommands(commandItems) + ShaderSource("saft/array/sw_limit3_3.comp");
        _limit3Program3?.Dispose();
        // Covers KAIN × 28 using the divisor-based sizes from CalculateLimits.
        _limit3Program3 = ShaderProgram.Create(buffer, _kaiProcessingWorkGroupSize);

        buffer = ToShaderDefineCommands(commandItems) + ShaderSource("saft/array/sw_limit3_4.comp");
        _limit3Program4?.Dispose();
        _limit3Program4 = ShaderProgram.Create(buffer, 28, 1, 1);

        commandItems = new Dictionary<string, string>
        {
            { "VECTOR_LENGTH", 4096.ToString() },
            { "SENSOR_STEP", MathHelper.FormatNumber(25d, 1) },
        };

        // The Program4 builds reuse the same pair lists but have no TIME1 define. Process
        // dispatches them over the same time grids as the matching Program2.
        buffer = ToShaderDefineCommands(commandItems) + $"int u_sigAscans[{_s1SignificantAscan.Count}] = int[]({string.Join(", ", _s1SignificantAscan)});\n" + ShaderSource("saft/array/sw_limit4.comp");
        _s1LimitProgram4?.Dispose();
        _s1LimitProgram4 = ShaderProgram.Create(buffer, _s1TimeProcessingWorkGroupSize);

        buffer = ToShaderDefineCommands(commandItems) + $"int u_sigAscans[{_s2SignificantAscan.Count}] = int[]({string.Join(", ", _s2SignificantAscan)});\n" + ShaderSource("saft/array/sw_limit4.comp");
        _s2LimitProgram4?.Dispose();
        _s2LimitProgram4 = ShaderProgram.Create(buffer, _s2TimeProcessingWorkGroupSize);

        buffer = ToShaderDefineCommands(commandItems) + $"int u_sigAscans[{_s3SignificantAscan.Count}] = int[]({string.Join(", ", _s3SignificantAscan)});\n" + ShaderSource("saft/array/sw_limit4.comp");
        _s3LimitProgram4?.Dispose();
        _s3LimitProgram4 = ShaderProgram.Create(buffer, _s3TimeProcessingWorkGroupSize);

        buffer = ToShaderDefineCommands(commandItems) + $"#define MULTI\nint u_sigAscans[{_mSignificantAscan.Count}] = int[]({string.Join(", ", _mSignificantAscan)});\nint u_sigIndexAscans[{_mSignificantIndexAscan.Count}] = int[]({string.Join(", ", _mSignificantIndexAscan)});\n" + ShaderSource("saft/array/sw_limit4.comp");
        _mLimitProgram4?.Dispose();
        _mLimitProgram4 = ShaderProgram.Create(buffer, _mTimeProcessingWorkGroupSize);
    }

    public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
    {
        // Does nothing when the compensation flag is off or no buffer is passed. buffers[0] is the
        // only external buffer, and different passes bind it to different slots.
        if (buffers.Length < 1 || !config.UseSWCompensation) return;

        _limit0Program.Enable();
        buffers[0].EnableBinding(0);
        _sBuffer.EnableBinding(1);
        // X covers 4096 samples and Y covers the 7 rows, so all of _sBuffer is filled before any
        // group starts.
        GL.DispatchCompute(_sampleProcessingWorkGroupCount, 7, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

        // Read once, so all four groups use the same values. Speed is passed to the shaders as a
        // float and delay as an int.
        int speed = config.Speed;
        int delay = config.Delay;

        // Один
        _s1LimitProgram1.Enable();
        _s1LimitProgram1.SetUniform("u_sensorIndex", 0);
        _s1LimitProgram1.SetUniform("u_speed", (float)speed);
        _s1LimitProgram1.SetUniform("u_delay", delay);
        _sBuffer.EnableBinding(0);
        _shBuffer.EnableBinding(1);
        // No barrier here. The next dispatch binds only buffers[0] and _zaBuffer, and the barrier
        // after it also orders this _shBuffer write before the threshold passes.
        GL.DispatchCompute(_sampleProcessingWorkGroupCount, 1, 1);

        _s1LimitProgram2.Enable();
        buffers[0].EnableBinding(0);
        _zaBuffer.EnableBinding(1);
        GL.DispatchCompute((int)_s1TimeProcessingWorkGroupCount.X,
            (int)_s1TimeProcessingWorkGroupCount.Y, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

        // Трешхолд
        ProcessLimit3();

        _s1LimitProgram4.Enable();
        _shBuffer.EnableBinding(0);
        _kaBuffer.EnableBinding(1);
        // buffers[0] moves to slot 2 here instead of slot 0, so the sw_limit4 binding layout must
        // match this order.
        buffers[0].EnableBinding(2);
        GL.DispatchCompute((int)_s1TimeProcessingWorkGroupCount.X,
            (int)_s1TimeProcessingWorkGroupCount.Y, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

        // Два
        _s2LimitProgram1.Enable();
        // Same chain as distance 1, but with sensor index 1 and the distance-2 grid. It overwrites
        // the shared scratch buffers, so it runs only after the previous group's final barrier.
        _s2LimitProgram1.SetUniform("u_sensorIndex", 1);
        _s2LimitProgram1.SetUniform("u_speed", (float)speed);
        _s2LimitProgram1.SetUniform("u_delay", delay);
        _sBuffer.EnableBinding(0);
        _shBuffer.EnableBinding(1);
        GL.DispatchCompute(_sampleProcessingWorkGroupCount, 1, 1);

        _s2LimitProgram2.Enable();
        buffers[0].EnableBinding(0);
        _zaBuffer.EnableBinding(1);
        GL.DispatchCompute((int)_s2TimeProcessingWorkGroupCount.X,
            (int)_s2TimeProcessingWorkGroupCount.Y, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

        // Трешхолд
        ProcessLimit3();

        _s2LimitProgram4.Enable();
        _shBuffer.EnableBinding(0);
        _kaBuffer.EnableBinding(1);
        buffers[0].EnableBinding(2);
        GL.DispatchCompute((int)_s2TimeProcessingWorkGroupCount.X,
            (int)_s2TimeProcessingWorkGroupCount.Y, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

        // Три
        _s3LimitProgram1.Enable();
        // Distance-3 chain with sensor index 2, again reusing the shared scratch buffers.
        _s3LimitProgram1.SetUniform("u_sensorIndex", 2);
        _s3LimitProgram1.SetUniform("u_speed", (float)speed);
        _s3LimitProgram1.SetUniform("u_delay", delay);
        _sBuffer.EnableBinding(0);
        _shBuffer.EnableBinding(1);
        GL.DispatchCompute(_sampleProcessingWorkGroupCount, 1, 1);

        _s3LimitProgram2.Enable();
        buffers[0].EnableBinding(0);
        _zaBuffer.EnableBinding(1);
        GL.DispatchCompute((int)_s3TimeProcessingWorkGroupCount.X,
            (int)_s3TimeProcessingWorkGroupCount.Y, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

        // Трешхолд
        ProcessLimit3();

        _s3LimitProgram4.Enable();
        _shBuffer.EnableBinding(0);
        _kaBuffer.EnableBinding(1);
        buffers[0].EnableBinding(2);
        GL.DispatchCompute((int)_s3TimeProcessingWorkGroupCount.X,
            (int)_s3TimeProcessingWorkGroupCount.Y, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

        // M
        _mLimitProgram1.Enable();
        // The M Program1 gets no sensor index, because its range comes from the
        // SENSOR_START/SENSOR_END defines. Unlike the other groups, its Program2 and Program4 also
        // receive u_speed.
        _mLimitProgram1.SetUniform("u_speed", (float)speed);
        _mLimitProgram1.SetUniform("u_delay", delay);
        _sBuffer.EnableBinding(0);
        _shBuffer.EnableBinding(1);
        GL.DispatchCompute(_sampleProcessingWorkGroupCount, 1, 1);

        _mLimitProgram2.Enable();
        _mLimitProgram2.SetUniform("u_speed", (float)speed);
        buffers[0].EnableBinding(0);
        _zaBuffer.EnableBinding(1);
        GL.DispatchCompute((int)_mTimeProcessingWorkGroupCount.X,
            (int)_mTimeProcessingWorkGroupCount.Y, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

        // Трешхолд
        ProcessLimit3();

        _mLimitProgram4.Enable();
        _mLimitProgram4.SetUniform("u_speed", (float)speed);
        _shBuffer.EnableBinding(0);
        _kaBuffer.EnableBinding(1);
        buffers[0].EnableBinding(2);
        GL.DispatchCompute((int)_mTimeProcessingWorkGroupCount.X,
            (int)_mTimeProcessingWorkGroupCount.Y, 1);
    }

    /// <summary>
    /// Shared threshold chain, called once per group. Each call works only on the current contents
    /// of the scratch buffers and leaves its last output bound alongside _kaBuffer.
    /// </summary>
    private void ProcessLimit3()
    {
        _limit3Program1.Enable();
        _shBuffer.EnableBinding(0);
        _variableParamsBuffer.EnableBinding(1);
        // No barrier yet. The next pass binds only _zaBuffer and _zaStdBuffer, and the barrier
        // after it orders both writes before the third pass, which binds all of them.
        GL.DispatchCompute(1, 1, 1);

        _limit3Program2.Enable();
        _zaBuffer.EnableBinding(0);
        _zaStdBuffer.EnableBinding(1);
        GL.DispatchCompute(1, 1, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

        _limit3Program3.Enable();
        _zaBuffer.EnableBinding(0);
        _zaStdBuffer.EnableBinding(1);
        _shBuffer.EnableBinding(2);
        _variableParamsBuffer.EnableBinding(3);
        _kaiBuffer.EnableBinding(4);
        // Grid of KAIN by 28. For example, a chosen group size of 10 × 4 gives 5 × 7 groups.
        GL.DispatchCompute((int)_kaiProcessingWorkGroupCount.X,
            (int)_kaiProcessingWorkGroupCount.Y, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);

        _limit3Program4.Enable();
        _kaiBuffer.EnableBinding(0);
        _kaBuffer.EnableBinding(1);
        // A single group of 28 invocations that binds both _kaiBuffer and _kaBuffer.
        GL.DispatchCompute(1, 1, 1);
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
    }

    /// <summary>
    /// Releases all 7 buffers and 17 programs. The null checks let it run even if Init never did.
    /// </summary>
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
        _s1LimitProgram1?.Dispose();
        _s2LimitProgram1?.Dispose();
        _s3LimitProgram1?.Dispose();
        _mLimitProgram1?.Dispose();
        _s1LimitProgram2?.Dispose();
        _s2LimitProgram2?.Dispose();
        _s3LimitProgram2?.Dispose();
        _mLimitProgram2?.Dispose();
        _limit3Program1?.Dispose();
        _limit3Program2?.Dispose();
        _limit3Program3?.Dispose();
        _limit3Program4?.Dispose();
        _s1LimitProgram4?.Dispose();
        _s2LimitProgram4?.Dispose();
        _s3LimitProgram4?.Dispose();
        _mLimitProgram4?.Dispose();
    }

    protected override void CalculateLimits()
    {
        var availableAscanThreadNumbers = MathHelper.FindNumberDividers(4096);
        // The size comes from divisors of 4096, so the count divides exactly. For example, a size
        // of 128 gives 32 groups.
        var workGroupSize = FindWorkGroupSize1D(availableAscanThreadNumbers);
        _sampleProcessingWorkGroupSize = workGroupSize;
        _sampleProcessingWorkGroupCount = 4096 / workGroupSize;

        // Pairs divisors of KAIN (50) with divisors of 28, so both axes of the sw_limit3_3 grid
        // divide evenly.
        var kaiProcessingAvailableZA1ThreadNumbers = MathHelper.FindNumberDividers(KAIN);
        var kaiProcessingAvailableZASigAscanThreadNumbers = MathHelper.FindNumberDividers( 28);
        var kaiProcessingWorkGroup = FindWorkGroupSize2D(
            kaiProcessingAvailableZA1ThreadNumbers, kaiProcessingAvailableZASigAscanThreadNumbers);
        _kaiProcessingWorkGroupSize.X = kaiProcessingWorkGroup.X;
        _kaiProcessingWorkGroupSize.Y = kaiProcessingWorkGroup.Y;
        _kaiProcessingWorkGroupCount.X = KAIN / kaiProcessingWorkGroup.X;
        _kaiProcessingWorkGroupCount.Y = 28 / kaiProcessingWorkGroup.Y;

        var timeThreadsAvailableS1ThreadNumbers = MathHelper.FindNumberDividers(TIME1);
        // These Y divisors come from the pair counts 7, 6, 5 and 10 of the distance-1, -2, -3 and
        // M lists, in that order. Each is paired with divisors of TIME1 (200).
        var timeThreadsAvailableS2ThreadNumbers = MathHelper.FindNumberDividers(_s1SignificantAscan.Count);
        var timeThreadsAvailableS3ThreadNumbers = MathHelper.FindNumberDividers(_s2SignificantAscan.Count);
        var timeThreadsAvailableM3ThreadNumbers = MathHelper.FindNumberDividers(_s3SignificantAscan.Count);
        var timeThreadsAvailableM4ThreadNumbers = MathHelper.FindNumberDividers(_mSignificantAscan.Count);
        var s1WorkGroup = FindWorkGroupSize2D(timeThreadsAvailableS1ThreadNumbers, timeThreadsAvailableS2ThreadNumbers);
        var s2WorkGroup = FindWorkGroupSize2D(timeThreadsAvailableS1ThreadNumbers, timeThreadsAvailableS3ThreadNumbers);
        var s3WorkGroup = FindWorkGroupSize2D(timeThreadsAvailableS1ThreadNumbers, timeThreadsAvailableM3ThreadNumbers);
        var mWorkGroup = FindWorkGroupSize2D(timeThreadsAvailableS1ThreadNumbers, timeThreadsAvailableM4ThreadNumbers);
        _s1TimeProcessingWorkGroupSize.X = s1WorkGroup.X;
        _s1TimeProcessingWorkGroupSize.Y = s1WorkGroup.Y;
        // For example, if the distance-1 grid gets 8 × 7, the count is 25 × 1. Any divisor choice
        // makes both divisions exact.
        _s1TimeProcessingWorkGroupCount.X = TIME1 / s1WorkGroup.X;
        _s1TimeProcessingWorkGroupCount.Y = _s1SignificantAscan.Count / s1WorkGroup.Y;
        _s2TimeProcessingWorkGroupSize.X = s2WorkGroup.X;
        _s2TimeProcessingWorkGroupSize.Y = s2WorkGroup.Y;
        _s2TimeProcessingWorkGroupCount.X = TIME1 / s2WorkGroup.X;
        _s2TimeProcessingWorkGroupCount.Y = _s2SignificantAscan.Count / s2WorkGroup.Y;
        _s3TimeProcessingWorkGroupSize.X = s3WorkGroup.X;
        _s3TimeProcessingWorkGroupSize.Y = s3WorkGroup.Y;
        _s3TimeProcessingWorkGroupCount.X = TIME1 / s3WorkGroup.X;
        _s3TimeProcessingWorkGroupCount.Y = _s3SignificantAscan.Count / s3WorkGroup.Y;
        _mTimeProcessingWorkGroupSize.X = mWorkGroup.X;
        _mTimeProcessingWorkGroupSize.Y = mWorkGroup.Y;
        _mTimeProcessingWorkGroupCount.X = TIME1 / mWorkGroup.X;
        _mTimeProcessingWorkGroupCount.Y = (float)_mSignificantAscan.Count / mWorkGroup.Y;
    }
}
