using System.Runtime.InteropServices;

namespace CommonExtension
{
    public static class StructExtension
    {
        public static T ReadStruct<T>(this byte[] byteArray) where T : struct
        {
            // Pinning keeps the array fixed while its address is read.
            GCHandle Handle = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
            try
            {
                // Too-short input, and any marshalling failure below, return default(T) rather
                // than throwing.
                if (byteArray.Length < Marshal.SizeOf<T>())
                    return new T();

                T item = Marshal.PtrToStructure<T>(Handle.AddrOfPinnedObject());
                return item;
            }
            catch
            {
                return new T();
            }
            finally
            {
                Handle.Free();
            }
        }

        public static byte[] WriteStruct<T>(this T data)
        {
            byte[] buffer = new byte[Marshal.SizeOf(data)];
            GCHandle Handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                // fDeleteOld is false because the buffer is freshly zeroed and holds nothing to
                // release.
                Marshal.StructureToPtr(data, Handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                Handle.Free();
            }

            return buffer;
        }
    }
}
