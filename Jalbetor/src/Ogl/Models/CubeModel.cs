/*
 * Draws a box centred on the origin from one vertex buffer and one index buffer, which the first
 * Draw creates lazily. A size change is only recorded until the next Draw re-uploads both buffers,
 * so SetSize can be called without a current GL context. Each of the eight corners carries a
 * three-component coordinate of 0 or 1 beside its position. Dispose deletes the buffers and clears
 * the initiated flag, so a later Draw builds them again.
 */
using System;
using OpenTK;
using OpenTK.Graphics.ES31;
using Buffer = OpenTK.Graphics.ES31.BufferTarget;
using Vector3 = OpenTK.Vector3;

namespace Jalbetor.Ogl.Models
{
    public class CubeModel : Model
    {
        /// <summary>
        /// _initiated means both buffer names exist, and _sizeChanged means the current vertex data
        /// has not yet been uploaded.
        /// </summary>
        private bool _initiated;
        private bool _sizeChanged;

        /// <summary>
        /// -1 marks a buffer name that has not been generated or has already been deleted.
        /// </summary>
        private int _vbo = -1;
        private int _vbi = -1;

        private float _width     = 1;
        private float _height    = 1;
        private float _depth     = 1;

        /// <summary>
        /// 36 indices form 12 triangles, two for each face. Corners 0-3 lie at -depth/2 and corners
        /// 4-7 at +depth/2.
        /// </summary>
        protected virtual ushort[] Indices { get; } = {
            0, 2, 1,
            0, 3, 2,
            4, 5, 6,
            4, 6, 7,
            0, 5, 4,
            0, 1, 5,
            2, 7, 6,
            2, 3, 7,
            1, 6, 5,
            1, 2, 6,
            3, 4, 7,
            3, 0, 4
        };

        public CubeModel() { }

        public CubeModel(float width, float height, float depth)
        {
            SetSize(width, height, depth);
        }

        /// <summary>
        /// A new 48-float array is built on each access from the current size, 8 corners of 6
        /// floats each. Each u, v, w value is 1 where that axis is positive and 0 where it is
        /// negative.
        /// </summary>
        protected virtual float[] Vertices => new[] {
            // x, y, z,  u, v, w
            -_width * .5f, -_height * .5f, -_depth * .5f, 0f, 0f, 0f,
             _width * .5f, -_height * .5f, -_depth * .5f, 1f, 0f, 0f,
             _width * .5f,  _height * .5f, -_depth * .5f, 1f, 1f, 0f,
            -_width * .5f,  _height * .5f, -_depth * .5f, 0f, 1f, 0f,
            -_width * .5f, -_height * .5f,  _depth * .5f, 0f, 0f, 1f,
             _width * .5f, -_height * .5f,  _depth * .5f, 1f, 0f, 1f,
             _width * .5f,  _height * .5f,  _depth * .5f, 1f, 1f, 1f,
            -_width * .5f,  _height * .5f,  _depth * .5f, 0f, 1f, 1f
        };

        public Vector3 Size => new Vector3(_width, _height, _depth);
        public virtual Vector3 Min => -Size * .5f;
        public virtual Vector3 Max =>  Size * .5f;

        /// <summary>
        /// Records the size without touching GL; the values are stored unchecked.
        /// </summary>
        public void SetSize(float width, float height, float depth)
        {
            _width  = width;
            _height = height;
            _depth  = depth;

            _sizeChanged = true;
        }

        /// <summary>
        /// Generates the buffer names if needed, then uploads the data at once, so it needs a
        /// current GL context.
        /// </summary>
        public void Create(float width, float height, float depth)
        {
            Create();
            UpdateSize(width, height, depth);
        }

        public void UpdateSize(float width, float height, float depth)
        {
            SetSize(width, height, depth);
            UpdateSize();
        }

        /// <summary>
        /// The first call creates and uploads through Create, which also clears _sizeChanged. Later
        /// calls re-upload only after SetSize.
        /// </summary>
        public override void Draw()
        {
            if (!_initiated)
            {
                Create(_width, _height, _depth);
            }

            if (_sizeChanged)
            {
                UpdateSize();
            }

            OverrideDraw(_vbo, _vbi);
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_vbo >= 0) GL.DeleteBuffers(1, ref _vbo);
            if (_vbi >= 0) GL.DeleteBuffers(1, ref _vbi);

            _vbo = -1;
            _vbi = -1;

            _initiated = false;
        }

        /// <summary>
        /// Uploads both the vertices and the indices; it requires the buffer names from Create to
        /// exist already.
        /// </summary>
        protected void UpdateSize()
        {
            GL.BindBuffer(Buffer.ArrayBuffer, _vbo);
            // 48 floats × 4 bytes gives 192 bytes.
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

            _sizeChanged = false;
        }

        /// <summary>
        /// Takes the buffer names as arguments so that an override can bind its own attribute
        /// layout to the same buffers.
        /// </summary>
        protected virtual void OverrideDraw(int vbo, int vbi)
        {
            GL.BindBuffer(Buffer.ArrayBuffer, vbo);
            GL.EnableVertexAttribArray(0);
            // The stride is six floats (24 bytes), with the position in the first three.
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 6 * sizeof(float), IntPtr.Zero);
            GL.EnableVertexAttribArray(1);
            // A byte offset of 12 skips the three position floats to reach the u, v, w triple.
            GL.VertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, 6 * sizeof(float), new IntPtr(12));

            GL.BindBuffer(Buffer.ElementArrayBuffer, vbi);
            // This draws a single instance of all 36 indices.
            GL.DrawElementsInstanced(PrimitiveType.Triangles, Indices.Length, DrawElementsType.UnsignedShort, IntPtr.Zero, 1);

            GL.BindBuffer(Buffer.ArrayBuffer, 0);
            GL.BindBuffer(Buffer.ElementArrayBuffer, 0);
        }

        /// <summary>
        /// The early return keeps a second call from generating new names over live buffers.
        /// </summary>
        private void Create()
        {
            if (_initiated) return;

            if (_vbo < 0) GL.GenBuffers(1, out _vbo);
            if (_vbi < 0) GL.GenBuffers(1, out _vbi);

            _initiated = true;
        }
    }
}
