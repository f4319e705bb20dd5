/*
 * Converts a struct to its marshaled bytes and back by staging it in a block of unmanaged memory
 * sized by Marshal.SizeOf, copying between that block and a managed array, and freeing the block
 * in a finally.
 */
using System;
using System.Runtime.InteropServices;


namespace CoreLibrary.RALNONO
{
    public static class BinarySerializer<T> where T : struct
    {
        public static T FromByteArray(byte[] bytes)
        {
            IntPtr intPtr = IntPtr.Zero;
            try
            {
                // The marshaled size follows the struct's layout attributes and can differ from
                // its managed size; FromByteArray needs the input to hold at least this many
                // bytes, and any extra bytes are ignored.
                int size = Marshal.SizeOf(typeof(T));
                intPtr = Marshal.AllocHGlobal(size);

                Marshal.Copy(bytes, 0, intPtr, size);
                return (T) Marshal.PtrToStructure(intPtr, typeof(T));
            }
            finally
            {
                // The pointer stays zero when AllocHGlobal throws, so nothing is freed in that
                // case.
                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                }
            }
        }

        public static byte[] ToByteArray(T obj)
        {
            IntPtr intPtr = IntPtr.Zero;
            try
            {
                int size = Marshal.SizeOf(typeof(T));
                intPtr = Marshal.AllocHGlobal(size);

                Marshal.StructureToPtr(obj, intPtr, true);
                byte[] bytes = new byte[size];
                Marshal.Copy(intPtr, bytes, 0, size);
                return bytes;
            }
            finally
            {
                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                }
            }
        }
    }
}
