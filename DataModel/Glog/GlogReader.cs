/*
 * Parses a payload in this fixed order. It checks the sensor type and the length, verifies the
 * configuration block's CRC and reads the configuration structs into JSON-side objects through
 * JsonFactory. It can stop there; otherwise it reads nine shock details, the optional log info and
 * then event items until the end. Every record's own CRC is checked, and any failure aborts the
 * whole read with null. Finally the items are sorted by EventType into the SensorData log lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using CommonExtension;
using DataModel.Json;

namespace DataModel.Glog
{
  /// <summary>
  /// Reads the payload that SensorDataPayload writes: the configuration block of the sensor type
  /// (ending with GlogCrcAndRelease), then, in a full payload, 9 event details, the log info if
  /// any and the event items. The log info is told apart by length: its size is no multiple of
  /// an event item's.
  /// </summary>
  public class GlogReader
  {
    public const int MaxEventItemsBelmetecGlog = 250;
    public const int MaxEventItemsBelmetecGlog2 = 500;
    /// <summary>
    /// A full payload always carries exactly this many detail records, empty ones included.
    /// </summary>
    private const int EventDetailsCount = 9;

    private readonly byte[] _payload;
    private readonly SensorType _sensorType;

    public GlogReader(byte[] payload, SensorType sensorType)
    {
      // A null payload becomes empty, so it fails the length check as InvalidSensor instead of
      // throwing.
      _payload = payload ?? new byte[0];
      _sensorType = sensorType;
    }

    /// <summary>
    /// Every return path of GetSensorData sets this, so it always describes the latest call.
    /// </summary>
    public GlogValidation Validation { get; private set; }

    /// <summary>
    /// Null when the payload does not fit the sensor type or a CRC fails (see Validation).
    /// </summary>
    public ISensorData GetSensorData(SensorType sensorType, bool configurationOnly)
    {
      var extended = sensorType.HasExtendedConfigData();
      // The configuration block is the sum of its structs, and its final two bytes are one CRC
      // over all of it; extended types replace GlogTemperature with GlogClimate, one extra byte
      // and GlogExtData00.
      var configSize = Marshal.SizeOf<GlogInfo>() + Marshal.SizeOf<GlogShock>() + Marshal.SizeOf<GlogBattery>() +
                       Marshal.SizeOf<GlogTamper>() + Marshal.SizeOf<GlogCrcAndRelease>() +
                       (extended ? Marshal.SizeOf<GlogClimate>() + 1 + Marshal.SizeOf<GlogExtData00>() : Marshal.SizeOf<GlogTemperature>());
      // The sensorType passed here must equal the one given to the constructor.
      if (!sensorType.SupportsShockFeature() || sensorType != _sensorType || _payload.Length < configSize)
        return Invalid(GlogValidation.InvalidSensor);
      if (!GlogCrc.IsValid(_payload.Take(configSize).ToArray()))
        return Invalid(GlogValidation.InvalidConfigurationCrc);

      using (var reader = new BinaryReader(new MemoryStream(_payload)))
      {
        // The reads must follow the byte order: info, shock, temperature or climate, battery,
        // tamper, then for extended types the extra byte and the extended data, and last the
        // CRC-and-release record.
        var info = reader.ReadStruct<GlogInfo>();
        var shock = JsonFactory.GetShock(reader.ReadStruct<GlogShock>());
        // Defaults built from null stand in for whichever of temperature, climate or extended data
        // the sensor type does not carry.
        var temperature = JsonFactory.GetTemperature((ConfigTemperature)null);
        var climate = JsonFactory.GetClimate((ConfigClimate)null);
        var extendedData = JsonFactory.GetExtendedData((ConfigExtendedData)null);
        if (!extended) temperature = JsonFactory.GetTemperature(reader.ReadStruct<GlogTemperature>());
        else climate = JsonFactory.GetClimate(reader.ReadStruct<GlogClimate>());
        var battery = JsonFactory.GetBattery(reader.ReadStruct<GlogBattery>());
        var tamper = JsonFactory.GetTamper(reader.ReadStruct<GlogTamper>());
        if (extended)
        {
          // This byte is read only to step over it.
          reader.ReadByte();
          extendedData = JsonFactory.GetExtendedData(reader.ReadStruct<GlogExtData00>());
        }
        var configInfo = JsonFactory.GetInfo(info, reader.ReadStruct<GlogCrcAndRelease>().Release);

        // When nothing follows the configuration block, the result succeeds with no log data.
        if (configurationOnly || reader.IsPositionAtEnd())
        {
          Validation = GlogValidation.Successful;
          return new SensorData(sensorType, configInfo, shock, climate, temperature, battery, tamper, extendedData);
        }

        var details = new List<LogShockEventDetails>();
        for (int i = 0; i < EventDetailsCount; i++)
        {
          if (!TryRead(reader, out GlogEventDetail detail)) return Invalid(GlogValidation.InvalidMeasurementDataCrc);
          // Empty entries (time 0) pad the details to their count.
          if (detail.Time.HasValue) details.Add(new LogShockEventDetails(detail));
        }

        var itemSize = Marshal.SizeOf<GlogEventItem>();
        var remaining = _payload.Length - (int)reader.BaseStream.Position;
        ILogFileInfoExt logFileInfo = null;
        // The item size is 14 and the log info size is 18, leaving a remainder of 4. So 60
        // remaining bytes (18 + 3 × 14) mean log info plus three items, 42 mean three items only,
        // and 50 fail as InvalidSensor.
        if (remaining % itemSize == Marshal.SizeOf<GlogLogInfo>() % itemSize && remaining % itemSize != 0)
        {
          if (!TryRead(reader, out GlogLogInfo glogLogInfo)) return Invalid(GlogValidation.InvalidHistoryCrc);
          logFileInfo = JsonFactory.GetLogFileInfo(glogLogInfo);
        }
        else if (remaining % itemSize != 0)
        {
          return Invalid(GlogValidation.InvalidSensor);
        }

        var items = new List<GlogEventItem>();
        // After the check above, the remaining length is a whole number of items, so only a CRC
        // failure can stop this loop early.
        while (!reader.IsPositionAtEnd())
        {
          if (!TryRead(reader, out GlogEventItem item)) return Invalid(GlogValidation.InvalidHistoryCrc);
          items.Add(item);
        }

        var sensorData = new SensorData(sensorType, configInfo, shock, climate, temperature, battery, tamper, extendedData, logFileInfo, details);
        // Motion, Alive, Position and FreeFall go to shock and alive; items of other types, such
        // as Unknown or the rpm types, are not added to any list.
        sensorData.AddLogfileShockAndAlive(items.Where(item => IsShock(item.Type)).Select(item => new LogShockEvent(item)));
        sensorData.AddLogfileTemperature(items.Where(item => item.Type == EventType.TemperatureHigh || item.Type == EventType.TemperatureLow).Select(item => new LogTemperatureEvent(item)));
        sensorData.AddLogfileBattery(items.Where(item => item.Type == EventType.BatteryLow || item.Type == EventType.BatteryEmpty).Select(item => new LogBatteryEvent(item)));
        sensorData.AddLogfileTamper(items.Where(item => item.Type == EventType.LightBright || item.Type == EventType.LightDark).Select(item => new LogTamperEvent(item)));
        sensorData.AddLogfileEnvironmentalCondition(items.Where(item => item.Type == EventType.EnvironmentalCondition).Select(item => new LogEnvironmentalCondition(item)));
        Validation = GlogValidation.Successful;
        return sensorData;
      }
    }

    private static bool IsShock(EventType type) =>
      type == EventType.Motion || type == EventType.Alive || type == EventType.Position || type == EventType.FreeFall;

    /// <summary>
    /// Reads one record whose last two bytes are its CRC.
    /// </summary>
    private static bool TryRead<T>(BinaryReader reader, out T record) where T : struct
    {
      // At the end of the stream ReadBytes returns fewer bytes, and the length check then makes
      // the read fail.
      var bytes = reader.ReadBytes(Marshal.SizeOf<T>());
      record = bytes.ReadStruct<T>();
      return bytes.Length == Marshal.SizeOf<T>() && GlogCrc.IsValid(bytes);
    }

    /// <summary>
    /// Records the reason and returns null, so each failure path is a single return.
    /// </summary>
    private ISensorData Invalid(GlogValidation validation)
    {
      Validation = validation;
      return null;
    }
  }
}
