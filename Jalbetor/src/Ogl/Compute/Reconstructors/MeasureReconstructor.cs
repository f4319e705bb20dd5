/*
 * Computes a measurement rather than an image. The input is prepared and normalised in place, then
 * a compute stage writes its result into an 8-byte OutputBuffer. Read returns that result as
 * MeasureData. Read depends on Reconstruct having run, because ReadData returns null otherwise.
 */
using System;
using Android.Content;
using Jalbetor.Classes;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Stages;
using Jalbetor.Ogl.Compute.Stages.Measure;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Compute.Reconstructors
{
    public class MeasureReconstructor : Reconstructor
    {
        private readonly PreparationStage _prepareStage;
        private readonly NormalizationStage _normStage;
        private readonly ComputeStage _computeStage;

        /// <summary>
        /// Same input length as the array mode, 114688 floats.
        /// </summary>
        public MeasureReconstructor(Context context) : base(context, (int)Math.Pow(2, 14) * 7)
        {
            _prepareStage = new PreparationStage(context, this);
            _normStage = new NormalizationStage(context, this);
            _computeStage = new ComputeStage(context, this);
            Stages.AddRange(new Stage[] { _prepareStage, _normStage, _computeStage });

            DebugLog.Add("PREP", 0);
            DebugLog.Add("NORM", 0);
            DebugLog.Add("MEAS", 0);
        }

        public override void Init()
        {
            OutputBuffer?.Dispose();
            // 8 bytes, which is room for two 4-byte floats.
            OutputBuffer = StorageBufferObject.CreateEmpty(8, BufferUsage.DynamicCopy);
            
            base.Init();
        }

        public override void Reconstruct(SaftConfig config)
        {
            var isDebug = Debug;

            if (isDebug)
            {
                GL.Finish();
                Watcher.Restart();
            }

            _prepareStage.Process(config, InputBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["PREP"] = Watcher.ElapsedMilliseconds;
                Watcher.Restart();
            }

            _normStage.Process(config, InputBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["NORM"] = Watcher.ElapsedMilliseconds;
                Watcher.Restart();
            }

            // The compute stage reads the normalised input and writes the two output values.
            _computeStage.Process(config, InputBuffer, OutputBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["MEAS"] = Watcher.ElapsedMilliseconds;
            }

            base.Reconstruct(config);
        }

        public MeasureData Read()
        {
            // If no reconstruction has run, ReadData returns null and MeasureData is constructed
            // with null.
            return new MeasureData(ReadData());
        }
    }
}
