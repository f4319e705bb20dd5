/*
 * Draws a flat rectangle in the z = 0 plane with its corner at the origin, using one vertex buffer
 * and one index buffer. The first Draw generates the buffers and uploads them. UpdateSize uploads
 * new data at once, so it needs a current GL context and existing buffer names. Each vertex
 * carries a position and a two-component texture coordinate.
 */
using System;
using OpenTK;
using OpenTK.Graphics.ES31;
using Buffer = OpenTK.Graphics.ES31.BufferTarget;
using Vector3 = OpenTK.Vector3;

namespace Jalbetor.Ogl.Models
{
    public class SquareModel : SingleSurfaceModel
    {
        /// <summary>
        /// _initiated is set once Create has run; Dispose clears it so the buffers are rebuilt on
        /// the next Draw.
        /// </summary>
        private bool _initiated;

        /// <summary>
        /// -1 marks a buffer name that has not been generated or has been deleted.
        /// </summary>
        private int _vbo = -1;
        private int _vbi = -1;

        private float _width  = 1;
        private float _height = 1;

        /// <summary>
        /// The two triangles share the diagonal from corner 0 to corner 2.
        /// </summary>
        protected virtual ushort[] Indices { get; } = {
            3, 2, 0,
            1, 0, 2
        };

        public SquareModel() { }

        public SquareModel(float width, float height)
        {
            SetSize(width, height);
        }

        /// <summary>
        /// A new 20-float array is built on each access: four corners of five floats. The (u, v)
        /// values run from 0 at the origin to 1 at (width, height).
        /// </summary>
        protected virtual float[] Vertices => new[] {
            //    x,  y,  z,     u,  v
            0.0f, 0.0f, 0.0f, 0.0f, 0.0f,
            _width, 0.0f, 0.0f, 1.0f, 0.0f,
            _width, _height, 0.0f, 1.0f, 1.0f,
            0.0f, _height, 0.0f, 0.0f, 1.0f
        };

        /// <summary>
        /// The quad spans 0..width, so Min is the origin and Max is Size.
        /// </summary>
        public Vector3 Size => new Vector3(_width, _height, 0);
        public virtual Vector3 Min => Vector3.Zero;
        public virtual Vector3 Max => Size;

        public void SetSize(float width, float height)
        {
            // Zero or negative sizes become 1, so SetSize(0, 5) gives a 1 × 5 quad.
            _width  = width  > 0 ? width  : 1;
            _height = height > 0 ? height : 1;
        }

        /// <summary>
        /// Creating and uploading both need a current GL context.
        /// </summary>
        public void Create(float width, float height)
        {
            Create();
            UpdateSize(width, height);
        }

        /// <summary>
        /// Validates the size first, then re-uploads the vertex and index data; it has no deferred
        /// flag.
        /// </summary>
        public void UpdateSize(float width, float height)
        {
            SetSize(width, height);

            GL.BindBuffer(Buffer.ArrayBuffer, _vbo);
            GL.BufferData(Buffer.ArrayBuffer,
                          (IntPtr) (Vertices.Length * sizeof(float)),
                          Vertices,
                          BufferUsage.StaticDraw);
            GL.BindBuffer(Buffer.ArrayBuffer, 0);

            GL.BindBuffer(Buffer.ElementArrayBuffer, _vbi);
            GL.BufferData(Buffer.ElementArrayBuffer,
                          (IntPtr) (Indices.Length * sizeof(ushort)),
                          Indices,
                          BufferUsage.StaticDraw);
            GL.BindBuffer(Buffer.ElementArrayBuffer, 0);
        }

        public override void Draw()
        {
            // Only the first Draw uploads the data. After that, a size change reaches the GPU only
            // through UpdateSize.
            if (!_initiated) { Create(_width, _height); }

            GL.BindBuffer(Buffer.ArrayBuffer, _vbo);
            GL.EnableVertexAttribArray(0);
            // The stride is five floats (20 bytes), with the position in the first three.
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 5 * sizeof(float), IntPtr.Zero);
            GL.EnableVertexAttribArray(1);
            // A byte offset of 12 skips the position to reach the two-component (u, v) pair.
            GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, 5 * sizeof(float), new IntPtr(12));

            GL.BindBuffer(Buffer.ElementArrayBuffer, _vbi);
            GL.DrawElementsInstanced(PrimitiveType.Triangles, Indices.Length, DrawElementsType.UnsignedShort, IntPtr.Zero, 1);

            GL.BindBuffer(Buffer.ArrayBuffer, 0);
            GL.BindBuffer(Buffer.ElementArrayBuffer, 0);
        }

        public override void Dispose()
        {
            base.Dispose();

            // Deleting the buffers and resetting the names to -1 lets Create generate fresh names
            // if the model is drawn again.
            if (_vbo >= 0) { GL.DeleteBuffers(1, ref _vbo); }
            if (_vbi >= 0) { GL.DeleteBuffers(1, ref _vbi); }

            _vbo = -1;
            _vbi = -1;

            _initiated = false;
        }

        /// <summary>
        /// New names are generated only for slots still at -1, so calling this again keeps the
        /// existing buffers.
        /// </summary>
        private void Create()
        {
            if (_vbo < 0) { GL.GenBuffers(1, out _vbo); }
            if (_vbi < 0) { GL.GenBuffers(1, out _vbi); }

            _initiated = true;
        }
    }
}
