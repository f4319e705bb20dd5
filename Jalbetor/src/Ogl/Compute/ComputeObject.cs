/*
 * Queries the GL driver's compute-shader limits and picks work-group sizes that fit within them.
 * Init must run on a thread with a current GL context before any size search; until then the
 * limits keep their defaults of one, so every search falls back to a size of one. Subclasses pass
 * lists of candidate sizes, and the searches return the candidate with the most invocations that
 * passes every limit.
 */
using System.Collections.Generic;
using Android.Content;
using OpenTK;
using OpenTK.Graphics.ES31;
using GL = OpenTK.Graphics.ES31.GL;

namespace Jalbetor.Ogl.Compute
{
    public abstract  class ComputeObject : BaseObject
    {
        /// <summary>
        /// Filled only by LoadLimits; it stays zero until Init runs.
        /// </summary>
        protected int     MaxWorkGroupInvocations;
        /// <summary>
        /// Both vectors start at one in each axis so that the size searches stay bounded before the
        /// limits are loaded.
        /// </summary>
        protected Vector3 MaxWorkGroupCount = Vector3.One;
        protected Vector3 MaxWorkGroupSize  = Vector3.One;

        protected ComputeObject(Context context) : base(context) { }

        public override void Init() { LoadLimits(); }

        public override void Dispose() { }

        /// <summary>
        /// Tries every (x, y) pair with y in the outer loop and keeps the pair with the largest
        /// product. The check is strictly greater, so on a tie the pair found first wins. For
        /// example, x = {8, 16, 32}, y = {8, 16} and maxInvocations 256 give (32, 8): 512 is over
        /// the cap and (16, 16) only ties at 256. If no pair beats one invocation, (1, 1) is
        /// returned.
        /// </summary>
        protected Vector2 FindWorkGroupSize2D(List<int> x, List<int> y, int maxInvocations, int maxX)
        {
            var workGroupSize = Vector2.One;
            var maxThreads    = 1;

            foreach (var _y in y)
            {
                foreach (var _x in x)
                {
                    var threads = _x * _y;

                    // maxX is supplied by the caller, but the Y bound always comes from the loaded
                    // MaxWorkGroupSize.
                    if (threads > maxThreads && threads <= maxInvocations && _x <= maxX && _y <= MaxWorkGroupSize.Y)
                    {
                        workGroupSize.X = _x;
                        workGroupSize.Y = _y;

                        maxThreads = threads;
                    }
                }
            }

            return workGroupSize;
        }

        protected Vector2 FindWorkGroupSize2D(List<int> x, List<int> y, int maxInvocations)
            => FindWorkGroupSize2D(x, y, maxInvocations, (int)MaxWorkGroupSize.X);

        protected Vector2 FindWorkGroupSize2D(List<int> x, List<int> y)
            => FindWorkGroupSize2D(x, y, MaxWorkGroupInvocations);

        /// <summary>
        /// Returns the largest candidate within both caps. If no candidate is above one, it returns
        /// one, so an empty list yields one.
        /// </summary>
        protected int FindWorkGroupSize1D(List<int> x, int maxInvocations)
        {
            var maxThreads = 1;

            foreach (var _x in x)
            {
                if (_x > maxThreads && _x <= maxInvocations && _x <= MaxWorkGroupSize.X)
                {
                    maxThreads = _x;
                }
            }

            return maxThreads;
        }

        protected int FindWorkGroupSize1D(List<int> x)
            => FindWorkGroupSize1D(x, MaxWorkGroupInvocations);

        /// <summary>
        /// Each indexed query reads one axis (0 = X, 1 = Y, 2 = Z) of the per-dimension limits, and
        /// the results are stored as float vectors.
        /// </summary>
        private void LoadLimits()
        {
            GL.GetInteger(GetIndexedPName.MaxComputeWorkGroupCount, 0, out var maxWorkGroupCountX);
            GL.GetInteger(GetIndexedPName.MaxComputeWorkGroupCount, 1, out var maxWorkGroupCountY);
            GL.GetInteger(GetIndexedPName.MaxComputeWorkGroupCount, 2, out var maxWorkGroupCountZ);

            MaxWorkGroupCount = new Vector3(maxWorkGroupCountX, maxWorkGroupCountY, maxWorkGroupCountZ);

            GL.GetInteger(GetIndexedPName.MaxComputeWorkGroupSize, 0, out var maxWorkGroupSizeX);
            GL.GetInteger(GetIndexedPName.MaxComputeWorkGroupSize, 1, out var maxWorkGroupSizeY);
            GL.GetInteger(GetIndexedPName.MaxComputeWorkGroupSize, 2, out var maxWorkGroupSizeZ);

            MaxWorkGroupSize = new Vector3(maxWorkGroupSizeX, maxWorkGroupSizeY, maxWorkGroupSizeZ);

            // This is the overall cap on the product of the three work-group dimensions, which can
            // be below MaxWorkGroupSize.X × Y × Z.
            GL.GetInteger(All.MaxComputeWorkGroupInvocations, out MaxWorkGroupInvocations);
        }
    }
}
