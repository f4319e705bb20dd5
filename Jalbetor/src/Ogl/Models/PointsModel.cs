using OpenTK;
using OpenTK.Graphics.ES31;

using System;
using System.Runtime.InteropServices;

namespace Jalbetor.Ogl.Models
{
    /// <summary>
    /// Обычный массив точек, которые можно динамически обновлять
    /// (массив не чистится, необходима функция для этого)
    /// </summary>
    public class PointsModel : Model
    {
        /// <summary>
        /// GL handles stay -1 until Create generates them; Dispose sets them back to -1.
        /// </summary>
        private bool _initiated = false;
        private bool _sizeChanged = false;

        private int _vao = -1;
        private int _vbo = -1;

        private int _ib = -1;    // indirect buffer

        public PointsModel() : base()
        {

        }

        /// <summary>
        /// Takes a float count, not a point count; SetSize divides it by BlockSize.
        /// </summary>
        public PointsModel(int length) : this()
        {
            SetSize(length);
        }

        #region PROPERTIES
        public int BufferId => _vbo;
        public int IndirectBufferId => _ib;

        /// <summary>
        /// Попытка использовать indirect draw для более быстрого
        /// рендеринга
        /// </summary>
        public bool UseIndirectRendering { get; set; } = false;

        /// <summary>
        /// Количество точек в модели
        /// </summary>
        public int Length { get; private set; } = 0;

        /// <summary>
        /// Количество значений на блок
        /// Например: [float, float, float, float, float, float]
        /// это блок, который содержит 6 значений
        /// Он используется для определения Stride
        /// </summary>
        protected virtual int BlockSize => 3;
        #endregion
        #region PUBLIC

        /// <summary>
        /// Buffers are created lazily, and a pending size change reallocates the buffer before
        /// drawing.
        /// </summary>
        public override void Draw()
        {
            if (!_initiated)
                Create();

            if (_sizeChanged)
                Update();

            OverrideDraw(_vao, _ib);
        }

        /// <summary>
        /// Создает буферы в памяти OpenGL. Обязательно вызвать при инициализации!
        /// </summary>
        /// <param name="length">Количество точек в модели</param>
        public void Create(int length)
        {
            // This allocates an uninitialized buffer of length / BlockSize vertices; the contents
            // must be written through BufferId.
            Create();
            UpdateSize(length);
        }

        /// <summary>
        /// Создает буферы в памяти OpenGL. Обязательно вызвать при инициализации!
        /// </summary>
        /// <param name="points">Набор точек</param>
        public void Create(float[] points)
        {
            // The points array is uploaded as it is; its length should be a multiple of BlockSize,
            // because any remainder is dropped from Length by integer division.
            Create();
            UpdateSize(points);
        }

        /// <summary>
        /// Меняет размер модели 
        /// </summary>
        /// <param name="length"></param>
        public void UpdateSize(int length)
        {
            SetSize(length);
            Update();
        }

        /// <summary>
        /// Меняет размер модели 
        /// </summary>
        /// <param name="points"></param>
        public void UpdateSize(float[] points)
        {
            SetSize(points.Length);
            UpdateFromPoints(points);
        }

        public void SetSize(int length)
        {
            // Integer division: 20 floats with BlockSize 6 gives Length 3, and the last 2 floats
            // are never drawn.
            Length = length / BlockSize;
            _sizeChanged = true;
        }

        public override void Dispose()
        {
            base.Dispose();

            // Clear buffers
            if (_vao >= 0)
                GL.DeleteVertexArrays(1, ref _vao);
            if (_vbo >= 0)
                GL.DeleteBuffers(1, ref _vbo);

            // Clear indirect buffer
            if (_ib >= 0)
                GL.DeleteBuffers(1, ref _ib);

            _vao = -1;
            _vbo = -1;
            _ib = -1;

            // Subclasses release their own resources after the base handles are deleted.
            OverrideDispose();

            _initiated = false;
        }

        /// <summary>
        /// Writes an indirect draw command with Count 0, so an indirect draw renders nothing until
        /// Count is written into the buffer.
        /// </summary>
        public void ResetIndirect()
        {
            // fill indirect buffer for draw
            DrawArraysIndirectCommand cmd = 
                new DrawArraysIndirectCommand()
            {
                Count = 0,    // количество элементов, будем записывать
                InstanceCount = 1,    // 0 - use GL_ARB_shader_storage_buffer_object
                FirstIndex = 0,
                BaseInstance = 0
            };

            // This only works after Create; before that _ib is -1.
            GL.BindBuffer(BufferTarget.DrawIndirectBuffer, _ib);
            GL.BufferData(BufferTarget.DrawIndirectBuffer,
                (IntPtr)Marshal.SizeOf(cmd), ref cmd,
                    BufferUsage.DynamicDraw);
            GL.BindBuffer(BufferTarget.DrawIndirectBuffer, 0);
        }
        #endregion

        #region PROTECTED
        /// <summary>
        /// Обновляет размер буфера вершин
        /// </summary>
        protected void Update()
        {
            // ==== UPDATE BUFFERS ====
            // bind vertex array
            GL.BindVertexArray(_vao);
            // bind data
            GL.BindBuffer(BufferTarget.ArrayBuffer, _vbo);
            // resize data
            GL.BufferData(BufferTarget.ArrayBuffer,
                (IntPtr)(Length * BlockSize * sizeof(float)),
                IntPtr.Zero, BufferUsage.StaticDraw);

            // vertices
            GL.EnableVertexAttribArray(0);
            // Attribute 0 is always the position at offset 0; the stride follows BlockSize, so
            // subclasses only add attributes after it in OverrideUpdate.
            GL.VertexAttribPointer(0, 3,
                VertexAttribPointerType.Float, false,
                BlockSize * sizeof(float), 0);

            // Runs while the VAO and VBO are still bound, so that subclass attribute pointers are
            // recorded in this VAO.
            OverrideUpdate();

            // unbind
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindVertexArray(0);

            _sizeChanged = false;
        }

        /// <summary>
        /// Полное обновление модели, использовать при изменении points 
        /// </summary>
        /// <param name="points"></param>
        protected void UpdateFromPoints(float[] points)
        {
            // Replaces both the buffer storage and its contents, and records the same attribute
            // layout as Update.
            GL.BindVertexArray(_vao);
            GL.BindBuffer(BufferTarget.ArrayBuffer, _vbo);
            GL.BufferData(BufferTarget.ArrayBuffer,
                (IntPtr)(points.Length * sizeof(float)),
                points, BufferUsage.StaticDraw);

            GL.EnableVertexAttribArray(0);
            GL.VertexAttribPointer(0, 3,
                VertexAttribPointerType.Float, false,
                BlockSize * sizeof(float), 0);

            OverrideUpdate();

            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindVertexArray(0);

            _sizeChanged = false;
        }

        protected virtual void OverrideDraw(int vao, int ib)
        {
            // ==== DRAW ====
            // bind vertex array
            GL.BindVertexArray(vao);

            // BIND INDIRECT BUFFER
            if (UseIndirectRendering)
                GL.BindBuffer(BufferTarget.DrawIndirectBuffer, ib);

            // DRAW DATA
            if (UseIndirectRendering)
                GL.DrawArraysIndirect(PrimitiveType.Points, IntPtr.Zero);
            else
                GL.DrawArraysInstanced(PrimitiveType.Points, 0, Length,
                    1 /* only one instance */);

            // unbind
            GL.BindVertexArray(0);

            if (UseIndirectRendering)
                GL.BindBuffer(BufferTarget.DrawIndirectBuffer, 0);
        }
        #endregion
        #region VIRTUAL
        /// <summary>
        /// Вызывается после создания всех буферов
        /// </summary>
        protected virtual void OverrideCreate()
        {

        }

        /// <summary>
        /// Вызывается после обновления VAO
        /// </summary>
        protected virtual void OverrideUpdate()
        {

        }

        /// <summary>
        /// Вызывается после очистки всех буферов
        /// </summary>
        protected virtual void OverrideDispose()
        {

        }
        #endregion

        #region PRIVATE

        /// <summary>
        /// Only handles that are still -1 are generated, so calling this again never leaks buffers.
        /// </summary>
        private void Create()
        {
            if (_initiated)
                return;

            // create VAO for BufferTarget.ArrayBuffer
            if (_vao < 0)
                GL.GenVertexArrays(1, out _vao);
            // create buffer
            if (_vbo < 0)
                GL.GenBuffers(1, out _vbo);
            // create indirect buffer (BufferTarget.DrawIndirectBuffer)
            if (_ib < 0)
                GL.GenBuffers(1, out _ib);

            OverrideCreate();

            _initiated = true;
        }

        #endregion

        /// <summary>
        /// The field order and 4 × uint layout (16 bytes) must stay as they are, because the struct
        /// is uploaded byte for byte as the GL draw command.
        /// </summary>
        private struct DrawArraysIndirectCommand
        {
            public uint Count;
            public uint InstanceCount;
            public uint FirstIndex;
            public uint BaseInstance;
        }
    }
}
