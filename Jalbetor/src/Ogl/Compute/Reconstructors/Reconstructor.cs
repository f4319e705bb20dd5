/*
 * Base class for GPU reconstruction pipelines. It owns an InputBuffer of dataSize floats, an
 * OutputBuffer that subclasses allocate, the ordered stage list, per-stage timings and the
 * IsReconstructed flag. The expected order is Init, then LoadData, then Reconstruct, then ReadData
 * or the subclass output methods. LoadData, ClearData and Init clear the flag, while Reconstruct
 * and LoadReconstructedData set it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Android.Content;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Stages;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Compute.Reconstructors
{
    public abstract class Reconstructor : ComputeObject
    {
        private readonly int _dataSize;
        
        public Dictionary<string, long> DebugLog { get; } = new Dictionary<string, long>();
        protected Stopwatch Watcher = new Stopwatch();

        public bool IsReconstructed { get; protected set; }
        /// <summary>
        /// Reads the global benchmark setting on each access, so it can change between runs.
        /// </summary>
        protected bool Debug => MainApplication.ConfigUI.DoBenchmark;

        protected Reconstructor(Context context, int dataSize) : base(context)
        {
            _dataSize = dataSize;
            Stages = new List<Stage>();
        }

        protected StorageBufferObject InputBuffer { get; set; }
        public StorageBufferObject OutputBuffer { get; protected set; }
        protected List<Stage> Stages { get; }

        public override void Init()
        {
            base.Init();

            InputBuffer?.Dispose();
            // Size in bytes is dataSize * 4; for example 114688 floats give 458752 bytes.
            InputBuffer = StorageBufferObject.CreateEmpty(_dataSize * 4, BufferUsage.DynamicCopy);

            foreach (var stage in Stages)
                stage.Init();

            // The buffers were just recreated, so any earlier result is no longer valid.
            IsReconstructed = false;
        }

        public override void Dispose()
        {
            InputBuffer?.Dispose();
            OutputBuffer?.Dispose();

            // Keys are copied with ToList because assigning through the indexer while enumerating
            // Keys would invalidate the enumerator.
            foreach (var key in DebugLog.Keys.ToList())
                DebugLog[key] = 0;

            foreach (var stage in Stages)
                stage.Dispose();

            IsReconstructed = false;
        }

        public virtual void LoadData(float[] data)
        {
            InputBuffer.Update(data);

            foreach (var key in DebugLog.Keys.ToList())
                DebugLog[key] = 0;

            IsReconstructed = false;
        }

        public virtual void LoadReconstructedData(float[] data)
        {
            // Writes data.Length * 4 bytes directly to the output and skips the pipeline, so data
            // must fit the size the subclass allocated.
            OutputBuffer.Update(data, data.Length * 4);
            IsReconstructed = true;
        }

        public virtual void ClearData()
        {
            InputBuffer.Update(new float[_dataSize]);

            foreach (var key in DebugLog.Keys.ToList())
                DebugLog[key] = 0;

            IsReconstructed = false;
        }

        /// <summary>
        /// A negative length reads the whole output, otherwise the first length floats; the result
        /// is null while no reconstruction is marked.
        /// </summary>
        public float[] ReadData(int length = -1)
        {
            if (!IsReconstructed)
                return null;
            
            return length < 0 ? OutputBuffer.ReadFloats() : OutputBuffer.ReadFloats(0, length);
        }

        public virtual void Reconstruct(SaftConfig config)
        {
            // The buffer-update barrier makes shader writes visible to later buffer reads and
            // updates such as ReadFloats.
            GL.MemoryBarrier(MemoryBarrierMask.BufferUpdateBarrierBit);
            ShaderProgram.Disable();
            IsReconstructed = true;
        }
    }
}
