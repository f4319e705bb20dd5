/*
 * Runs the matrix-mode reconstruction on the GPU. Preparation, normalisation and wave elimination
 * receive only InputBuffer, filtration writes to a complex buffer, and SAFT fills OutputBuffer.
 * Slice and screen stages are not run by Reconstruct; four public methods instead produce a single
 * slice or an index range from OutputBuffer afterwards, and each throws until reconstruction is
 * done. When benchmarking is enabled, each pipeline stage is timed between GL.Finish calls into
 * DebugLog.
 */
using System;
using Android.Content;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Stages;
using Jalbetor.Ogl.Compute.Stages.Matrix;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Compute.Reconstructors
{
    public class MatrixReconstructor : Reconstructor
    {
        private readonly PreparationStage _prepareStage;
        private readonly NormalizationStage _normStage;
        private readonly WaveEliminationStage _waveStage;
        private readonly FiltrationStage _filterStage;
        private readonly SaftStage _saftStage;
        private readonly SliceStage _sliceStage;
        private readonly ScreenStage _screenStage;
        
        private StorageBufferObject _complexBuffer;
        
        /// <summary>
        /// 2^21 * 2 = 4194304 floats, so InputBuffer is 16777216 bytes; the complex buffer below is
        /// 2 * 4096 * 4096 = 33554432 bytes, twice that.
        /// </summary>
        public MatrixReconstructor(Context context) : base(context, (int)Math.Pow(2, 21) * 2)
        {
            _prepareStage = new PreparationStage(context, this);
            _normStage = new NormalizationStage(context, this);
            _waveStage = new WaveEliminationStage(context, this);
            _filterStage = new FiltrationStage(context, this);
            _saftStage = new SaftStage(context, this);
            _sliceStage = new SliceStage(context, this);
            _screenStage = new ScreenStage(context, this);
            Stages.AddRange(new Stage[] { _prepareStage, _normStage, _waveStage, _filterStage, _saftStage, _sliceStage, _screenStage });

            // No timing keys exist for the slice and screen stages, because they run outside
            // Reconstruct.
            DebugLog.Add("PREP", 0);
            DebugLog.Add("NORM", 0);
            DebugLog.Add("WAVE", 0);
            DebugLog.Add("GAUS", 0);
            DebugLog.Add("SAFT", 0);
        }

        public override void Init()
        {
            var imageWidth = SaftConfig.ImageWidth;
            var imageHeight = SaftConfig.ImageHeight;

            _complexBuffer?.Dispose();
            _complexBuffer = StorageBufferObject.CreateEmpty(2 * 4096 * 4096, BufferUsage.DynamicCopy);

            OutputBuffer?.Dispose();
            // Holds width * height * 41 values of 4 bytes each.
            OutputBuffer = StorageBufferObject.CreateEmpty(imageWidth * imageHeight * 41 * 4, BufferUsage.DynamicCopy);

            base.Init();
        }

        public override void Dispose()
        {
            _complexBuffer?.Dispose();

            base.Dispose();
        }

        public override void Reconstruct(SaftConfig config)
        {
            var isDebug = Debug;

            if (isDebug)
            {
                GL.Finish();
                Watcher.Restart();
            }

            // The first three stages receive only InputBuffer, so anything they produce lands in
            // that buffer and the data from LoadData is not kept separately.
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

            _waveStage.Process(config, InputBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["WAVE"] = Watcher.ElapsedMilliseconds;
                Watcher.Restart();
            }

            _filterStage.Process(config, InputBuffer, _complexBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["GAUS"] = Watcher.ElapsedMilliseconds;
                Watcher.Restart();
            }

            // After this, OutputBuffer holds the full result that the slice and range methods
            // read.
            _saftStage.Process(config, _complexBuffer, OutputBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["SAFT"] = Watcher.ElapsedMilliseconds;
            }
            
            base.Reconstruct(config);
        }

        /// <summary>
        /// Passes OutputBuffer and the slice index to the slice stage and returns its buffer; the
        /// index is not range-checked here.
        /// </summary>
        public StorageBufferObject ReconstructBSlice(SaftConfig config, int sliceIndex)
        {
            if (!IsReconstructed)
                throw new Exception("Reconstruction not done.");
            
            return _sliceStage.ProcessSlice(config, OutputBuffer, sliceIndex);
        }
        
        /// <summary>
        /// Range variant of the slice extraction; startIndex and endIndex are passed through
        /// unchecked.
        /// </summary>
        public StorageBufferObject ReconstructBRange(SaftConfig config, int startIndex, int endIndex)
        {
            if (!IsReconstructed)
                throw new Exception("Reconstruction not done.");
            
            return _sliceStage.ProcessRange(config, OutputBuffer, startIndex, endIndex);
        }

        /// <summary>
        /// Same slice selection, but handled by the screen stage instead of the slice stage.
        /// </summary>
        public StorageBufferObject GenerateBSlice(SaftConfig config, int sliceIndex)
        {
            if (!IsReconstructed)
                throw new Exception("Reconstruction not done.");
            
            return _screenStage.ProcessSlice(config, OutputBuffer, sliceIndex);
        }
        
        public StorageBufferObject GenerateBRange(SaftConfig config, int startIndex, int endIndex)
        {
            if (!IsReconstructed)
                throw new Exception("Reconstruction not done.");
            
            return _screenStage.ProcessRange(config, OutputBuffer, startIndex, endIndex);
        }
    }
}
