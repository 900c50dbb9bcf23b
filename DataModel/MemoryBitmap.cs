/*
 * Builds a complete 32-bit BMP file in memory from a packed RGB byte array. The constructor writes
 * the 54-byte header with a BinaryWriter. SetPixel then stores each pixel straight into the same
 * buffer as blue, green, red, alpha, with rows flipped vertically, and ImageByteBuffer exposes
 * that array itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DataModel
{
  public class MemoryBitmap
  {
    // https://en.wikipedia.org/wiki/BMP_file_format
    // note: values little endian (LSB First)
    const int HeaderSize = 54;

    readonly byte[] _buffer;

    public MemoryBitmap(int width, int height, IReadOnlyList<byte> imagePixelArray)
    {
      Width = width;
      Height = height;
      // Four bytes per pixel; e.g. a 2 by 2 image gives 16 pixel bytes and a 70-byte file.
      int imageSize = Width * Height * 4;
      int imageFileSize = HeaderSize + imageSize;

      _buffer = new byte[imageFileSize];

      using (var stream = new MemoryStream(_buffer))
      {
        using (var writer = new BinaryWriter(stream, Encoding.UTF8))
        {
          // Header
          writer.Write(new[] { 'B', 'M' });
          writer.Write(imageFileSize);
          writer.Write((short)0);
          writer.Write((short)0);
          // The pixel data offset equals the header size because no color table is written.
          writer.Write(HeaderSize);

          // Image properties
          writer.Write(40); // InfoHeaderSize
          writer.Write(Width);
          writer.Write(Height);
          writer.Write((short)1); // Planes
          writer.Write((short)32); // BitsPerPixel
          writer.Write(0); // CompressionMode
          writer.Write(imageSize);
          writer.Write(0); // HResolution
          writer.Write(0); // VResolution
          writer.Write(0); // ColorsUsed
          writer.Write(0); // ImportantColors

          // Pixel Array
          for (var row = 0; row < height; row++)
          {
            for (var col = 0; col < width; col++)
            {
              // The input holds three bytes per pixel in row-major order, so it needs at least
              // width times height times 3 bytes or the indexer fails.
              var pixelIndex = (row * width + col);
              byte red = imagePixelArray[pixelIndex * 3 + 0];
              byte green = imagePixelArray[pixelIndex * 3 + 1];
              byte blue = imagePixelArray[pixelIndex * 3 + 2];

              SetPixel(height - row - 1, col, red: red, green: green, blue: blue); // image received from firmware (STM32) is upside down
            }
          }
        }
      }
    }

    private void SetPixel(int row, int column, int red, int green, int blue, int alpha = 255)
    {
      // Skips the header, then four bytes per pixel; row 1, column 0 of a 2-wide image lands at
      // (1*2+0)*4+54 = 62.
      int index = ((row * Width + column) * 4) + HeaderSize;
      _buffer[index] = (byte)blue;
      _buffer[index + 1] = (byte)green;
      _buffer[index + 2] = (byte)red;
      _buffer[index + 3] = (byte)alpha;
    }

    public int Width { get; }

    public int Height { get; }

    public byte[] ImageByteBuffer => _buffer;
  }
}
