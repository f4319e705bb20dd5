/*
 * Turns triangles into a flat-shaded OpenGL mesh. Create writes each triangle's three corners,
 * each followed by the face normal, into one float array and passes it to PointsModel. PointsModel
 * uploads the array and counts vertices as floats divided by BlockSize. OverrideUpdate adds the
 * normal attribute while the VAO is bound, and OverrideDraw draws the vertices as triangles.
 */
using Jalbetor.Classes;

using OpenTK;
using OpenTK.Graphics.ES31;

using System;
using System.Threading.Tasks;

namespace Jalbetor.Ogl.Models
{
    public class TrianglesModel : PointsModel
    {
        public TrianglesModel() : base()
        {
            
        }

        /// <summary>
        /// length counts floats: the base divides it by BlockSize, which is already 6 here, so 36
        /// gives Length 6, or two triangles.
        /// </summary>
        public TrianglesModel(int length) : base(length)
        {
            
        }

        protected override int BlockSize => 6;

        public void Create(Triangle[] triangles)
        {
            int length = triangles.Length;

            // координаты 3 вершин и нормаль
            float[] points = new float[length * 3 * 6];

            // Each iteration writes only its own 18-float slice starting at 18 * i, so the
            // parallel writes never overlap. Example: 18 triangles make 324 floats, which the base
            // counts as 54 vertices.
            Parallel.For(0, length, i =>
            {
                // найдем нормаль к треугольнику
                Vector3 normal = Triangle.CalcNormal(triangles[i]);

                // запишем нормаль во все 3 вершины треугольника
                Vector3 t0 = triangles[i].Vertices[0];
                Vector3 t1 = triangles[i].Vertices[1];
                Vector3 t2 = triangles[i].Vertices[2];

                points[18 * i + 0] = t0.X;
                points[18 * i + 1] = t0.Y;
                points[18 * i + 2] = t0.Z;
                points[18 * i + 3] = normal.X;
                points[18 * i + 4] = normal.Y;
                points[18 * i + 5] = normal.Z;

                points[18 * i + 6] = t1.X;
                points[18 * i + 7] = t1.Y;
                points[18 * i + 8] = t1.Z;
                points[18 * i + 9] = normal.X;
                points[18 * i + 10] = normal.Y;
                points[18 * i + 11] = normal.Z;

                points[18 * i + 12] = t2.X;
                points[18 * i + 13] = t2.Y;
                points[18 * i + 14] = t2.Z;
                points[18 * i + 15] = normal.X;
                points[18 * i + 16] = normal.Y;
                points[18 * i + 17] = normal.Z;
            });

            base.Create(points);
        }

        protected override void OverrideUpdate()
        {
            // normal
            GL.EnableVertexAttribArray(2);
            // The 12-byte offset skips the position; the base calls this while the VAO is bound,
            // so the pointer is stored in that VAO.
            GL.VertexAttribPointer(2, 3, 
                VertexAttribPointerType.Float, false, BlockSize * sizeof(float),
                new IntPtr(sizeof(float) * 3));
        }

        /// <summary>
        /// With indirect rendering the vertex count comes from the indirect buffer's command rather
        /// than Length.
        /// </summary>
        protected override void OverrideDraw(int vao, int ib)
        {
            // ==== DRAW ====
            // bind vertex array
            GL.BindVertexArray(vao);

            // BIND INDIRECT BUFFER
            if (UseIndirectRendering)
                GL.BindBuffer(BufferTarget.DrawIndirectBuffer, ib);

            // DRAW DATA
            if (UseIndirectRendering)
                GL.DrawArraysIndirect(PrimitiveType.Triangles, IntPtr.Zero);
            else
                GL.DrawArraysInstanced(PrimitiveType.Triangles, 0, Length,
                    1 /* only one instance */);

            // unbind
            GL.BindVertexArray(0);

            if (UseIndirectRendering)
                GL.BindBuffer(BufferTarget.DrawIndirectBuffer, 0);
        }
    }
}
