/*
 * Formats byte arrays as a hex dump and joins several arrays into one. Dump walks the input
 * sixteen bytes at a time and builds one text line per chunk. Concat sizes the result from the
 * summed lengths, then copies each array in argument order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CommonExtension
{
    public static class ByteArrayExtension
    {
        public static string Dump(this byte[] byteArray)
        {
            StringBuilder dump = new StringBuilder(((byteArray.Length / 16) + 1) * 79);
            int currentRemaining = byteArray.Length;
            int current = 0;

            while (currentRemaining > 0)
            {
                int count = currentRemaining > 16 ? 16 : currentRemaining;
                byte[] buffer = new byte[count];
                Array.Copy(byteArray, current, buffer, 0, count);
                currentRemaining -= count;

                string hexString = string.Join(" ", buffer.Select(b => string.Format("{0:X2}", b)).ToList());
                string binaryString = string.Empty;
                char[] ascii = buffer.Select(Convert.ToChar).ToArray();
                foreach (char currentChar in ascii)
                {
                    // Control characters, and bytes from 0x7F up, become dots so the text column
                    // stays printable.
                    if ((currentChar) < ' ' || (currentChar >= 0x7F)) // 0x7F = DELETE
                        binaryString += ".";
                    else
                        binaryString += currentChar;
                }

                // Each row holds the offset as four hex digits, the hex bytes padded to 47
                // characters (16 × 3 − 1), and the text padded to 16. For example, 20 bytes give
                // rows at 0x0000 and 0x0010, and the second row holds 4 bytes.
                dump.Append(string.Format("[0x{0:X4}] {1,-47} | {2,-16} |\r\n", current, hexString, binaryString));
                current += 16;
            }

            return dump.ToString();
        }

        public static byte[] Concat(params byte[][] byteArrays)
        {
            byte[] buffer = new byte[byteArrays.Sum(array => array.Length)];
            int pos = 0;
            foreach (byte[] array in byteArrays)
            {
                Buffer.BlockCopy(array, 0, buffer, pos, array.Length);
                pos += array.Length;
            }
            return buffer;
        }

        public static byte[] Concat(this IEnumerable<byte[]> byteArrays)
        {
            return Concat(byteArrays.ToArray());
        }
    }
}
