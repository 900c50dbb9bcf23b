/*
 * Defines the packed byte layouts of the payload's log section: the log info header, the event
 * items and the shock event details. Writing builds each struct from its JSON-side object, turning
 * times into device seconds and doubles into scaled integers, then stamps the trailing crc with
 * GlogCrc.Of. Reading marshals the bytes back into the struct, and its internal properties undo
 * the scaling. Shock values are divided by 2^GlogShock.ScaleIndex when written and multiplied by
 * the caller's scaleIndex when read, so both sides must use the same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DataModel.Json;

namespace DataModel.Glog
{
  // The log records of the payload; each ends with its own CRC (GlogCrc.Of).

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogLogInfo
  {
    /// <summary>
    /// Field order is the record's byte order, packed with no padding; crc must stay the last field
    /// because GlogCrc.Of covers every byte except the final two.
    /// </summary>
    private ushort size;
    private ushort count;
    private ushort readIndex;
    private ushort writeIndex;
    private uint startTime;
    private uint stopTime;
    private ushort crc;

    internal GlogLogInfo(ILogFileInfoExt logFileInfo)
    {
      // A null Raw leaves size and both indices at 0, while count and the timestamps still come
      // from logFileInfo.
      var raw = logFileInfo.Raw;
      size = (ushort)(raw?.size ?? 0);
      count = (ushort)logFileInfo.Count;
      readIndex = (ushort)(raw?.readIndex ?? 0);
      writeIndex = (ushort)(raw?.writeIndex ?? 0);
      startTime = GlogCrc.ToSeconds(logFileInfo.StartTimestamp);
      stopTime = GlogCrc.ToSeconds(logFileInfo.StopTimestamp);
      // crc must be assigned before this can be passed to GlogCrc.Of; its value does not enter the
      // CRC.
      crc = 0;
      crc = GlogCrc.Of(this);
    }

    /// <summary>
    /// These never return null here; they are nullable only to match the callers' types.
    /// </summary>
    internal int? Size => size;
    internal int? Count => count;
    internal int? ReadIndex => readIndex;
    internal int? WriteIndex => writeIndex;
    /// <summary>
    /// A stored 0 ("not set") reads back as BelmetecDateTimeBase itself, not as null.
    /// </summary>
    internal DateTime? StartTime => GlogCrc.ToTime(startTime);
    internal DateTime? StopTime => GlogCrc.ToTime(stopTime);
  }

  /// <summary>
  /// One event; the values are read according to Type. Shock: x, y, z (stored values);
  /// temperature and tamper: value in 0.1 and peak; battery: value and peak in 0.01;
  /// environmental condition: sensor, temperature and humidity in 0.1; rpm: average and peak.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GlogEventItem
  {
    /// <summary>
    /// The record is 14 bytes: 4 for time, 1 each for type and sensor, 6 for the three values and 2
    /// for crc; GlogReader relies on this size.
    /// </summary>
    private uint time;
    private EventType type;
    private byte sensor;
    private short value1;
    private short value2;
    private short value3;
    private ushort crc;

    public GlogEventItem(LogShockEvent item)
      : this(item.timeStamp, item.type, 0, Axis(item.x), Axis(item.y), Axis(item.z)) { }

    /// <summary>
    /// The temperature is stored in tenths, so 21.37 becomes 214, while the peak is cast without
    /// scaling.
    /// </summary>
    public GlogEventItem(LogTemperatureEvent item)
      : this(item.timeStamp, item.type, 0, GlogCrc.Scaled(item.temperature, 10), (short)item.peak, 0) { }

    public GlogEventItem(LogBatteryEvent item)
      : this(item.timeStamp, item.type, 0, GlogCrc.Scaled(item.battery, 100), GlogCrc.Scaled(item.peak, 100), 0) { }

    public GlogEventItem(LogTamperEvent item)
      : this(item.timeStamp, item.type, 0, GlogCrc.Scaled(item.tamper, 10), (short)item.peak, 0) { }

    public GlogEventItem(LogEnvironmentalCondition item)
      : this(item.timeStamp, item.type, (byte)item.sensor, GlogCrc.Scaled(item.temperature, 10), GlogCrc.Scaled(item.humidity, 10), 0) { }

    private GlogEventItem(DateTime time, EventType type, byte sensor, short value1, short value2, short value3)
    {
      this.time = GlogCrc.ToSeconds(time);
      this.type = type;
      this.sensor = sensor;
      this.value1 = value1;
      this.value2 = value2;
      this.value3 = value3;
      crc = 0;
      crc = GlogCrc.Of(this);
    }

    /// <summary>
    /// Math.Round rounds halves to even; with a ScaleIndex of 2, an axis value of 10 gives 10 / 4 =
    /// 2.5, which is stored as 2.
    /// </summary>
    private static short Axis(double value) => (short)Math.Round(value / (1 << GlogShock.ScaleIndex));

    internal DateTime Time => GlogCrc.ToTime(time);
    internal EventType Type => type;
    /// <summary>
    /// The stored value is multiplied back by 2^scaleIndex, so a stored 2 with scaleIndex 2 reads
    /// as 8.
    /// </summary>
    internal double GetShockXValue(int scaleIndex) => value1 * (1 << scaleIndex);
    internal double GetShockYValue(int scaleIndex) => value2 * (1 << scaleIndex);
    internal double GetShockZValue(int scaleIndex) => value3 * (1 << scaleIndex);
    internal double GetShockVectorSum(int scaleIndex) =>
      Math.Sqrt(Math.Pow(GetShockXValue(scaleIndex), 2) + Math.Pow(GetShockYValue(scaleIndex), 2) + Math.Pow(GetShockZValue(scaleIndex), 2));
    internal double TemperatureValue => value1 / 10.0;
    internal int PeakValue => value2;
    internal double BatteryValue => value1 / 100.0;
    internal double BatteryPeakValue => value2 / 100.0;
    internal double TamperValue => value1 / 10.0;
    internal int TamperPeakValue => value2;
    internal int EnvironmentalConditionSensor => sensor;
    internal double EnvironmentalConditionTemperature => value1 / 10.0;
    internal double EnvironmentalConditionHumidity => value2 / 10.0;
    /// <summary>
    /// The signed field is reinterpreted as unsigned, so a stored -1 reads as 65535 rpm.
    /// </summary>
    internal int RpmAverageValue => (ushort)value1;
    internal int RpmPeakValue => (ushort)value2;
  }

  /// <summary>
  /// One shock detail: time (0 for an empty entry), value in 0.01, peak index and up to
  /// Samples stored values per axis.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GlogEventDetail
  {
    internal const int Samples = 32;

    private uint time;
    private ushort value;
    private ushort index;
    private byte count;
    /// <summary>
    /// SizeConst makes each axis array exactly Samples bytes inline in the record, however many
    /// values the source had.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = Samples)] private byte[] x;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = Samples)] private byte[] y;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = Samples)] private byte[] z;
    private ushort crc;

    public GlogEventDetail(LogShockEventDetails detail)
    {
      time = GlogCrc.ToSeconds(detail?.timeStamp);
      value = GlogCrc.ScaledUnsigned(detail?.value, 100);
      index = (ushort)(detail?.peakIndex ?? 0);
      // count is the longest axis list, capped at Samples; x with 40 values, y with 10 and z with
      // none give 32.
      count = (byte)Math.Min(Samples, new[] { detail?.x?.Count ?? 0, detail?.y?.Count ?? 0, detail?.z?.Count ?? 0 }.Max());
      x = Curve(detail?.x);
      y = Curve(detail?.y);
      z = Curve(detail?.z);
      crc = 0;
      crc = GlogCrc.Of(this);
    }

    private static byte[] Curve(List<double> values)
    {
      var curve = new byte[Samples];
      for (int i = 0; i < Math.Min(Samples, values?.Count ?? 0); i++)
        curve[i] = unchecked((byte)(int)Math.Round(values[i] / (1 << GlogShock.ScaleIndex)));
      return curve;
    }

    /// <summary>
    /// Only the first count samples are returned, which drops the zero padding; a null array gives
    /// an empty list.
    /// </summary>
    private List<double> Values(byte[] curve, int scaleIndex) =>
      (curve ?? new byte[0]).Take(count).Select(item => (double)(item * (1 << scaleIndex))).ToList();

    internal int Index => index;
    internal double Value => value / 100.0;
    /// <summary>
    /// A time of 0 marks a padding entry, and GlogReader skips details whose Time is null.
    /// </summary>
    internal DateTime? Time => time == 0 ? (DateTime?)null : GlogCrc.ToTime(time);
    internal List<double> GetShockXValues(int scaleIndex) => Values(x, scaleIndex);
    internal List<double> GetShockYValues(int scaleIndex) => Values(y, scaleIndex);
    internal List<double> GetShockZValues(int scaleIndex) => Values(z, scaleIndex);
  }
}
