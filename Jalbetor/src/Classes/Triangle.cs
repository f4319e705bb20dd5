/*
 * A triangle made of three vertices with a lazily computed unit normal. The zero vector means "not
 * computed", so a degenerate triangle recomputes on every read. Changing vertices after the first
 * read leaves the cached normal unchanged unless it is set again.
 */
using Jalbetor.Ogl.Compute;
using OpenTK;
using System;

namespace Jalbetor.Classes
{
  public class Triangle
  {
    private Vector3 _normal;

    public Triangle()
    {
      Vertices = new Vector3[3];
    }

    public Triangle(Vector3 vertex1, Vector3 vertex2, Vector3 vertex3)
    {
      Vertices = new Vector3[3];
      Vertices[0] = vertex1;
      Vertices[1] = vertex2;
      Vertices[2] = vertex3;
    }

    //vectors are ordered counterclockwise
    public Vector3 Normal { get => _normal != default ? _normal : _normal = CalcNormal(this); set => _normal = value; }
    public Vector3[] Vertices { get; set; }
    public Vector3 V1 { get => Vertices[0]; }
    public Vector3 V2 { get => Vertices[1]; }
    public Vector3 V3 { get => Vertices[2]; }

    /// <summary>
    /// Normalises the cross product of (V1 - V2) and (V1 - V3). With counterclockwise vertices
    /// (0,0,0), (1,0,0), (0,1,0) this gives (0,0,1).
    /// </summary>
    public static Vector3 CalcNormal(Triangle triangle)
    {
      var u = triangle.Vertices[0] - triangle.Vertices[1];
      var t = triangle.Vertices[0] - triangle.Vertices[2];
      var cross = Vector3.Cross(u, t);
      cross.Normalize();
      return cross;
    }
  }
}
