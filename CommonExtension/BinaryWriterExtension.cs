/*
 * BinaryWriter helpers: one serialises a value through StructExtension.WriteStruct, and the other
 * copies the whole underlying stream into an array.
 */
using System.IO;

namespace CommonExtension
{
    public static class BinaryWriterExtension
    {
        public static void WriteStruct<T>(this BinaryWriter binaryWriter, T item)
        {
            binaryWriter.Write(item.WriteStruct());
        }

        public static byte[] FullByteBuffer(this BinaryWriter binaryWriter)
        {
            // The position is saved and restored so later writes continue where they left off. The
            // stream must be readable and seekable.
            long originalPosition = binaryWriter.BaseStream.Position;

            binaryWriter.BaseStream.Position = 0;
            byte[] buffer = new byte[binaryWriter.BaseStream.Length];
            binaryWriter.BaseStream.Read(buffer, 0, buffer.Length);
            binaryWriter.BaseStream.Position = originalPosition;

            return buffer;
        }
    }
}
