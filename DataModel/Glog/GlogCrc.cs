using System;
using System.Runtime.InteropServices;
using System.Text;
using CommonExtension;
using DataModel.Extension;

namespace DataModel.Glog
{
  /// <summary>
  /// The payload's CRC (CRC-16/CCITT-FALSE) and the raw unit helpers that writer and reader share.
  /// A CRC always takes the last two bytes of the block it covers, little-endian.
  /// </summary>
  internal static class GlogCrc
  {
    internal static ushort Compute(byte[] data, int count)
    {
      ushort crc = 0xFFFF;
      for (int i = 0; i < count; i++)
      {
        crc ^= (ushort)(data[i] << 8);
        for (int bit = 0; bit < 8; bit++)
          crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
      }
      return crc;
    }

    /// <summary>
    /// The CRC of a record whose last field is its CRC.
    /// </summary>
    internal static ushort Of<T>(T record) where T : struct => Compute(record.WriteStruct(), Marshal.SizeOf<T>() - 2);

    internal static bool IsValid(byte[] block) =>
      block.Length >= 2 && Compute(block, block.Length - 2) == (ushort)(block[block.Length - 2] | (block[block.Length - 1] << 8));

    /// <summary>
    /// Device time: seconds since Globals.BelmetecDateTimeBase; 0 means not set.
    /// </summary>
    internal static uint ToSeconds(DateTime? time) =>
      time.IsNullOrEmpty() ? 0 : (uint)(time.GetBelmetecUtcTime() - Globals.BelmetecDateTimeBase).TotalSeconds;

    internal static DateTime ToTime(uint seconds) => Globals.BelmetecDateTimeBase.AddSeconds(seconds);

    /// <summary>
    /// Text in a fixed-length, zero-padded UTF-8 field.
    /// </summary>
    internal static byte[] ToField(string text, int size)
    {
      var field = new byte[size];
      var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
      Array.Copy(bytes, field, Math.Min(size, bytes.Length));
      return field;
    }

    internal static string ToText(byte[] field)
    {
      if (field == null) return string.Empty;
      int length = Array.IndexOf(field, (byte)0);
      return Encoding.UTF8.GetString(field, 0, length < 0 ? field.Length : length);
    }

    internal static short Scaled(double? value, double factor) => (short)Math.Round((value ?? 0) * factor);

    internal static ushort ScaledUnsigned(double? value, double factor) => (ushort)Math.Round((value ?? 0) * factor);

    /// <summary>
    /// A write mask of 0 reads as no mask.
    /// </summary>
    internal static T? Mask<T>(int mask) where T : struct => mask == 0 ? (T?)null : (T)Enum.ToObject(typeof(T), mask);
  }
}
