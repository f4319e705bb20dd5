/*
 * Wraps an OpenGL ES shader storage buffer whose size in bytes is fixed at construction. The
 * constructor only generates a handle, so CreateEmpty or Create must allocate the storage. After
 * that, Update writes from offset 0, ReadFloats and ReadIntegers map a range for reading and copy
 * it out, and EnableBinding attaches the buffer to an indexed binding point for shaders. Update,
 * the read methods and the factories bind the generic storage-buffer target themselves and reset
 * it to zero afterwards.
 */
using System;
using System.Runtime.InteropServices;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Buffers
{
    public class StorageBufferObject
    {
        private int _id;
        /// <summary>
        /// The size is kept in bytes as IntPtr, the type that GL size arguments take, and Size
        /// casts it back to int.
        /// </summary>
        private readonly IntPtr _size;

        public StorageBufferObject(int size)
        {
            _size = (IntPtr)size;
            GL.GenBuffers(1, out _id);
        }

        public int ID { get => _id; }

        public int Size { get => (int)_size; }

        public void Enable()
        {
            GL.BindBuffer(BufferTarget.ShaderStorageBuffer, _id);
        }

        public void Dispose()
        {
            if (_id >= 0)
            {
                GL.DeleteBuffers(1, ref _id);
            }
        }

        public void EnableBinding() => EnableBinding(0);

        public void EnableBinding(int index)
        {
            // A negative index is ignored, and no binding call is made.
            if (index < 0) { return; }
            GL.BindBufferBase(BufferRangeTarget.ShaderStorageBuffer, index, _id);
        }

        public void Update<T>(T[] data) where T : struct
        {
            // Writes Size bytes, so the array should span at least that many bytes.
            Update(data, Size);
        }

        public void Update<T>(T[] data, int size) where T : struct
        {
            Enable();
            // The size here is in bytes, not elements; for example, 16 floats need a size of 64.
            GL.BufferSubData(BufferTarget.ShaderStorageBuffer, IntPtr.Zero, (IntPtr)size, data);
            Disable();
        }

        public float[] ReadFloats(int offset, int size)
        {
            Enable();
            // The offset is in bytes while size counts floats. For example, ReadFloats(16, 4) maps
            // bytes 16 to 31 and returns four floats.
            var ptr = GL.MapBufferRange(BufferTarget.ShaderStorageBuffer, (IntPtr)offset, (IntPtr)(size * sizeof(float)), BufferAccessMask.MapReadBit);
            var result = new float[size];
            Marshal.Copy(ptr, result, 0, result.Length);
            GL.UnmapBuffer(BufferTarget.ShaderStorageBuffer);
            Disable();
            return result;
        }

        public float[] ReadFloats()
        {
            // Size is in bytes, so a 64-byte buffer yields 16 floats; integer division drops any
            // trailing bytes smaller than one float.
            return ReadFloats(0, Size / sizeof(float));
        }

        public int[] ReadIntegers(int offset, int size)
        {
            Enable();
            var ptr = GL.MapBufferRange(BufferTarget.ShaderStorageBuffer, (IntPtr)offset, (IntPtr)(size * sizeof(int)), BufferAccessMask.MapReadBit);
            var result = new int[size];
            Marshal.Copy(ptr, result, 0, result.Length);
            GL.UnmapBuffer(BufferTarget.ShaderStorageBuffer);
            Disable();
            return result;
        }

        public int[] ReadIntegers()
        {
            // Same conversion as ReadFloats: a 64-byte buffer yields 16 ints.
            return ReadIntegers(0, Size / sizeof(int));
        }

        public static void Disable()
        {
            GL.BindBuffer(BufferTarget.ShaderStorageBuffer, 0);
        }

        public static void DisableBinding(int index)
        {
            if (index < 0) { return; }
            GL.BindBufferBase(BufferRangeTarget.ShaderStorageBuffer, index, 0);
        }

        public static StorageBufferObject CreateEmpty(int size) => CreateEmpty(size, BufferUsage.DynamicCopy);

        public static StorageBufferObject CreateEmpty(int size, BufferUsage usage)
        {
            var result = new StorageBufferObject(size);
            result.Enable();
            // Passing IntPtr.Zero as data allocates Size bytes with undefined contents.
            GL.BufferData(BufferTarget.ShaderStorageBuffer, (IntPtr)result.Size, IntPtr.Zero, usage);
            Disable();
            return result;
        }

        /// <summary>
        /// The size is in bytes and is what gets allocated; it is not derived from the length of
        /// data.
        /// </summary>
        public static StorageBufferObject Create<T>(int size, T[] data, BufferUsage usage)
            where T : struct
        {
            var result = new StorageBufferObject(size);
            result.Enable();
            GL.BufferData(BufferTarget.ShaderStorageBuffer, (IntPtr)result.Size, data, usage);
            Disable();
            return result;
        }
    }
}
