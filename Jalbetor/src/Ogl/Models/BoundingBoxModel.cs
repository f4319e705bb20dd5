/*
 * Draws a cube's outline as lines instead of filled faces, reusing the buffers CubeModel passes in
 * and replacing only its index list and draw call.
 */
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Models
{
    // OpenGL ES 3.0
    public class BoundingBoxModel : CubeModel
    {
        /// <summary>
        /// One line strip of 17 indices covers all 12 cube edges, retracing four of them so that
        /// one strip is enough.
        /// </summary>
        protected override ushort[] Indices { get; } = new ushort[]
        {
           0, 1, 2, 3, 0, 4, 7, 3, 2, 6, 7, 4, 5, 1, 2, 6, 5
        };

        public BoundingBoxModel() : base()
        {
            
        }

        public BoundingBoxModel(float width, float height, float depth)
            : base(width, height, depth)
        {
            
        }

        protected override void OverrideDraw(int vbo, int vbi)
        {
            // vertices
            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo);
            GL.EnableVertexAttribArray(0);
            // Only the first three of each six floats, the position, are read.
            GL.VertexAttribPointer(0, 3,
                VertexAttribPointerType.Float, false, 6 * sizeof(float), System.IntPtr.Zero);
            // indices 
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, vbi);

            // draw
            GL.DrawElementsInstanced(PrimitiveType.LineStrip, Indices.Length,
                DrawElementsType.UnsignedShort, System.IntPtr.Zero, 1 /* only one instance */);

            // unbind
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);

        }
    }
}
