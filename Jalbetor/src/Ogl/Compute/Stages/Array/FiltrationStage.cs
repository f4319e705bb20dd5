/*
 * Runs one compute-shader pass over two caller-supplied storage buffers, with a per-call transfer
 * table and a fixed 4096-entry curve as extra inputs. Init builds both side buffers and the
 * program. CalculateLimits sizes the dispatch grid over 4096 samples by 28 rows. Process binds
 * everything and dispatches.
 */
using System;
using CoreLibrary.Utils;
using Android.Content;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;
using OpenTK;
using OpenTK.Graphics.ES31;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Ogl.Compute.Stages.Array;

public class FiltrationStage : Stage
{
    private StorageBufferObject _gptfBuffer;
    private StorageBufferObject _pefBuffer;
    private ShaderProgram _program;

    private Vector2 _processingWorkGroupSize;
    private Vector2 _processingWorkGroupCount;

    public FiltrationStage(Context context, ArrayReconstructor renderer) : base(context, renderer)
    {
    }
    public override void Init()
    {
        base.Init();

        _gptfBuffer?.Dispose();
        // Holds SaftConfig.FILTER_LENGTH pairs of floats and is refilled from config on every
        // Process call. Any earlier buffer is disposed first, so calling Init again does not leak
        // GPU memory.
        _gptfBuffer = StorageBufferObject.CreateEmpty(sizeof(float) * SaftConfig.FILTER_LENGTH * 2);

        _pefBuffer?.Dispose();
        _pefBuffer = StorageBufferObject.CreateEmpty(sizeof(float) * 4096, BufferUsage.StaticDraw);
        // Filled once here because the curve depends only on the sample count, not on the config.
        _pefBuffer.Update(CalculatePulseEchoFunction(4096));

        var buffer = "#define VECTOR_LENGTH 4096\n";
        buffer += "#define FILTER_LENGTH 128\n";
        buffer += "#define FILTER_SHIFT -62\n";
        buffer += ShaderSource("saft/array/gauss.comp");
        _program?.Dispose();
        // Reads _processingWorkGroupSize, so CalculateLimits must have run before this line;
        // otherwise the program gets the default zero vector as its group size.
        _program = ShaderProgram.Create(buffer, _processingWorkGroupSize);
    }

    public override void Process(SaftConfig config, params StorageBufferObject[] buffers)
    {
        // Input goes to binding 0 and the second buffer to binding 3. With fewer than two buffers
        // the pass is skipped without any error.
        if (buffers.Length < 2) return;
        _gptfBuffer.Update(config.GaussTransferData);

        _program.Enable();
        buffers[0].EnableBinding(0);
        _gptfBuffer.EnableBinding(1);
        _pefBuffer.EnableBinding(2);
        buffers[1].EnableBinding(3);
        GL.DispatchCompute((int)_processingWorkGroupCount.X, (int)_processingWorkGroupCount.Y, 1);
        // Makes this dispatch's shader-storage writes visible to the next pass that reads these
        // buffers.
        GL.MemoryBarrier(MemoryBarrierMask.ShaderStorageBarrierBit);
    }

    public override void Dispose()
    {
        _gptfBuffer?.Dispose();
        _pefBuffer?.Dispose();
        _program?.Dispose();
    }

    protected override void CalculateLimits()
    {
        // Only divisors are offered, so that 4096 and 28 split into whole work groups. For
        // example, a chosen size of 64 × 4 gives 64 × 7 groups.
        var availableAscanThreadNumbers = MathHelper.FindNumberDividers(4096);
        var availableSensorThreadNumbers = MathHelper.FindNumberDividers(28);
        var workGroupSize = FindWorkGroupSize2D(availableAscanThreadNumbers, availableSensorThreadNumbers);
        _processingWorkGroupSize.X = workGroupSize.X;
        _processingWorkGroupSize.Y = workGroupSize.Y;
        _processingWorkGroupCount.X = 4096f / workGroupSize.X;
        _processingWorkGroupCount.Y = 28f / workGroupSize.Y;
    }

    private static float[] CalculatePulseEchoFunction(int sampleCount)
    {
        var result = new float[sampleCount];
        for (var i = 0; i < sampleCount; i++)
        {
            // f(i) = 1 − exp(−ln2·((i+1)/60)^15). It is about 0.044 at i = 49 and exactly 0.5 at i
            // = 59, where (i+1)/60 = 1. By i = 65 it is about 0.945, because the 15th power makes
            // the rise steep.
            var exp = -Math.Log(2) * Math.Pow((i + 1) / 60f, 15);
            result[i] = 1f - (float)Math.Exp(exp);
        }

        return result;
    }
}
