/*
 * Wraps one OpenGL ES shader object for a single stage. CreateFromString creates the object,
 * uploads the source and compiles it. It returns the shader on success and throws an exception
 * carrying the info log when compilation fails.
 */
using System;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl
{
    public class Shader : IDisposable
    {
        private readonly int _id;
        private readonly ShaderType _type;

        public Shader(ShaderType type)
        {
            _type = type;
            _id = GL.CreateShader(_type);
        }

        public int ID { get => _id; }

        public ShaderType Type { get => _type; }

        public void Dispose()
        {
            if (_id > 0) { GL.DeleteShader(_id); }
        }

        /// <summary>
        /// Returns false when the compile status is zero, after deleting the shader object.
        /// </summary>
        protected bool Compile()
        {
            GL.CompileShader(_id);
            GL.GetShader(_id, ShaderParameter.CompileStatus, out var compileStatus);
            if (compileStatus == 0) // Compile failed
            {
                GL.DeleteShader(_id);
                return false;
            }
            return true;
        }

        public static Shader CreateFromString(ShaderType type, string source)
        {
            var shader = new Shader(type);
            GL.ShaderSource(shader.ID, source);
            if (!shader.Compile())
            {
                // The log is appended to the message only when its reported length is positive.
                GL.GetShader(shader.ID, ShaderParameter.InfoLogLength, out var logLength);
                throw new Exception($"Failed to compile {type}." + (logLength > 0 ? " Log: " + GL.GetShaderInfoLog(shader.ID) : ""));
            }
            return shader;
        }
    }
}
