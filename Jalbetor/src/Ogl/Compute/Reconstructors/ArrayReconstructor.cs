/*
 * Runs the array-mode reconstruction as a fixed sequence of GPU stages over buffers this class
 * owns. Raw input is prepared into a ready buffer alongside an overflow buffer. Normalisation and
 * wave elimination work on the ready buffer, filtration writes a complex buffer, SAFT reads that
 * buffer with the overflow buffer into OutputBuffer, and smoothing then runs on OutputBuffer. The
 * screen stage is not part of Reconstruct and runs only through Generate once reconstruction is
 * complete. When benchmarking is enabled, each stage is timed between GL.Finish calls and the
 * milliseconds are written to DebugLog.
 */
using System;
using Android.Content;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Stages;
using Jalbetor.Ogl.Compute.Stages.Array;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Compute.Reconstructors
{
    public class ArrayReconstructor : Reconstructor
    {
        private readonly PreparationStage _prepareStage;
        private readonly NormalizationStage _normStage;
        private readonly WaveElimitationComplexStage _waveStage;
        private readonly FiltrationStage _filterStage;
        private readonly SaftStage _saftStage;
        private readonly SmoothingStage _smoothStage;
        private readonly ScreenStage _screenStage;
        
        private StorageBufferObject _overflowBuffer;
        private StorageBufferObject _readyBuffer;
        private StorageBufferObject _complexBuffer;
        
        /// <summary>
        /// The input holds 2^14 * 7 = 114688 floats, which is 458752 bytes; the ready buffer below
        /// is the same size and the complex buffer is twice that.
        /// </summary>
        public ArrayReconstructor(Context context) : base(context, (int)Math.Pow(2, 14) * 7)
        {
            _prepareStage = new PreparationStage(context, this);
            _normStage = new NormalizationStage(context, this);
            _waveStage = new WaveElimitationComplexStage(context, this);
            _filterStage = new FiltrationStage(context, this);
            _saftStage = new SaftStage(context, this);
            _smoothStage = new SmoothingStage(context, this);
            _screenStage = new ScreenStage(context, this);
            // List order is also the order in which base Init and Dispose visit the stages.
            Stages.AddRange(new Stage[] { _prepareStage, _normStage, _waveStage, _filterStage, _saftStage, _smoothStage, _screenStage });

            // Only six keys are registered; screen stage time is never recorded.
            DebugLog.Add("PREP", 0);
            DebugLog.Add("NORM", 0);
            DebugLog.Add("WAVE", 0);
            DebugLog.Add("GAUS", 0);
            DebugLog.Add("SAFT", 0);
            DebugLog.Add("BLUR", 0);
        }

        /// <summary>
        /// The buffers here are created before base.Init, which then allocates InputBuffer,
        /// initialises every stage and clears IsReconstructed.
        /// </summary>
        public override void Init()
        {
            var imageWidth = SaftConfig.ImageWidth;
            var imageHeight = SaftConfig.ImageHeight;

            _overflowBuffer?.Dispose();
            _overflowBuffer = StorageBufferObject.CreateEmpty(458756, BufferUsage.DynamicCopy);
            _readyBuffer?.Dispose();
            _readyBuffer = StorageBufferObject.CreateEmpty(458752, BufferUsage.DynamicCopy);
            _complexBuffer?.Dispose();
            _complexBuffer = StorageBufferObject.CreateEmpty(917504, BufferUsage.DynamicCopy);

            OutputBuffer?.Dispose();
            // Width times height 4-byte values.
            OutputBuffer = StorageBufferObject.CreateEmpty(imageWidth * imageHeight * 4, BufferUsage.DynamicCopy);

            base.Init();
        }

        public override void Dispose()
        {
            _overflowBuffer?.Dispose();
            _readyBuffer?.Dispose();
            _complexBuffer?.Dispose();
            
            base.Dispose();
        }

        public override void Reconstruct(SaftConfig config)
        {
            var isDebug = Debug;

            if (isDebug)
            {
                // Finish drains earlier GPU work so that the stopwatch measures only the stage
                // that follows.
                GL.Finish();
                Watcher.Restart();
            }

            // Zero-fills the overflow buffer on every run: 458756 / 4 = 114689 ints, so nothing
            // from a previous reconstruction carries over.
            _overflowBuffer.Update(new int[_overflowBuffer.Size / 4]);

            _prepareStage.Process(config, InputBuffer, _readyBuffer, _overflowBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["PREP"] = Watcher.ElapsedMilliseconds;
                Watcher.Restart();
            }

            _normStage.Process(config, _readyBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["NORM"] = Watcher.ElapsedMilliseconds;
                Watcher.Restart();
            }

            _waveStage.Process(config, _readyBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["WAVE"] = Watcher.ElapsedMilliseconds;
                Watcher.Restart();
            }

            // Filtration reads the ready buffer and writes its result into the complex buffer.
            _filterStage.Process(config, _readyBuffer, _complexBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["GAUS"] = Watcher.ElapsedMilliseconds;
                Watcher.Restart();
            }

            // SAFT writes the image into OutputBuffer, which smoothing then works on.
            _saftStage.Process(config, _complexBuffer, _overflowBuffer, OutputBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["SAFT"] = Watcher.ElapsedMilliseconds;
                Watcher.Restart();
            }

            _smoothStage.Process(config, OutputBuffer);

            if (isDebug)
            {
                GL.Finish();
                Watcher.Stop();
                DebugLog["BLUR"] = Watcher.ElapsedMilliseconds;
            }
            
            // Sets a buffer-update barrier, disables the program and marks the result ready.
            base.Reconstruct(config);
        }

        /// <summary>
        /// Returns whatever buffer the screen stage produces from OutputBuffer; throws if
        /// Reconstruct has not run, or if the flag was cleared by LoadData, ClearData or Init.
        /// </summary>
        public StorageBufferObject Generate(SaftConfig config)
        {
            if (!IsReconstructed)
                throw new Exception("Reconstruction not done.");
            
            return _screenStage.Process(config, OutputBuffer);
        }
    }
}
