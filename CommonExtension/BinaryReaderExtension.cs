/*
 * Extension methods for a BinaryReader that inspect or reset the position and length of its
 * underlying stream, and read fixed-size structs. A struct read takes exactly Marshal.SizeOf<T>()
 * bytes and hands them to the byte-array ReadStruct in StructExtension.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace CommonExtension
{
    public static class BinaryReaderExtension
    {
        public static void SetToBeginning(this BinaryReader binaryReader)
        {
            binaryReader.BaseStream.Position = 0;
        }

        public static bool IsPositionAtEnd(this BinaryReader binaryReader)
        {
            return binaryReader.BaseStream.Position == binaryReader.BaseStream.Length;
        }

        public static int ByteBufferSize(this BinaryReader binaryReader)
        {
            return (int)binaryReader.BaseStream.Length;
        }

        public static bool CanReadBytes(this BinaryReader binaryReader, int count)
        {
            // Remaining bytes are Length minus Position, narrowed to int before the comparison.
            return ((int)(binaryReader.BaseStream.Length - binaryReader.BaseStream.Position) >= count);
        }

        public static bool CanReadStruct<T>(this BinaryReader binaryReader)
        {
            return ((int)(binaryReader.BaseStream.Length - binaryReader.BaseStream.Position) >= Marshal.SizeOf<T>());
        }

        public static T ReadStruct<T>(this BinaryReader binaryReader) where T : struct
        {
            // ReadBytes advances the stream. If fewer bytes remain, the shorter array makes
            // ReadStruct return a default T.
            return (binaryReader.ReadBytes(Marshal.SizeOf<T>()).ReadStruct<T>());
        }
    }
}
