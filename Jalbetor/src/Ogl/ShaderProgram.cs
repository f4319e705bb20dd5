/*
 * Builds and manages an OpenGL ES program from Shader objects. Attached shaders are tracked in a
 * dictionary keyed by shader id. Link binds fixed attribute locations for non-compute programs,
 * links, and throws with the program log on failure; it then detaches and disposes every attached
 * shader, since a linked program no longer needs them. Enable links lazily before making the
 * program current. The SetUniform overloads do nothing before linking or when a uniform is not
 * found. The static Create overloads prepend the GLSL ES 3.10 version line, plus a geometry-shader
 * extension line or a compute workgroup layout, then compile, attach and link in one step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl
{
    public class ShaderProgram
    {
        /// <summary>
        /// Fixed attribute slots that Link binds to a_position, a_texCoord, a_normal and a_color,
        /// so vertex setup code can use these constants instead of querying locations.
        /// </summary>
        public const int ATTRIB_VERTEX = 0;
        public const int ATTRIB_TEXCOORDS = 1;
        public const int ATTRIB_NORMAL = 2;
        public const int ATTRIB_COLOR = 3;

        private int _id;
        private readonly Dictionary<int, Shader> _shaders;
        /// <summary>
        /// Cleared by AttachShader and Dispose and set only by a successful Link; the location
        /// getters and uniform setters check it.
        /// </summary>
        private bool _isLinked;

        public ShaderProgram()
        {
            _id = GL.CreateProgram();
            _shaders = new Dictionary<int, Shader>();
        }

        public int ID { get => _id; }

        public Dictionary<int, Shader> Shaders { get => _shaders; }

        public void Dispose()
        {
            foreach (var shader in _shaders.Values) { shader.Dispose(); }
            _shaders.Clear();

            if (_id >= 0) { GL.DeleteProgram(_id); }
            _id = 0;
            _isLinked = false;
        }

        public void AttachShader(Shader shader)
        {
            GL.AttachShader(_id, shader.ID);

            // Dictionary.Add throws ArgumentException if a shader with the same id is attached
            // twice.
            _shaders.Add(shader.ID, shader);
            _isLinked = false;

        }

        public void DetachShader(Shader shader)
        {
            GL.DetachShader(_id, shader.ID);

            _shaders.Remove(shader.ID);
        }

        public void Link()
        {
            // With no attached shaders, nothing happens and _isLinked stays as it was. After a
            // successful Link has detached everything, calling Link again does nothing until new
            // shaders are attached.
            if (_shaders.Count > 0)
            {
                // Only the first entry's type decides whether this is a compute program, and
                // attribute bindings must be set before LinkProgram to take effect. The Create
                // overloads never mix a compute stage with other stages.
                if (_shaders.ElementAt(0).Value.Type != ShaderType.ComputeShader)
                {
                    GL.BindAttribLocation(_id, ATTRIB_VERTEX, "a_position");
                    GL.BindAttribLocation(_id, ATTRIB_TEXCOORDS, "a_texCoord");
                    GL.BindAttribLocation(_id, ATTRIB_NORMAL, "a_normal");
                    GL.BindAttribLocation(_id, ATTRIB_COLOR, "a_color");
                }

                GL.LinkProgram(_id);
                GL.GetProgram(_id, ProgramParameter.LinkStatus, out var status);
                if (status == 0) // Program link failed
                {
                    GL.GetProgramInfoLog(_id, out var log);
                    throw new Exception($"Failed to link program: {_id:x}. {log}");
                }

                // The values are copied into a separate list because DetachShader removes entries
                // from _shaders, and changing a dictionary while enumerating it throws.
                var shaders = new List<Shader>();
                shaders.AddRange(_shaders.Values);
                foreach (var shader in shaders)
                {
                    DetachShader(shader);
                    shader.Dispose();
                }
                shaders.Clear();

                _isLinked = true;
            }
        }

        public void Enable()
        {
            // Linking on first use lets callers attach shaders and call Enable without an explicit
            // Link. If Link had no shaders, the second check leaves the current program unchanged.
            if (!_isLinked) { Link(); }
            if (!_isLinked) { return; }

            GL.UseProgram(_id);
        }

        /// <summary>
        /// A binding set here only takes effect at the next link, because GL applies attribute
        /// bindings when linking.
        /// </summary>
        public void SetAttribLocation(string name, int location)
        {
            GL.BindAttribLocation(_id, location, name);
        }

        public int GetAttribLocation(string name)
        {
            // Returns -1 before linking, the same value GL returns for an unknown name, so callers
            // can treat both cases alike.
            return !_isLinked ? -1 : GL.GetAttribLocation(_id, name);
        }

        public int GetUniformLocation(string name)
        {
            return !_isLinked ? -1 : GL.GetUniformLocation(_id, name);
        }

        /// <summary>
        /// Each setter looks up the location by name on every call and skips the upload when the
        /// program is unlinked or the uniform is absent or optimized away. The value goes to
        /// whichever program is current, so Enable should be called first.
        /// </summary>
        public void SetUniform(string key, float value)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.Uniform1(uniformLocation, value);
        }

        public void SetUniform(string key, int value)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.Uniform1(uniformLocation, value);
        }

        public void SetUniform(string key, uint value)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.Uniform1(uniformLocation, value);
        }

        public void SetUniform(string key, Vector2 value)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.Uniform2(uniformLocation, value);
        }

        public void SetUniform(string key, Vector3 value)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.Uniform3(uniformLocation, value);
        }

        public void SetUniform(string key, Vector4 value)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.Uniform4(uniformLocation, value);
        }

        /// <summary>
        /// Color is converted to Color4 to get float RGBA components, so a channel value of 255
        /// becomes 1.0.
        /// </summary>
        public void SetUniform(string key, Color value)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.Uniform4(uniformLocation, (Color4)value);
        }

        public void SetUniform(string key, Matrix3 value, bool transpose = false)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.UniformMatrix3(uniformLocation, transpose, ref value);
        }

        public void SetUniform(string key, Matrix4 value, bool transpose = false)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.UniformMatrix4(uniformLocation, transpose, ref value);
        }

        /// <summary>
        /// count is the number of array elements written starting at the uniform's location; for
        /// example, 3 for a float[3] uniform.
        /// </summary>
        public void SetUniform(string key, int count, float[] values)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.Uniform1(uniformLocation, count, values);
        }

        public void SetUniform(string key, int count, int[] values)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.Uniform1(uniformLocation, count, values);
        }

        public void SetUniform(string key, int count, uint[] values)
        {
            if (!_isLinked) { return; }
            var uniformLocation = GetUniformLocation(key);
            if (uniformLocation < 0) { return; }
            GL.Uniform1(uniformLocation, count, values);
        }

        public static void Disable()
        {
            GL.UseProgram(0);
        }

        /// <summary>
        /// The version directive must be the first line of a GLSL source, which is why it is
        /// prepended and the caller's sources start after it. The geometry-shader extension is
        /// marked require, so this overload fails to compile on devices without that extension.
        /// </summary>
        public static ShaderProgram Create(string vertShaderSource, string fragShaderSource, string geomShaderSource)
        {
            var vertSource = "#version 310 es\n\n";
            vertSource += vertShaderSource;
            var fragSource = "#version 310 es\n\n";
            fragSource += fragShaderSource;
            var geomSource = "#version 310 es\n";
            geomSource += "#extension GL_EXT_geometry_shader : require\n\n";
            geomSource += geomShaderSource;
            // All stages are compiled before the program object is created, so a compile error
            // throws before any program exists.
            var vertShader = Shader.CreateFromString(ShaderType.VertexShader, vertSource);
            var fragShader = Shader.CreateFromString(ShaderType.FragmentShader, fragSource);
            var geomShader = Shader.CreateFromString(ShaderType.GeometryShader, geomSource);
            var program = new ShaderProgram();
            program.AttachShader(vertShader);
            program.AttachShader(fragShader);
            program.AttachShader(geomShader);
            program.Link();
            return program;
        }

        public static ShaderProgram Create(string vertShaderSource, string fragShaderSource)
        {
            var vertSource = "#version 310 es\n\n";
            vertSource += vertShaderSource;
            var fragSource = "#version 310 es\n\n";
            fragSource += fragShaderSource;
            var vertShader = Shader.CreateFromString(ShaderType.VertexShader, vertSource);
            var fragShader = Shader.CreateFromString(ShaderType.FragmentShader, fragSource);
            var program = new ShaderProgram();
            program.AttachShader(vertShader);
            program.AttachShader(fragShader);
            program.Link();
            return program;
        }

        public static ShaderProgram Create(string compShaderSource, int sizeX = 1, int sizeY = 1, int sizeZ = 1)
        {
            var source = "#version 310 es\n\n";
            // The workgroup size becomes a layout line; for example, sizes 8, 8 and 1 give
            // "layout(local_size_x = 8, local_size_y = 8, local_size_z = 1) in;".
            source += $"layout(local_size_x = {sizeX}, local_size_y = {sizeY}, local_size_z = {sizeZ}) in;\n\n";
            source += compShaderSource;
            var compShader = Shader.CreateFromString(ShaderType.ComputeShader, source);
            var program = new ShaderProgram();
            program.AttachShader(compShader);
            program.Link();
            return program;
        }

        public static ShaderProgram Create(string compShaderSource, Vector3 size)
        {
            // The int casts truncate the components, so 7.9 becomes 7.
            return Create(compShaderSource, (int)size.X, (int)size.Y, (int)size.Z);
        }

        public static ShaderProgram Create(string compShaderSource, Vector2 size)
        {
            // The 2D form fixes local_size_z at 1.
            return Create(compShaderSource, (int)size.X, (int)size.Y, 1);
        }
    }
}
