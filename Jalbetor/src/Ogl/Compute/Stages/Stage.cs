/*
 * Base for a single pipeline step. It keeps the owning Reconstructor, exposes sizes from
 * SaftConfig under shorter names, and requires Process and CalculateLimits. Init runs
 * CalculateLimits right after base setup, so subclasses that call base.Init first have their
 * work-group sizes ready when they build shaders.
 */
using System.Runtime.CompilerServices;
using Android.Content;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Compute.Reconstructors;

namespace Jalbetor.Ogl.Compute.Stages
{
    public abstract class Stage : ComputeObject
    {
        protected readonly Reconstructor Reconstructor;

        // Sizes under the names the matrix and measure stages read.
        protected const int m_length = SaftConfig.VECTOR_LENGTH;
        protected const int s_length = SaftConfig.MATRIX_VECTOR_COUNT;
        protected const int SAFT_ARRAY_LENGTH = SaftConfig.VECTOR_LENGTH;
        protected const int SAFT_SENSOR_COUNT = SaftConfig.SENSOR_COUNT_X;
        
        /// <summary>
        /// Buffer count and order are set by each subclass; the measure stages return early on an
        /// empty array.
        /// </summary>
        public abstract void Process(SaftConfig config, params StorageBufferObject[] buffers);
        protected abstract void CalculateLimits();
        
        protected Stage(Context context, Reconstructor reconstructor)
            : base(context)
        {
            Reconstructor = reconstructor;
        }

        public override void Init()
        {
            base.Init();
            // Any subclass fields that shader creation depends on are filled here.
            CalculateLimits();
        }
    }
}
