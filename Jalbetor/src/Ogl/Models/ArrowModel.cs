/*
 * Builds a solid 3D arrow as a triangle mesh: a thin square shaft with a square pyramid head, laid
 * out along +X and then rotated to point along a chosen direction. Create stores the size and a
 * normalized direction. CalcTriangles computes 13 corner points, rotates them and joins them into
 * 18 triangles. The result goes to the inherited TrianglesModel.Create, which packs positions and
 * normals and uploads them through OpenGL, so Create must run while a GL context is current.
 */
using Jalbetor.Classes;
using OpenTK;
using System;
using System.Collections.Generic;

namespace Jalbetor.Ogl.Models
{
    public sealed class ArrowModel : TrianglesModel
    {
        /// <summary>
        /// Multiplied by the arrow size to give the shaft's half-thickness, so size 1 gives a shaft
        /// 0.02 across.
        /// </summary>
        private const float LINE_SIZE = 0.01f;
        /// <summary>
        /// Fraction of the total length taken by the head; the shaft ends at size * (1 -
        /// HEAD_SIZE).
        /// </summary>
        private const float HEAD_SIZE = 0.2f;
        /// <summary>
        /// In degrees; its tangent times the head length gives the half-width of the head's base
        /// square.
        /// </summary>
        private const float HEAD_ANGLE = 20f;

        private Vector3 _direction = Vector3.UnitX;
        private float _size = 1f;

        public float Size => _size;
        public Vector3 Direction => new Vector3(_direction);

        public ArrowModel() : base()
        {

        }

        public void Create(Vector3 direction, float size)
        {
            _size = size;
            _direction = direction;

            // normalize
            if (_direction.Length == 0)
                _direction = Vector3.UnitX;
            // The zero check must come first, because normalizing a zero-length vector would
            // divide by zero and fill the direction with NaN.
            _direction.Normalize();

            Create(CalcTriangles());
        }

        private Triangle[] CalcTriangles()
        {
            // Worked example for size 1: a = 0.01, b = 0.8 and c = 0.2 * tan(20°) ≈ 0.073, so the
            // head's base is about seven times wider than the shaft.
            float a = _size * LINE_SIZE;
            float b = _size * (1f - HEAD_SIZE);
            float c = (float)(_size * HEAD_SIZE
                * Math.Tan(MathHelper.DegreesToRadians(HEAD_ANGLE)));

            // начальное направление стрелы
            Vector3 start = Vector3.UnitX;

            // углы стрелы
            List<Vector3> points = new List<Vector3>()
            {
                new Vector3(0f, -a, a),
                new Vector3(0f, a, a),
                new Vector3(0f, a, -a),
                new Vector3(0f, -a, -a),

                new Vector3(b, -a, a),
                new Vector3(b, a, a),
                new Vector3(b, a, -a),
                new Vector3(b, -a, -a),

                new Vector3(b, -c, c),
                new Vector3(b, c, c),
                new Vector3(b, c, -c),
                new Vector3(b, -c, -c),
                new Vector3(_size, 0f, 0f)
            };

            // матрица поворота

            Vector3 v = Vector3.Cross(start, _direction);
            // A zero cross product means the direction is parallel to X; +X needs no rotation,
            // and -X is handled by a half turn about Z.
            if (v.Length != 0)
            {
                // Rodrigues' rotation taking +X onto the direction: c0 is the cosine of the angle
                // and v is the axis scaled by the sine. coef equals 1 / (1 + c0), and it is finite
                // here because a nonzero cross product means c0 is not ±1.
                float c0 = Vector3.Dot(start, _direction);
                float coef = (1f - c0) / (1f - c0 * c0);

                // Written row by row as the usual column-vector rotation matrix, then transposed
                // because Vector3.TransformVector multiplies the vector as a row on the left.
                // Example: direction +Y gives v = +Z, c0 = 0 and coef = 1, so (1, 0, 0) maps to
                // (0, 1, 0).
                Matrix4 rot = new Matrix4(
                    c0 + coef * v.X * v.X, coef * v.X * v.Y - v.Z, 
                    coef * v.X * v.Z + v.Y, 0f,
                    coef * v.X * v.Y + v.Z, 
                    c0 + coef * v.Y * v.Y, coef * v.Y * v.Z - v.X, 0f,
                    coef * v.X * v.Z - v.Y, coef * v.Y * v.Z + v.X, 
                    c0 + coef * v.Z * v.Z, 0f, 0f, 0f, 0f, 1f);

                // поворачиваем каждую точку
                for (int i = 0; i < points.Count; i++)
                    points[i] = Vector3.TransformVector(points[i], Matrix4.Transpose(rot));
            }
            else if (_direction.X < 0)
            {
                // Negating X and Y together is a rotation, not a mirror, so the triangle winding
                // is not flipped.
                for (int i = 0; i < points.Count; i++)
                    points[i] = new Vector3(-points[i].X, -points[i].Y, points[i].Z);
            }

            // Eighteen triangles. Twelve close the shaft box between points 0–3 at x = 0 and
            // points 4–7 at x = b. Two fill the head's base square, points 8–11. Four join the
            // base edges to the tip, point 12.
            return new Triangle[]
            {
                // head down
                new Triangle(points[0], points[1], points[2]),
                new Triangle(points[0], points[2], points[3]),
                // head up
                new Triangle(points[4], points[6], points[5]),
                new Triangle(points[4], points[7], points[6]),
                // head left
                new Triangle(points[0], points[4], points[5]),
                new Triangle(points[0], points[5], points[1]),
                // head right
                new Triangle(points[2], points[6], points[7]),
                new Triangle(points[2], points[7], points[3]),
                // head forward
                new Triangle(points[1], points[5], points[6]),
                new Triangle(points[1], points[6], points[2]),
                // head back
                new Triangle(points[3], points[7], points[4]),
                new Triangle(points[3], points[4], points[0]),
                // end
                new Triangle(points[8], points[9], points[10]),
                new Triangle(points[8], points[10], points[11]),
                new Triangle(points[12], points[8], points[11]),
                new Triangle(points[12], points[11], points[10]),
                new Triangle(points[12], points[10], points[9]),
                new Triangle(points[12], points[9], points[8])
            };
        }
    }
}
