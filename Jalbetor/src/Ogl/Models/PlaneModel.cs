/*
 * Draws a flat rectangle in the z = 0 plane, centered at the origin, as two textured triangles.
 * SetSize stores the size and marks it dirty. On first use Draw generates the two GL buffers,
 * re-uploads vertex and index data whenever the size is dirty, and then passes the buffer ids to
 * OverrideDraw, which subclasses may replace along with Vertices and Indices. Dispose deletes the
 * buffers and clears the created flag, so a later Draw rebuilds and refills them.
 */
using Jalbetor.Utils;

using OpenTK;
using OpenTK.Graphics.ES31;

using System;

namespace Jalbetor.Ogl.Models
{
    /// <summary>
    /// Плоскость в мировой системе координат
    /// </summary>
    public class PlaneModel : SingleSurfaceModel
    {
        /// <summary>
        /// Вершины против часовой стрелки начиная с левого нижнего (CCW culling)
        /// (GL_LINE_LOOP)
        /// </summary>
        /// <returns>
        /// [x, y, z, u, v, x, y, z, u, v, ...]
        /// </returns>
        protected virtual float[] Vertices => new float[]
        {
            -_width * 0.5f, -_height * 0.5f, 0f, 0f, 0f,
            _width * 0.5f, -_height * 0.5f, 0f, 1f, 0f,
            _width * 0.5f, _height * 0.5f, 0f, 1f, 1f,
            -_width * 0.5f, _height * 0.5f, 0f, 0f, 1f
        };

        /// <summary>
        /// Индексы для вершин выше
        /// (GL_TRIANGLES)
        /// </summary>
        protected virtual ushort[] Indices { get; } = new ushort[] { 0, 1, 2, 0, 2, 3 };

        /// <summary>
        /// Set once the buffers exist; Draw and Create check it so buffers are generated only once
        /// between Dispose calls.
        /// </summary>
        private bool _initiated = false;
        /// <summary>
        /// True while the GPU buffers still hold data for an older size; only UpdateSize clears it,
        /// after uploading.
        /// </summary>
        private bool _sizeChanged = false;

        /// <summary>
        /// -1 means no GL buffer yet; Create and Dispose use this value to decide whether to
        /// generate or delete.
        /// </summary>
        private int _vbo = -1;   // buffer with data
        private int _vbi = -1;     // buffer with indices

        private float _width = 1f;
        private float _height = 1f;

        public PlaneModel() : base()
        {

        }

        /// <summary>
        /// Only records the size; no GL call happens, so the plane can be constructed before a GL
        /// context exists.
        /// </summary>
        public PlaneModel(float width, float height) : this()
        {
            SetSize(width, height);
        }

        #region PROPERTIES

        /// <summary>
        /// Размер плоскости
        /// </summary>
        public Vector3 Size => new Vector3(_width, _height, 0f);
        /// <summary>
        /// Минимальная точка ограничивающего прямоугольника модели
        /// </summary>
        public Vector3 Min => -Size * 0.5f;
        /// <summary>
        /// Максимальная точка ограничивающего прямоугольника модели
        /// </summary>
        public Vector3 Max => Size * 0.5f;

        #endregion
        #region PUBLIC

        /// <summary>
        /// Установить размер плоскости
        /// (для вызова Update() необходимо для изменения на видимый размер)
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetSize(float width, float height)
        {
            // Example: width 2 and height 1 make Vertices span (-1, -0.5, 0) to (1, 0.5, 0), which
            // are also Min and Max.
            _width = width;
            _height = height;

            _sizeChanged = true;
        }

        public void Create(float width, float height)
        {
            Create();
            UpdateSize(width, height);
        }

        public void UpdateSize(float width, float height)
        {
            SetSize(width, height);
            UpdateSize();
        }

        public override void Draw()
        {
            // On the first Draw this creates the buffers and uploads in one step, and because that
            // clears _sizeChanged, the next check skips a second upload.
            if (!_initiated)
                Create(_width, _height);
            if (_sizeChanged)
                UpdateSize();

            OverrideDraw(_vbo, _vbi);
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_vbo >= 0)
                GL.DeleteBuffers(1, ref _vbo);

            if (_vbi >= 0)
                GL.DeleteBuffers(1, ref _vbi);

            _vbo = -1;
            _vbi = -1;

            // Resetting the flag lets the next Draw regenerate the buffers and upload the current
            // width and height.
            _initiated = false;
        }

        #endregion

        #region PROTECTED

        /// <summary>
        /// Needs the buffers from Create. BufferData reallocates each buffer with a fresh copy of
        /// Vertices and Indices, and the base Vertices is rebuilt from the current width and height
        /// on every read.
        /// </summary>
        protected void UpdateSize()
        {
            GL.BindBuffer(
                BufferTarget.ArrayBuffer, _vbo);
            GL.BufferData(BufferTarget.ArrayBuffer,
                (IntPtr)(Vertices.Length * sizeof(float)),
                Vertices, BufferUsage.StaticDraw);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

            GL.BindBuffer(
                BufferTarget.ElementArrayBuffer, _vbi);
            GL.BufferData(BufferTarget.ElementArrayBuffer,
                (IntPtr)(Indices.Length * sizeof(ushort)),
                Indices, BufferUsage.StaticDraw);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);

            _sizeChanged = false;
        }

        protected virtual void OverrideDraw(int vbo, int vbi)
        {
            // vertices
            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo);
            GL.EnableVertexAttribArray(0);
            // Each vertex is 5 floats, or 20 bytes: position at location 0 and uv at location 1,
            // starting 12 bytes in. A subclass that changes the Vertices layout must override this
            // method as well.
            GL.VertexAttribPointer(0, 3,
                VertexAttribPointerType.Float, false,
                5 * sizeof(float), IntPtr.Zero);
            GL.EnableVertexAttribArray(1);
            GL.VertexAttribPointer(1, 2,
                VertexAttribPointerType.Float, false,
                5 * sizeof(float), new IntPtr(3 /* 3 floats of position */
                * sizeof(float)));
            // indices 
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, vbi);

            // draw
            GL.DrawElementsInstanced(PrimitiveType.Triangles, Indices.Length,
                DrawElementsType.UnsignedShort, IntPtr.Zero, 1 /* only one instance */);

            // unbind
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
        }

        #endregion

        #region PRIVATE

        private void Create()
        {
            // OnCreated
            if (_initiated)
                return;

            // Create buffers
            if (_vbo < 0)
                GL.GenBuffers(1, out _vbo);
            if (_vbi < 0)
                GL.GenBuffers(1, out _vbi);

            _initiated = true;
        }

        #endregion
    }
}
