/*
 * Packs an app-side sensor configuration into the fixed binary blocks the device reads, and
 * unpacks them again. Each struct's constructor takes one configuration interface (info, shock,
 * temperature, climate, battery, tamper or extended data) and turns its values into integer device
 * units through the GlogCrc helpers; its getters divide them back. Sequential layout with Pack = 1
 * makes the marshalled bytes follow the field order with no padding, so the field order and types
 * are the wire format. GlogCrcAndRelease comes last and appends the firmware release and a CRC
 * over the whole configuration.
 */
using System;
using System.Runtime.InteropServices;
using CommonExtension;
using DataModel.Enums;
using DataModel.Json;

namespace DataModel.Glog
{
  // The configuration blocks of the payload, in the order SensorDataPayload writes them.
  // Temperatures are in 0.1 °C, humidity in 0.1 %, times in device seconds (GlogCrc.ToSeconds).
  // With allProperties false the current readings and device-made values are left 0.

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogInfo
  {
    /// <summary>
    /// With Pack = 1 this block is 134 bytes: three uints, three 16-bit values, then 16 + 12 + 48 +
    /// 32 + 8 bytes of arrays. Reordering or retyping a field moves every later byte.
    /// </summary>
    private uint actualTime;
    private uint forcedStartTime;
    private uint forcedStopTime;
    private ushort activityDuration;
    private short rtcOffsetCalibration;
    private ushort infoWriteMask;
    /// <summary>
    /// Each SizeConst matches the length given to GlogCrc.ToField, or the 16 bytes of
    /// Guid.ToByteArray, because the marshalled array has exactly that many bytes.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] private byte[] guid;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)] private byte[] sensorId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)] private byte[] customerText;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] private byte[] profileName;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] private byte[] version;

    internal GlogInfo(IConfigInfoExt info, bool allProperties)
    {
      actualTime = GlogCrc.ToSeconds(info.Timestamp);
      forcedStartTime = GlogCrc.ToSeconds(info.ForcedStartTimestamp);
      forcedStopTime = GlogCrc.ToSeconds(info.ForcedStopTimestamp);
      activityDuration = (ushort)info.ActivityDuration;
      // A missing calibration or write mask is stored as 0.
      rtcOffsetCalibration = (short)(info.RtcOffsetCalibration ?? 0);
      infoWriteMask = (ushort)(info.WriteMask ?? 0);
      // Guid.ToByteArray puts the first three groups in little-endian order; GuidN reverses this
      // with new Guid(byte[]).
      guid = info.SystemGuid.ToByteArray();
      sensorId = GlogCrc.ToField(info.SensorId, 12);
      customerText = GlogCrc.ToField(info.CustomerText, 48);
      profileName = GlogCrc.ToField(info.ProfileName, 32);
      // The version text is sent only with allProperties; otherwise ToField gets null.
      version = GlogCrc.ToField(allProperties ? info.Raw?.version : null, 8);
    }

    /// <summary>
    /// These nullable getters always have a value; an unset field reads back as 0, not null.
    /// </summary>
    internal int? RtcOffsetCalibration => rtcOffsetCalibration;
    internal int? ActivityDuration => activityDuration;
    internal string CustomerText => GlogCrc.ToText(customerText);
    internal string ProfileName => GlogCrc.ToText(profileName);
    internal string SensorId => GlogCrc.ToText(sensorId);
    /// <summary>
    /// A default struct has a null array and gives the Guid.Empty text; otherwise the result is 32
    /// upper-case hex digits without dashes.
    /// </summary>
    internal string GuidN => (guid == null ? Guid.Empty : new Guid(guid)).ToString("N").ToUpper();
    internal string VersionString => GlogCrc.ToText(version);
    internal DateTime? ForcedStartUtcTime => GlogCrc.ToTime(forcedStartTime);
    internal DateTime? ForcedStopUtcTime => GlogCrc.ToTime(forcedStopTime);
    internal DateTime? ActualUtcTime => GlogCrc.ToTime(actualTime);
    internal InfoWriteFlags? InfoWriteMask => GlogCrc.Mask<InfoWriteFlags>(infoWriteMask);
  }

  /// <summary>
  /// Duration in µs, threshold in mg.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogShock
  {
    /// <summary>
    /// 16 bytes with Pack = 1.
    /// </summary>
    private ushort datarate;
    private uint duration;
    private ushort threshold;
    private byte sensingAxes;
    private byte fallDuration;
    private byte tiltInterval;
    private byte fifoDepth;
    private byte positionCurrent;
    private byte positionStable;
    private byte powerDown;
    private byte writeMask;

    internal GlogShock(IConfigShockExt shock, bool allProperties)
    {
      var raw = shock.Raw;
      datarate = (ushort)shock.Datarate;
      // Duration is multiplied by 1000 and rounded: 2.5 is stored as 2500 and reads back as 2.5
      // through Duration.
      duration = (uint)Math.Round(shock.Duration * 1000);
      // Threshold is scaled by 1000; a stored 1500 reads back as 1.5.
      threshold = GlogCrc.ScaledUnsigned(shock.Threshold, 1000);
      // Sensing axes, fall duration, tilt interval and current position come only from Raw, so
      // they are 0 when Raw is null.
      sensingAxes = (byte)(raw?.sensingAxes ?? 0);
      fallDuration = (byte)(raw?.fallDuration ?? 0);
      tiltInterval = (byte)(raw?.tiltInterval ?? 0);
      // The conditional operator binds last: with allProperties the raw value is used (0 when it
      // is missing), otherwise 0.
      fifoDepth = (byte)(allProperties ? raw?.fifoDepth ?? 0 : 0);
      positionCurrent = (byte)(raw?.positionCurrent ?? 0);
      positionStable = (byte)(allProperties ? raw?.positionStable ?? 0 : 0);
      // Stored as 1 or 0; PowerDown reads any nonzero byte as true.
      powerDown = (byte)(shock.PowerDown ? 1 : 0);
      writeMask = (byte)(shock.WriteMask ?? 0);
    }

    /// <summary>
    /// Full scale of a stored shock value in g.
    /// </summary>
    internal static int Scale => 24;

    /// <summary>
    /// A stored shock value counts 2^ScaleIndex raw steps.
    /// </summary>
    internal static int ScaleIndex => 0;

    internal int Datarate => datarate;
    internal double Duration => duration / 1000.0;
    internal double Threshold => threshold / 1000.0;
    internal int? SensingAxes => sensingAxes;
    internal int? FallDuration => fallDuration;
    internal int? TiltInterval => tiltInterval;
    internal int? FifoDepth => fifoDepth;
    internal int? PositionCurrent => positionCurrent;
    internal int? PositionStable => positionStable;
    internal bool? PowerDown => powerDown != 0;
    internal ShockWriteFlags? WriteMask => GlogCrc.Mask<ShockWriteFlags>(writeMask);
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogTemperature
  {
    /// <summary>
    /// 15 bytes with Pack = 1; all temperatures are signed tenths of a degree.
    /// </summary>
    private short currentValue;
    private short calibrationTemperature;
    private short calibrationValue;
    private short thresholdUpper;
    private short thresholdLower;
    private ushort interval;
    private ushort duration;
    private byte writeMask;

    internal GlogTemperature(IConfigTemperatureExt temperature, bool allProperties)
    {
      var raw = temperature.Raw;
      // The current reading and the calibration pair go out as 0 unless allProperties is set.
      currentValue = GlogCrc.Scaled(allProperties ? raw?.currentValue : null, 10);
      calibrationTemperature = GlogCrc.Scaled(allProperties ? raw?.kalibrationTemperature : null, 10);
      calibrationValue = GlogCrc.Scaled(allProperties ? raw?.kalibrationValue : null, 10);
      // Thresholds scale by 10; a stored 253 reads back as 25.3.
      thresholdUpper = GlogCrc.Scaled(raw?.thresholdUpper, 10);
      thresholdLower = GlogCrc.Scaled(raw?.thresholdLower, 10);
      interval = (ushort)(raw?.interval ?? 0);
      duration = (ushort)(raw?.duration ?? 0);
      writeMask = (byte)(temperature.WriteMask ?? 0);
    }

    internal double? CurrentValue => currentValue / 10.0;
    internal double? CalibrationTemperature => calibrationTemperature / 10.0;
    internal double? CalibrationValue => calibrationValue / 10.0;
    internal double ThresholdUpper => thresholdUpper / 10.0;
    internal double ThresholdLower => thresholdLower / 10.0;
    internal int? Interval => interval;
    internal int? Duration => duration;
    internal TemperatureWriteFlags? WriteMask => GlogCrc.Mask<TemperatureWriteFlags>(writeMask);
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogClimate
  {
    /// <summary>
    /// 14 bytes with Pack = 1.
    /// </summary>
    private byte loggingFlags; // bit 0 temperature, bit 1 humidity
    private short temperatureCurrent;
    private short temperatureRangeLower;
    private short temperatureRangeUpper;
    private ushort humidityCurrent;
    private ushort humidityRangeUpper;
    private ushort loggingInterval;
    private byte writeMask;

    internal GlogClimate(IConfigClimateExt climate, bool allProperties)
    {
      var raw = climate.Raw;
      // Both active gives 3, temperature only gives 1, humidity only gives 2.
      loggingFlags = (byte)((climate.TemperatureActive ? 1 : 0) | (climate.HumidityActive ? 2 : 0));
      temperatureCurrent = GlogCrc.Scaled(allProperties ? raw?.TemperatureCurrent : null, 10);
      // The raw value is preferred; the climate value is used when the raw one is null, as it is
      // when Raw is null.
      temperatureRangeLower = GlogCrc.Scaled(raw?.TemperatureRangeLower ?? climate.TemperatureRangeLower, 10);
      temperatureRangeUpper = GlogCrc.Scaled(raw?.TemperatureRangeUpper ?? climate.TemperatureRangeUpper, 10);
      // Humidity is unsigned, so it goes through ScaledUnsigned, while temperatures use the signed
      // Scaled.
      humidityCurrent = GlogCrc.ScaledUnsigned(allProperties ? raw?.HumidityCurrent : null, 10);
      humidityRangeUpper = GlogCrc.ScaledUnsigned(raw?.HumidityRangeUpper ?? climate.HumidityRangeUpper, 10);
      // Cast directly, without scaling.
      loggingInterval = (ushort)climate.LoggingInterval;
      writeMask = (byte)(climate.WriteMask ?? 0);
    }

    internal bool TemperatureActive => (loggingFlags & 1) != 0;
    internal bool HumidityActive => (loggingFlags & 2) != 0;
    internal double? TemperatureCurrent => temperatureCurrent / 10.0;
    internal double? HumidityCurrent => humidityCurrent / 10.0;
    internal double TemperatureRangeLower => temperatureRangeLower / 10.0;
    internal double TemperatureRangeUpper => temperatureRangeUpper / 10.0;
    internal double HumidityRangeUpper => humidityRangeUpper / 10.0;
    internal int LoggingInterval => loggingInterval;
    internal ClimateWriteFlags? WriteMask => GlogCrc.Mask<ClimateWriteFlags>(writeMask);
  }

  /// <summary>
  /// Values and thresholds in 0.01, used capacity in 0.1.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogBattery
  {
    /// <summary>
    /// 15 bytes with Pack = 1.
    /// </summary>
    private ushort currentValue;
    private ushort thresholdLow;
    private ushort thresholdEmpty;
    private uint usedCapacity;
    private ushort interval;
    private ushort duration;
    private byte writeMask;

    internal GlogBattery(IConfigBatteryExt battery, bool allProperties)
    {
      var raw = battery.Raw;
      // Scaled by 100; a stored 305 reads back as 3.05.
      currentValue = GlogCrc.ScaledUnsigned(allProperties ? raw?.currentValue : null, 100);
      thresholdLow = GlogCrc.ScaledUnsigned(raw?.thresholdLow, 100);
      thresholdEmpty = GlogCrc.ScaledUnsigned(raw?.thresholdEmpty, 100);
      // Used capacity is sent only with allProperties; it is scaled by 10 and rounded, so 12.34
      // becomes 123 and reads back as 12.3.
      usedCapacity = (uint)Math.Round(((allProperties ? battery.UsedCapacity : null) ?? 0) * 10);
      interval = (ushort)(raw?.interval ?? 0);
      duration = (ushort)(raw?.duration ?? 0);
      writeMask = (byte)(battery.WriteMask ?? 0);
    }

    internal double? CurrentValue => currentValue / 100.0;
    internal double? ThresholdLow => thresholdLow / 100.0;
    internal double? ThresholdEmpty => thresholdEmpty / 100.0;
    internal double? UsedCapacity => usedCapacity / 10.0;
    internal int? Interval => interval;
    internal int? Duration => duration;
    internal BatteryWriteFlags? WriteMask => GlogCrc.Mask<BatteryWriteFlags>(writeMask);
  }

  /// <summary>
  /// With the new settings the thresholds carry the PINs and the duration the SettingsFlags.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogTamper
  {
    /// <summary>
    /// 10 bytes with Pack = 1; duration is the only signed field here.
    /// </summary>
    private ushort currentValue;
    private ushort thresholdDark;
    private ushort thresholdLight;
    private ushort interval;
    private sbyte duration;
    private byte writeMask;

    internal GlogTamper(IConfigTamperExt tamper, bool allProperties)
    {
      var raw = tamper.Raw;
      currentValue = (ushort)(allProperties ? raw?.currentValue ?? 0 : 0);
      // unchecked keeps the low 16 bits of the threshold, so a PIN value such as 0xFF12 (65298)
      // fits, and -1 becomes 0xFFFF instead of throwing in a checked context.
      thresholdDark = unchecked((ushort)(raw?.thresholdDark ?? 0));
      thresholdLight = unchecked((ushort)(raw?.thresholdLight ?? 0));
      interval = (ushort)(raw?.interval ?? 0);
      // Copied without conversion; a missing Raw gives 0.
      duration = raw?.duration ?? 0;
      writeMask = (byte)(tamper.WriteMask ?? 0);
    }

    internal int? CurrentValue => currentValue;
    /// <summary>
    /// Read back as 0 to 65535, so a negative value written earlier comes back in its 16-bit
    /// unsigned form.
    /// </summary>
    internal int ThresholdDark => thresholdDark;
    internal int ThresholdLight => thresholdLight;
    internal int? Interval => interval;
    internal sbyte? Duration => duration;
    internal TamperWriteFlags? WriteMask => GlogCrc.Mask<TamperWriteFlags>(writeMask);
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogExtData00
  {
    /// <summary>
    /// 6 bytes with Pack = 1.
    /// </summary>
    private byte optionFlags; // bit 0 BLE communication
    private ushort temperatureHysteresis;
    private ushort humidityHysteresis;
    private byte writeMask;

    internal GlogExtData00(IConfigExtendedDataExt extendedData, bool allProperties)
    {
      optionFlags = (byte)(extendedData.BleCommunicationIsActive ? 1 : 0);
      // Hysteresis values scale by 10; a stored 5 reads back as 0.5.
      temperatureHysteresis = GlogCrc.ScaledUnsigned(extendedData.TemperatureHysteresis, 10);
      humidityHysteresis = GlogCrc.ScaledUnsigned(extendedData.HumidityHysteresis, 10);
      writeMask = (byte)(extendedData.WriteMask ?? 0);
    }

    internal OperationalDataWriteFlags? OperationalDataWriteMask => GlogCrc.Mask<OperationalDataWriteFlags>(writeMask);
    internal bool? BleCommunicationIsActive => (optionFlags & 1) != 0;
    internal double? TemperatureHysteresis => temperatureHysteresis / 10.0;
    internal double? HumidityHysteresis => humidityHysteresis / 10.0;
  }

  /// <summary>
  /// Ends the configuration block: the firmware release and the CRC over the whole block.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogCrcAndRelease
  {
    /// <summary>
    /// 4 bytes with Pack = 1; the CRC ends up as the last two bytes of the whole configuration.
    /// </summary>
    private ushort release;
    private ushort crc;

    internal GlogCrcAndRelease(int? firmwareRelease)
    {
      release = (ushort)(firmwareRelease ?? 0);
      // The CRC stays 0 until AppendTo has the full block.
      crc = 0;
    }

    internal ushort Release => release;

    /// <summary>
    /// Appends this block to the configuration with the CRC over both.
    /// </summary>
    internal byte[] AppendTo(byte[] configuration)
    {
      // The first pass writes this block with a 0 CRC, so the CRC covers the configuration and the
      // release but not its own two bytes: for a 200-byte configuration the block is 204 bytes and
      // the CRC is computed over the first 202.
      var block = new[] { configuration, this.WriteStruct() }.Concat();
      // Assigning crc changes this struct instance, so the second WriteStruct carries the computed
      // value.
      crc = GlogCrc.Compute(block, block.Length - 2);
      // The result is the configuration followed by the release and the CRC.
      return new[] { configuration, this.WriteStruct() }.Concat();
    }
  }
}
