/*
 * Draws a textured, lit box centered at the origin whose full extents are Size. Each face has its
 * own four vertices carrying position, outward normal and texture coordinates, giving flat
 * per-face normals and separate texture regions. The index list draws them as twelve triangles
 * through the buffers the base passes to OverrideDraw.
 */
using OpenTK.Graphics.ES31;

using System;

namespace Jalbetor.Ogl.Models
{
    /// <summary>
    /// Twenty-four vertices, four per face, because a shared corner needs a different normal and uv
    /// on each face. The index order differs per face (0, 2, 1 for front, but 4, 5, 6 for back) to
    /// match how each face's corners are listed.
    /// </summary>
    public class MiniCubeModel : CubeModel
    {
        /// <summary>
        /// Индексы для вершин ниже
        /// (GL_TRIANGLES)
        /// </summary>
        protected override ushort[] Indices { get; } = new ushort[]
        {
        0, 2, 1, 0, 3, 2,    // front
        4, 5, 6, 4, 6, 7,    // back
        8, 10, 9, 8, 11, 10,    // lower
        12, 13, 14, 12, 14, 15,    // upper
        16, 18, 17, 16, 19, 18,    // right
        20, 21, 22, 20, 22, 23,	    // left
        };

        public MiniCubeModel() : base()
        {

        }


        public MiniCubeModel(float width, float height, float depth)
            : base(width, height, depth)
        {

        }

        #region PROTECTED

        /// <returns>
        /// [x, y, z, n_x, n_y, n_z, u, v, ...]			// vertices + normals + uvs
        /// </returns>
        protected override float[] Vertices => new float[]
        {
            -Size.X * 0.5f, -Size.Y * 0.5f, -Size.Z * 0.5f, 0, 0, -1, 1, 0.33f,// front lower left
	        Size.X * 0.5f, -Size.Y * 0.5f, -Size.Z * 0.5f, 0, 0, -1, 0.5f, 0.33f,// front lower right
	        Size.X * 0.5f, Size.Y * 0.5f, -Size.Z * 0.5f, 0, 0, -1, 0.5f, 0.66f,// front top right
	        -Size.X * 0.5f, Size.Y * 0.5f, -Size.Z * 0.5f, 0, 0, -1, 1, 0.66f,// front top left

        -Size.X * 0.5f, -Size.Y * 0.5f, Size.Z * 0.5f, 0, 0, 1, 0, 0.33f,// back lower left
        Size.X * 0.5f, -Size.Y * 0.5f, Size.Z * 0.5f, 0, 0, 1, 0.5f, 0.33f,// back lower right
        Size.X * 0.5f, Size.Y * 0.5f, Size.Z * 0.5f, 0, 0, 1, 0.5f, 0.66f,// back top right
        -Size.X * 0.5f, Size.Y * 0.5f, Size.Z * 0.5f, 0, 0, 1, 0, 0.66f,// back top left

        -Size.X * 0.5f, -Size.Y * 0.5f, -Size.Z * 0.5f, 0, -1, 0, 0, 0,// lower face
        -Size.X * 0.5f, -Size.Y * 0.5f, Size.Z * 0.5f, 0, -1, 0, 0, 0.33f,
        Size.X * 0.5f, -Size.Y * 0.5f, Size.Z * 0.5f, 0, -1, 0, 0.5f, 0.33f,
        Size.X * 0.5f, -Size.Y * 0.5f, -Size.Z * 0.5f, 0, -1, 0, 0.5f, 0,

	    -Size.X * 0.5f, Size.Y * 0.5f, -Size.Z * 0.5f, 0, 1, 0, 0.5f, 0.33f,// upper face
	    -Size.X * 0.5f, Size.Y * 0.5f, Size.Z * 0.5f, 0, 1, 0, 0.5f, 0,
	    Size.X * 0.5f, Size.Y * 0.5f, Size.Z * 0.5f, 0, 1, 0, 1, 0,
	    Size.X * 0.5f, Size.Y * 0.5f, -Size.Z * 0.5f, 0, 1, 0, 1, 0.33f,

        Size.X * 0.5f, -Size.Y * 0.5f, -Size.Z * 0.5f, 1, 0, 0, 1, 0.66f,// right face
	    Size.X * 0.5f, -Size.Y * 0.5f, Size.Z * 0.5f, 1, 0, 0, 0.5f, 0.66f,
	    Size.X * 0.5f, Size.Y * 0.5f, Size.Z * 0.5f, 1, 0, 0, 0.5f, 1,
	    Size.X * 0.5f, Size.Y * 0.5f, -Size.Z * 0.5f, 1, 0, 0, 1, 1,

	    -Size.X * 0.5f, -Size.Y * 0.5f, -Size.Z * 0.5f, -1, 0, 0, 0, 0.66f,// left face
	    -Size.X * 0.5f, -Size.Y * 0.5f, Size.Z * 0.5f, -1, 0, 0, 0.5f, 0.66f,
	    -Size.X * 0.5f, Size.Y * 0.5f, Size.Z * 0.5f, -1, 0, 0, 0.5f, 1,
	    -Size.X * 0.5f, Size.Y * 0.5f, -Size.Z * 0.5f, -1, 0, 0, 0, 1,
        };

        /// <summary>
        /// Each vertex is 8 floats, or 32 bytes: 3 for position, 3 for normal and 2 for uv, which
        /// the stride expression 2 * 3 * 4 + 2 * 4 spells out.
        /// </summary>
        protected override void OverrideDraw(int vbo, int vbi)
        {
            // vertices
            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo);
            GL.EnableVertexAttribArray(0);
            GL.VertexAttribPointer(0, 3,
                VertexAttribPointerType.Float, false,
                2 * 3 * sizeof(float) + 2 * sizeof(float), IntPtr.Zero);

            // normales
            GL.EnableVertexAttribArray(2);
            // The normal at location 2 and uv at location 1 use the same locations as
            // TrianglesModel's normals and PlaneModel's uv, so shaders built for those layouts can
            // read this one.
            GL.VertexAttribPointer(2, 3,
                VertexAttribPointerType.Float, false,
                2 * 3 * sizeof(float) + 2 * sizeof(float), new IntPtr(3 * sizeof(float)));

            // uv
            GL.EnableVertexAttribArray(1);
            // The uv data starts 6 floats, or 24 bytes, into each vertex. The coordinates split
            // the texture into a 2 by 3 grid with one cell per face: lower and upper in the v
            // 0–0.33 band, back and front in 0.33–0.66, and left and right in 0.66–1.
            GL.VertexAttribPointer(1, 2,
                VertexAttribPointerType.Float, false,
                2 * 3 * sizeof(float) + 2 * sizeof(float), new IntPtr(3 * 2 * sizeof(float)));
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
    }
}
