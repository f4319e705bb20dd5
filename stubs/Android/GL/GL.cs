// Stand-in for OpenTK's ES 3.1 GL class: the members the code calls, over Debian's libGLESv2 (Mesa).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace OpenTK.Graphics.ES31
{
    public static unsafe class GL
    {
        private const string Lib = "libGLESv2.so.2";

        public static void ActiveTexture(TextureUnit texture) => glActiveTexture((int)texture);
        public static void AttachShader(int program, int shader) => glAttachShader(program, shader);
        public static void DetachShader(int program, int shader) => glDetachShader(program, shader);
        public static void BindAttribLocation(int program, int index, string name) => glBindAttribLocation(program, index, name);
        public static void BindBuffer(BufferTarget target, int buffer) => glBindBuffer((int)target, buffer);
        public static void BindBufferBase(BufferRangeTarget target, int index, int buffer) => glBindBufferBase((int)target, index, buffer);
        public static void BindFramebuffer(FramebufferTarget target, int framebuffer) => glBindFramebuffer((int)target, framebuffer);
        public static void BindRenderbuffer(RenderbufferTarget target, int renderbuffer) => glBindRenderbuffer((int)target, renderbuffer);
        public static void BindTexture(TextureTarget target, int texture) => glBindTexture((int)target, texture);
        public static void BindVertexArray(int array) => glBindVertexArray(array);
        public static void BlendFunc(BlendingFactorSrc src, BlendingFactorDest dst) => glBlendFunc((int)src, (int)dst);

        public static void BindImageTexture(int unit, int texture, int level, bool layered, int layer, All access, All format)
            => glBindImageTexture(unit, texture, level, layered ? (byte)1 : (byte)0, layer, (int)access, (int)format);

        public static void BufferData(BufferTarget target, IntPtr size, IntPtr data, BufferUsage usage)
            => glBufferData((int)target, size, data, (int)usage);

        public static void BufferData<T>(BufferTarget target, IntPtr size, T[] data, BufferUsage usage) where T : struct
        {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { glBufferData((int)target, size, handle.AddrOfPinnedObject(), (int)usage); }
            finally { handle.Free(); }
        }

        public static void BufferData<T>(BufferTarget target, IntPtr size, ref T data, BufferUsage usage) where T : struct
        {
            var copy = data;
            glBufferData((int)target, size, (IntPtr)Unsafe.AsPointer(ref copy), (int)usage);
        }

        public static void BufferSubData<T>(BufferTarget target, IntPtr offset, IntPtr size, T[] data) where T : struct
        {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { glBufferSubData((int)target, offset, size, handle.AddrOfPinnedObject()); }
            finally { handle.Free(); }
        }

        public static void Clear(ClearBufferMask mask) => glClear((int)mask);
        public static void ClearColor(float red, float green, float blue, float alpha) => glClearColor(red, green, blue, alpha);
        public static void ClearColor(System.Drawing.Color color) => glClearColor(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        public static void CompileShader(int shader) => glCompileShader(shader);
        public static int CreateProgram() => glCreateProgram();
        public static int CreateShader(ShaderType type) => glCreateShader((int)type);
        public static void CullFace(CullFaceMode mode) => glCullFace((int)mode);
        public static void DeleteProgram(int program) => glDeleteProgram(program);
        public static void DeleteShader(int shader) => glDeleteShader(shader);
        public static void DeleteTexture(int texture) => glDeleteTextures(1, &texture);
        public static void DeleteBuffers(int n, ref int buffers) { fixed (int* p = &buffers) glDeleteBuffers(n, p); }
        public static void DeleteFramebuffers(int n, ref int buffers) { fixed (int* p = &buffers) glDeleteFramebuffers(n, p); }
        public static void DeleteRenderbuffers(int n, ref int buffers) { fixed (int* p = &buffers) glDeleteRenderbuffers(n, p); }
        public static void DeleteVertexArrays(int n, ref int arrays) { fixed (int* p = &arrays) glDeleteVertexArrays(n, p); }
        public static void DepthFunc(DepthFunction func) => glDepthFunc((int)func);
        public static void Enable(EnableCap cap) => glEnable((int)cap);
        public static void Disable(EnableCap cap) => glDisable((int)cap);
        public static void DispatchCompute(int x, int y, int z) => glDispatchCompute(x, y, z);
        public static void DrawArraysIndirect(PrimitiveType mode, IntPtr indirect) => glDrawArraysIndirect((int)mode, indirect);
        public static void DrawArraysInstanced(PrimitiveType mode, int first, int count, int instances) => glDrawArraysInstanced((int)mode, first, count, instances);

        public static void DrawElementsInstanced(PrimitiveType mode, int count, DrawElementsType type, IntPtr indices, int instances)
            => glDrawElementsInstanced((int)mode, count, (int)type, indices, instances);

        public static void EnableVertexAttribArray(int index) => glEnableVertexAttribArray(index);
        public static void Finish() => glFinish();

        public static void FramebufferTexture2D(FramebufferTarget target, FramebufferSlot attachment, TextureTarget textarget, int texture, int level)
            => glFramebufferTexture2D((int)target, (int)attachment, (int)textarget, texture, level);

        public static void FramebufferRenderbuffer(FramebufferTarget target, FramebufferSlot attachment, RenderbufferTarget rbTarget, int renderbuffer)
            => glFramebufferRenderbuffer((int)target, (int)attachment, (int)rbTarget, renderbuffer);

        public static void GenBuffers(int n, out int buffers) { fixed (int* p = &buffers) glGenBuffers(n, p); }
        public static void GenFramebuffers(int n, out int buffers) { fixed (int* p = &buffers) glGenFramebuffers(n, p); }
        public static void GenRenderbuffers(int n, out int buffers) { fixed (int* p = &buffers) glGenRenderbuffers(n, p); }
        public static void GenVertexArrays(int n, out int arrays) { fixed (int* p = &arrays) glGenVertexArrays(n, p); }
        public static int GenTexture() { int id; glGenTextures(1, &id); return id; }
        public static void GenerateMipmap(TextureTarget target) => glGenerateMipmap((int)target);
        public static int GetAttribLocation(int program, string name) => glGetAttribLocation(program, name);
        public static int GetUniformLocation(int program, string name) => glGetUniformLocation(program, name);

        public static void GetInteger(GetIndexedPName target, int index, out int data) { fixed (int* p = &data) glGetIntegeri_v((int)target, index, p); }
        public static void GetInteger(All pname, out int data) { fixed (int* p = &data) glGetIntegerv((int)pname, p); }
        public static void GetInteger(GetPName pname, out int data) { fixed (int* p = &data) glGetIntegerv((int)pname, p); }
        public static void GetProgram(int program, ProgramParameter pname, out int value) { fixed (int* p = &value) glGetProgramiv(program, (int)pname, p); }
        public static void GetShader(int shader, ShaderParameter pname, out int value) { fixed (int* p = &value) glGetShaderiv(shader, (int)pname, p); }

        public static void GetProgramInfoLog(int program, out string log)
        {
            int length;
            glGetProgramiv(program, 0x8B84, &length);
            var buffer = new byte[Math.Max(length, 1)];
            fixed (byte* p = buffer) glGetProgramInfoLog(program, buffer.Length, &length, p);
            log = Encoding.UTF8.GetString(buffer, 0, Math.Max(length, 0));
        }

        public static string GetShaderInfoLog(int shader)
        {
            int length;
            glGetShaderiv(shader, (int)ShaderParameter.InfoLogLength, &length);
            var buffer = new byte[Math.Max(length, 1)];
            fixed (byte* p = buffer) glGetShaderInfoLog(shader, buffer.Length, &length, p);
            return Encoding.UTF8.GetString(buffer, 0, Math.Max(length, 0));
        }

        public static void LineWidth(float width) => glLineWidth(width);
        public static void LinkProgram(int program) => glLinkProgram(program);

        public static IntPtr MapBufferRange(BufferTarget target, IntPtr offset, IntPtr length, BufferAccessMask access)
            => glMapBufferRange((int)target, offset, length, (int)access);

        public static bool UnmapBuffer(BufferTarget target) => glUnmapBuffer((int)target) != 0;
        public static void MemoryBarrier(MemoryBarrierMask barriers) => glMemoryBarrier((int)barriers);

        public static void ReadPixels<T>(int x, int y, int width, int height, PixelFormat format, PixelType type, T[] pixels) where T : struct
        {
            var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try { glReadPixels(x, y, width, height, (int)format, (int)type, handle.AddrOfPinnedObject()); }
            finally { handle.Free(); }
        }

        public static void RenderbufferStorage(RenderbufferTarget target, RenderbufferInternalFormat format, int width, int height)
            => glRenderbufferStorage((int)target, (int)format, width, height);

        public static void ShaderSource(int shader, string source)
        {
            var bytes = Encoding.UTF8.GetBytes(source);
            fixed (byte* p = bytes)
            {
                var strings = p;
                var length = bytes.Length;
                glShaderSource(shader, 1, &strings, &length);
            }
        }

        public static void TexImage2D(TextureTarget target, int level, PixelInternalFormat internalFormat, int width, int height, int border, PixelFormat format, PixelType type, IntPtr pixels)
            => glTexImage2D((int)target, level, (int)internalFormat, width, height, border, (int)format, (int)type, pixels);

        public static void TexImage2D<T>(TextureTarget target, int level, PixelInternalFormat internalFormat, int width, int height, int border, PixelFormat format, PixelType type, T[] pixels) where T : struct
        {
            var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try { TexImage2D(target, level, internalFormat, width, height, border, format, type, handle.AddrOfPinnedObject()); }
            finally { handle.Free(); }
        }

        public static void TexImage3D<T>(TextureTarget3D target, int level, TextureComponentCount internalFormat, int width, int height, int depth, int border, PixelFormat format, PixelType type, T[] pixels) where T : struct
        {
            var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try { glTexImage3D((int)target, level, (int)internalFormat, width, height, depth, border, (int)format, (int)type, handle.AddrOfPinnedObject()); }
            finally { handle.Free(); }
        }

        public static void TexParameter(TextureTarget target, TextureParameterName pname, int value) => glTexParameteri((int)target, (int)pname, value);

        public static void TexStorage3D(TextureTarget3D target, int levels, SizedInternalFormat format, int width, int height, int depth)
            => glTexStorage3D((int)target, levels, (int)format, width, height, depth);

        public static void TexSubImage2D<T>(TextureTarget target, int level, int x, int y, int width, int height, PixelFormat format, PixelType type, T[] pixels) where T : struct
        {
            var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try { glTexSubImage2D((int)target, level, x, y, width, height, (int)format, (int)type, handle.AddrOfPinnedObject()); }
            finally { handle.Free(); }
        }

        public static void TexSubImage3D<T>(TextureTarget3D target, int level, int x, int y, int z, int width, int height, int depth, PixelFormat format, PixelType type, T[] pixels) where T : struct
        {
            var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try { glTexSubImage3D((int)target, level, x, y, z, width, height, depth, (int)format, (int)type, handle.AddrOfPinnedObject()); }
            finally { handle.Free(); }
        }

        public static void Uniform1(int location, float value) => glUniform1f(location, value);
        public static void Uniform1(int location, int value) => glUniform1i(location, value);
        public static void Uniform1(int location, uint value) => glUniform1ui(location, value);
        public static void Uniform1(int location, int count, float[] values) { fixed (float* p = values) glUniform1fv(location, count, p); }
        public static void Uniform1(int location, int count, int[] values) { fixed (int* p = values) glUniform1iv(location, count, p); }
        public static void Uniform1(int location, int count, uint[] values) { fixed (uint* p = values) glUniform1uiv(location, count, p); }
        public static void Uniform2(int location, Vector2 value) => glUniform2f(location, value.X, value.Y);
        public static void Uniform3(int location, Vector3 value) => glUniform3f(location, value.X, value.Y, value.Z);
        public static void Uniform4(int location, Vector4 value) => glUniform4f(location, value.X, value.Y, value.Z, value.W);
        public static void Uniform4(int location, Color4 value) => glUniform4f(location, value.R, value.G, value.B, value.A);
        public static void UniformMatrix3(int location, bool transpose, ref Matrix3 matrix) { fixed (Matrix3* p = &matrix) glUniformMatrix3fv(location, 1, transpose ? (byte)1 : (byte)0, (float*)p); }
        public static void UniformMatrix4(int location, bool transpose, ref Matrix4 matrix) { fixed (Matrix4* p = &matrix) glUniformMatrix4fv(location, 1, transpose ? (byte)1 : (byte)0, (float*)p); }
        public static void UseProgram(int program) => glUseProgram(program);

        public static void VertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, IntPtr offset)
            => glVertexAttribPointer(index, size, (int)type, normalized ? (byte)1 : (byte)0, stride, offset);

        public static void VertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, int offset)
            => VertexAttribPointer(index, size, type, normalized, stride, (IntPtr)offset);

        public static void Viewport(int x, int y, int width, int height) => glViewport(x, y, width, height);

        [DllImport(Lib)] private static extern void glActiveTexture(int texture);
        [DllImport(Lib)] private static extern void glAttachShader(int program, int shader);
        [DllImport(Lib)] private static extern void glDetachShader(int program, int shader);
        [DllImport(Lib)] private static extern void glBindAttribLocation(int program, int index, string name);
        [DllImport(Lib)] private static extern void glBindBuffer(int target, int buffer);
        [DllImport(Lib)] private static extern void glBindBufferBase(int target, int index, int buffer);
        [DllImport(Lib)] private static extern void glBindFramebuffer(int target, int framebuffer);
        [DllImport(Lib)] private static extern void glBindImageTexture(int unit, int texture, int level, byte layered, int layer, int access, int format);
        [DllImport(Lib)] private static extern void glBindRenderbuffer(int target, int renderbuffer);
        [DllImport(Lib)] private static extern void glBindTexture(int target, int texture);
        [DllImport(Lib)] private static extern void glBindVertexArray(int array);
        [DllImport(Lib)] private static extern void glBlendFunc(int src, int dst);
        [DllImport(Lib)] private static extern void glBufferData(int target, IntPtr size, IntPtr data, int usage);
        [DllImport(Lib)] private static extern void glBufferSubData(int target, IntPtr offset, IntPtr size, IntPtr data);
        [DllImport(Lib)] private static extern void glClear(int mask);
        [DllImport(Lib)] private static extern void glClearColor(float r, float g, float b, float a);
        [DllImport(Lib)] private static extern void glCompileShader(int shader);
        [DllImport(Lib)] private static extern int glCreateProgram();
        [DllImport(Lib)] private static extern int glCreateShader(int type);
        [DllImport(Lib)] private static extern void glCullFace(int mode);
        [DllImport(Lib)] private static extern void glDeleteBuffers(int n, int* buffers);
        [DllImport(Lib)] private static extern void glDeleteFramebuffers(int n, int* buffers);
        [DllImport(Lib)] private static extern void glDeleteProgram(int program);
        [DllImport(Lib)] private static extern void glDeleteRenderbuffers(int n, int* buffers);
        [DllImport(Lib)] private static extern void glDeleteShader(int shader);
        [DllImport(Lib)] private static extern void glDeleteTextures(int n, int* textures);
        [DllImport(Lib)] private static extern void glDeleteVertexArrays(int n, int* arrays);
        [DllImport(Lib)] private static extern void glDepthFunc(int func);
        [DllImport(Lib)] private static extern void glDisable(int cap);
        [DllImport(Lib)] private static extern void glDispatchCompute(int x, int y, int z);
        [DllImport(Lib)] private static extern void glDrawArraysIndirect(int mode, IntPtr indirect);
        [DllImport(Lib)] private static extern void glDrawArraysInstanced(int mode, int first, int count, int instances);
        [DllImport(Lib)] private static extern void glDrawElementsInstanced(int mode, int count, int type, IntPtr indices, int instances);
        [DllImport(Lib)] private static extern void glEnable(int cap);
        [DllImport(Lib)] private static extern void glEnableVertexAttribArray(int index);
        [DllImport(Lib)] private static extern void glFinish();
        [DllImport(Lib)] private static extern void glFramebufferRenderbuffer(int target, int attachment, int rbTarget, int renderbuffer);
        [DllImport(Lib)] private static extern void glFramebufferTexture2D(int target, int attachment, int textarget, int texture, int level);
        [DllImport(Lib)] private static extern void glGenBuffers(int n, int* buffers);
        [DllImport(Lib)] private static extern void glGenFramebuffers(int n, int* buffers);
        [DllImport(Lib)] private static extern void glGenRenderbuffers(int n, int* buffers);
        [DllImport(Lib)] private static extern void glGenTextures(int n, int* textures);
        [DllImport(Lib)] private static extern void glGenVertexArrays(int n, int* arrays);
        [DllImport(Lib)] private static extern void glGenerateMipmap(int target);
        [DllImport(Lib)] private static extern int glGetAttribLocation(int program, string name);
        [DllImport(Lib)] private static extern void glGetIntegeri_v(int target, int index, int* data);
        [DllImport(Lib)] private static extern void glGetIntegerv(int pname, int* data);
        [DllImport(Lib)] private static extern void glGetProgramInfoLog(int program, int bufSize, int* length, byte* log);
        [DllImport(Lib)] private static extern void glGetProgramiv(int program, int pname, int* value);
        [DllImport(Lib)] private static extern void glGetShaderInfoLog(int shader, int bufSize, int* length, byte* log);
        [DllImport(Lib)] private static extern void glGetShaderiv(int shader, int pname, int* value);
        [DllImport(Lib)] private static extern int glGetUniformLocation(int program, string name);
        [DllImport(Lib)] private static extern void glLineWidth(float width);
        [DllImport(Lib)] private static extern void glReadPixels(int x, int y, int width, int height, int format, int type, IntPtr pixels);
        [DllImport(Lib)] private static extern void glLinkProgram(int program);
        [DllImport(Lib)] private static extern IntPtr glMapBufferRange(int target, IntPtr offset, IntPtr length, int access);
        [DllImport(Lib)] private static extern void glMemoryBarrier(int barriers);
        [DllImport(Lib)] private static extern void glRenderbufferStorage(int target, int format, int width, int height);
        [DllImport(Lib)] private static extern void glShaderSource(int shader, int count, byte** strings, int* lengths);
        [DllImport(Lib)] private static extern void glTexImage2D(int target, int level, int internalFormat, int width, int height, int border, int format, int type, IntPtr pixels);
        [DllImport(Lib)] private static extern void glTexImage3D(int target, int level, int internalFormat, int width, int height, int depth, int border, int format, int type, IntPtr pixels);
        [DllImport(Lib)] private static extern void glTexParameteri(int target, int pname, int value);
        [DllImport(Lib)] private static extern void glTexStorage3D(int target, int levels, int format, int width, int height, int depth);
        [DllImport(Lib)] private static extern void glTexSubImage2D(int target, int level, int x, int y, int width, int height, int format, int type, IntPtr pixels);
        [DllImport(Lib)] private static extern void glTexSubImage3D(int target, int level, int x, int y, int z, int width, int height, int depth, int format, int type, IntPtr pixels);
        [DllImport(Lib)] private static extern void glUniform1f(int location, float value);
        [DllImport(Lib)] private static extern void glUniform1i(int location, int value);
        [DllImport(Lib)] private static extern void glUniform1ui(int location, uint value);
        [DllImport(Lib)] private static extern void glUniform1fv(int location, int count, float* values);
        [DllImport(Lib)] private static extern void glUniform1iv(int location, int count, int* values);
        [DllImport(Lib)] private static extern void glUniform1uiv(int location, int count, uint* values);
        [DllImport(Lib)] private static extern void glUniform2f(int location, float x, float y);
        [DllImport(Lib)] private static extern void glUniform3f(int location, float x, float y, float z);
        [DllImport(Lib)] private static extern void glUniform4f(int location, float x, float y, float z, float w);
        [DllImport(Lib)] private static extern void glUniformMatrix3fv(int location, int count, byte transpose, float* value);
        [DllImport(Lib)] private static extern void glUniformMatrix4fv(int location, int count, byte transpose, float* value);
        [DllImport(Lib)] private static extern byte glUnmapBuffer(int target);
        [DllImport(Lib)] private static extern void glUseProgram(int program);
        [DllImport(Lib)] private static extern void glVertexAttribPointer(int index, int size, int type, byte normalized, int stride, IntPtr pointer);
        [DllImport(Lib)] private static extern void glViewport(int x, int y, int width, int height);
    }
}
