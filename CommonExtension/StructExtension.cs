/*
 * Converts between structs and raw bytes by pinning a managed byte array and marshalling through
 * its address. Each pin handle is freed in a finally block.
 */
using System.Runtime.InteropServices;

namespace CommonExtension
{
    public static class StructExtension
    {
        public static T ReadStruct<T>(this byte[] byteArray) where T : struct
        {
            GCHandle handle = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
            try
            {
                // A too-short array, or any marshalling exception, yields a default T instead of
                // throwing.
                if (byteArray.Length < Marshal.SizeOf<T>())
                    return new T();

                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            catch
            {
                return new T();
            }
            finally
            {
                handle.Free();
            }
        }

        public static byte[] WriteStruct<T>(this T data)
        {
            byte[] buffer = new byte[Marshal.SizeOf(data)];
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                // fDeleteOld is false because the buffer is freshly zeroed and holds no earlier
                // structure.
                Marshal.StructureToPtr(data, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }

            return buffer;
        }
    }
}
