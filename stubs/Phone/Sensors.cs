// Stands in for the sensors the phone meets: NFC tags (NDEF message files) and BLE sensors that answer the app's GATT exchange.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using DataModel;
using DataModel.Ble;
using DataModel.Enums;
using DataModel.Glog;
using DataModel.Json;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.Nfc;
using Plugin.Nfc.Abstractions;

namespace Phone
{
    public static class Sensors
    {
        private static readonly Dictionary<String, BleSensor> Known = new Dictionary<String, BleSensor>();

        /// <summary>The sensors in radio range, as the last `ble` list named them.</summary>
        public static IReadOnlyList<BleSensor> InRange { get; private set; } = new BleSensor[0];

        /// <summary>
        /// The tag for `nfc file`: a raw NDEF file as it is; a sensor's JSON (as JsonSerialize or the .glog
        /// export write it) gives the sensor's tag (Tag).
        /// </summary>
        public static String TagFile(String file)
        {
            var path = Path.GetFullPath(file);
            var json = File.ReadAllText(path);
            return json.TrimStart().StartsWith("{") ? Tag(ReadSensorData(json, path), path) : path;
        }

        /// <summary>
        /// The sensor's tag ELDADOR_HOME/tags/id.ndef, which holds its data for NFC and BLE alike; written from
        /// data only when it is missing or older than file.
        /// </summary>
        private static String Tag(ISensorData data, String file)
        {
            // The phone has made ELDADOR_HOME the app's home before any tag comes near it.
            var tag = Path.Combine(Environment.GetEnvironmentVariable("ELDADOR_HOME"), "tags", data.Info.SensorId + ".ndef");
            if (File.Exists(tag) && File.GetLastWriteTimeUtc(tag) >= File.GetLastWriteTimeUtc(file))
                return tag;
            Directory.CreateDirectory(Path.GetDirectoryName(tag));
            WriteTag(tag, data);
            return tag;
        }

        /// <summary>The tag holds the sensor's record, encoded as the plugin encodes NDEF messages.</summary>
        internal static void WriteTag(String tag, ISensorData data)
        {
            File.WriteAllBytes(tag, NdefMessage.Encode(new[] { new NfcRecordInfo(NdefTypeNameFormat.NFCWellKnown, data.SensorType.GetRecordTypeAsString(), data.GetAllPayloadBytes(true)) }));
            // A tag in the field shows what the sensor took in over BLE.
            if (tag == _tagInField)
                TagEntered(tag);
        }

        /// <summary>
        /// `ble file`: {"sensors":[{"data":"x.json" or {...}, "name", "rssi", "temperature", "humidity", "battery",
        /// "bleActive", "lastRead"}]}. Listed sensors come into range (a known sensor id keeps its state and only
        /// advertises its new values); sensors no longer listed leave range. A sensor keeps its data in its tag (Tag).
        /// </summary>
        public static void LoadBle(String file)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(file));
            var listed = new List<BleSensor>();
            using (var list = JsonDocument.Parse(File.ReadAllText(file)))
            {
                foreach (var entry in list.RootElement.GetProperty("sensors").EnumerateArray())
                {
                    var data = entry.GetProperty("data");
                    var dataFile = data.ValueKind == JsonValueKind.String ? Path.Combine(directory, data.GetString()) : file;
                    var sensorData = ReadSensorData(data.ValueKind == JsonValueKind.String ? File.ReadAllText(dataFile) : data.GetRawText(), dataFile);
                    if (!Known.TryGetValue(sensorData.Info.SensorId, out var sensor))
                        Known[sensorData.Info.SensorId] = sensor = new BleSensor(Tag(sensorData, dataFile));
                    lock (sensor)
                    {
                        sensor.Name = entry.TryGetProperty("name", out var name) ? name.GetString() : null;
                        sensor.Rssi = entry.TryGetProperty("rssi", out var rssi) ? rssi.GetInt32() : -70;
                        sensor.Temperature = entry.TryGetProperty("temperature", out var temperature) ? temperature.GetDouble() : 0;
                        sensor.Humidity = entry.TryGetProperty("humidity", out var humidity) ? humidity.GetDouble() : 0;
                        sensor.Battery = entry.TryGetProperty("battery", out var battery) ? battery.GetInt32() : 100;
                        sensor.BleActive = entry.TryGetProperty("bleActive", out var bleActive) ? bleActive.GetBoolean() : (Boolean?)null;
                        if (entry.TryGetProperty("lastRead", out var lastRead))
                            sensor.LastReadTime = lastRead.GetDateTime().ToUniversalTime();
                    }
                    listed.Add(sensor);
                }
            }
            foreach (var sensor in InRange.Except(listed))
                BleRadio.Remove(sensor.Peripheral);
            var wasInRange = InRange;
            InRange = listed;
            foreach (var sensor in listed)
            {
                sensor.Advertise();
                if (!wasInRange.Contains(sensor))
                    BleRadio.Add(sensor.Peripheral);
            }
        }

        private static String _tagInField;
        private static Byte[] _tagMessage;
        private static NfcRecordInfo _tagRecord;

        /// <summary>`nfc`: the tag enters the field; what it holds now is the sensor's data.</summary>
        public static void TagEntered(String tag)
        {
            _tagInField = tag;
            _tagMessage = File.ReadAllBytes(tag);
            _tagRecord = ReadTag(tag);
        }

        /// <summary>
        /// `nfc-off`: once the field is gone the sensor takes a configuration the app wrote to its tag (the power-down
        /// state and the masked start, stop and shock settings) and its tag holds its whole data again.
        /// </summary>
        public static void TagLeft()
        {
            var tag = _tagInField;
            _tagInField = null;
            if (tag == null || File.ReadAllBytes(tag).SequenceEqual(_tagMessage))
                return;
            var read = _tagRecord;
            var written = ReadTag(tag);
            if (read == null || written == null || read.NdefType != written.NdefType)
                return;
            var data = Decode(read, false);
            var configuration = Decode(written, true);
            if (data == null || configuration == null)
                return;
            var info = configuration.Info.Raw;
            var shock = configuration.Shock.Raw;
            if (info.infoWriteMask?.HasFlag(InfoWriteFlags.ForcedStartTime) == true)
                data.Info.Raw.forcedStartTime = info.forcedStartTime;
            if (info.infoWriteMask?.HasFlag(InfoWriteFlags.ForcedStopTime) == true)
                data.Info.Raw.forcedStopTime = info.forcedStopTime;
            if (shock.writeMask?.HasFlag(ShockWriteFlags.Datarate) == true)
                data.Shock.Raw.datarate = shock.datarate;
            if (shock.writeMask?.HasFlag(ShockWriteFlags.Duration) == true)
                data.Shock.Raw.duration = shock.duration;
            data.Shock.Raw.powerdown = shock.powerdown;
            WriteTag(tag, data);
            foreach (var sensor in InRange)
                sensor.Advertise();
        }

        /// <summary>The sensor data of a tag's record; null when it holds none.</summary>
        internal static ISensorData Decode(NfcRecordInfo record, Boolean configurationOnly)
        {
            var type = record.NdefType.GetSensorTypeFromRecordTypeString();
            return new GlogReader(record.NdefPayload, type).GetSensorData(type, configurationOnly);
        }

        /// <summary>The first record of the tag's NDEF message, as the plugin decodes it; null if none.</summary>
        internal static NfcRecordInfo ReadTag(String tag)
        {
            try
            {
                return NdefMessage.Decode(File.ReadAllBytes(tag)).FirstOrDefault();
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static ISensorData ReadSensorData(String json, String file)
        {
            var data = SensorDataExtensions.JsonDeserialize(json);
            if (data == null || !data.Info.IsValid)
                throw new InvalidDataException($"'{file}' holds no sensor data");
            return data;
        }
    }

    /// <summary>
    /// A BLE sensor: keeps its data in its tag file and answers the app's GATT exchange (DataModel.Ble.CommonGattRxTx) on the
    /// command and response characteristics; advertises ExtendedAdvertisementData and its name.
    /// </summary>
    public sealed class BleSensor
    {
        private const Byte StatusFailed = CommonGattRxTx.StatusOk + 1;
        private readonly BleCharacteristic _response;
        private readonly String _tag;
        private MemoryStream _configuration;
        private Int32 _configurationLength;
        private Int32 _sent;

        public BleSensor(String tag)
        {
            _tag = tag;
            var data = Data;
            SensorId = data.Info.SensorId;
            var command = new BleCharacteristic(CommonGattRxTx.CommandCharacteristicId, true, false);
            _response = new BleCharacteristic(CommonGattRxTx.ResponseCharacteristicId, false, true);
            command.Written += (characteristic, bytes) => OnCommand(bytes);
            Peripheral = new BlePeripheral(new Guid("00000000-0000-0000-0000-" + data.Info.SensorId), data.Info.CustomerText,
                new BleService(CommonGattRxTx.ServiceId, command, _response));
            Peripheral.ConnectionChanged += connected =>
            {
                lock (this)
                    _configuration = null;
            };
        }

        public BlePeripheral Peripheral { get; }

        /// <summary>What the sensor's tag holds now (read from the file at each call).</summary>
        public ISensorData Data => Sensors.Decode(Sensors.ReadTag(_tag), false);

        /// <summary>The device's id, which no write changes.</summary>
        public String SensorId { get; }

        /// <summary>The advertised name; null advertises the sensor's customer text.</summary>
        public String Name { get; set; }

        public Int32 Rssi { get; set; } = -70;

        public Double Temperature { get; set; }

        public Double Humidity { get; set; }

        public Int32 Battery { get; set; } = 100;

        /// <summary>Null advertises the configured BLE communication option.</summary>
        public Boolean? BleActive { get; set; }

        /// <summary>UTC; Globals.BelmetecDateTimeBase when never read. Set when the app clears the flags.</summary>
        public DateTime LastReadTime { get; set; } = Globals.BelmetecDateTimeBase;

        /// <summary>When set, the sensor falls silent once an answer would pass this many notified bytes.</summary>
        public Int32? AnswersStopAfterBytes { get; set; }

        /// <summary>Advertises the current values; a scan reports the sensor again when they changed.</summary>
        public void Advertise()
        {
            lock (this)
            {
                var data = Data;
                var extended = new ExtendedAdvertisementData
                {
                    BleCommunicationIsActive = BleActive ?? data.ExtendedData.BleCommunicationIsActive,
                    Events = EventsSinceLastRead(data),
                    FirmwareRelease = data.Info.FirmwareRelease ?? 0,
                    LastReadTime = LastReadTime,
                    Temperature = Temperature,
                    Humidity = Humidity,
                    RemainingBatteryLevelInPercent = Battery
                };
                var records = new[]
                {
                    new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData, ExtendedAdvertisementData.ToManufacturerData(SensorId, data.SensorType, extended)),
                    new AdvertisementRecord(AdvertisementRecordType.CompleteLocalName, Encoding.UTF8.GetBytes(Name ?? data.Info.CustomerText))
                };
                var current = Peripheral.AdvertisementRecords;
                if (Peripheral.Rssi != Rssi || current.Count != records.Length || records.Where((record, index) => !record.Data.SequenceEqual(current[index].Data)).Any())
                    Peripheral.Advertise(Rssi, records);
            }
        }

        private AdvertisedEvents EventsSinceLastRead(ISensorData data)
        {
            Boolean New(LogBaseEvent item) => item.timeStamp > LastReadTime;
            var climate = data.LogfileEnvironmentalCondition?.Where(New).ToList();
            var events = AdvertisedEvents.None;
            if (data.LogfileShock?.Any(New) == true)
                events |= AdvertisedEvents.Shock;
            if (data.LogfileTemperature?.Any(New) == true || data.Climate.HasTemperatureEvents(climate))
                events |= AdvertisedEvents.Temperature;
            if (data.Climate.HasHumidityEvents(climate))
                events |= AdvertisedEvents.Humidity;
            if (data.LogfileTamper?.Any(New) == true)
                events |= AdvertisedEvents.Tamper;
            if (data.LogfileBattery?.Any(New) == true)
                events |= AdvertisedEvents.Battery;
            return events;
        }

        private void OnCommand(Byte[] bytes)
        {
            lock (this)
            {
                if (_configuration != null)
                {
                    _configuration.Write(bytes, 0, bytes.Length);
                    if (_configuration.Length >= _configurationLength)
                    {
                        var written = _configuration.ToArray();
                        _configuration = null;
                        Answer(CommonGattRxTx.CommandWriteConfiguration, Configure(written));
                    }
                    return;
                }
                _sent = 0;
                switch (bytes[0])
                {
                    case CommonGattRxTx.CommandReadData:
                        var payload = Data.GetAllPayloadBytes(true);
                        var sending = Send(new[] { CommonGattRxTx.CommandReadData, CommonGattRxTx.StatusOk }.Concat(BitConverter.GetBytes(payload.Length)).ToArray());
                        for (var offset = 0; sending && offset < payload.Length; offset += CommonGattRxTx.ChunkSize)
                            sending = Send(payload.Skip(offset).Take(CommonGattRxTx.ChunkSize).ToArray());
                        break;
                    case CommonGattRxTx.CommandWriteConfiguration:
                        _configurationLength = BitConverter.ToInt32(bytes, 1);
                        _configuration = new MemoryStream();
                        break;
                    case CommonGattRxTx.CommandFactoryReset:
                        // Delivery condition: initial settings (no task GUID, no events), the device's id and firmware kept.
                        Apply(SensorDataFactory.InitialSettings(Data.SensorType, SensorId, DateTime.UtcNow, null));
                        LastReadTime = Globals.BelmetecDateTimeBase;
                        Answer(CommonGattRxTx.CommandFactoryReset, true);
                        break;
                    case CommonGattRxTx.CommandClearFlags:
                        // The advertised "new events" are those after the last read.
                        LastReadTime = DateTime.UtcNow;
                        Answer(CommonGattRxTx.CommandClearFlags, true);
                        Advertise();
                        break;
                }
            }
        }

        /// <summary>The written configuration payload becomes the sensor's configuration.</summary>
        private Boolean Configure(Byte[] written)
        {
            var type = Data.SensorType;
            var configuration = new GlogReader(written, type).GetSensorData(type, true);
            if (configuration == null)
                return false;
            Apply(configuration);
            return true;
        }

        private void Apply(ISensorData data)
        {
            var current = Data;
            data.Info.Raw.sensorID = SensorId;
            data.Info.Raw.version = current.Info.Raw.version;
            data.Info.FirmwareRelease = current.Info.FirmwareRelease;
            Sensors.WriteTag(_tag, data);
            Name = null;
            Advertise();
        }

        private void Answer(Byte command, Boolean ok)
        {
            Send(new[] { command, ok ? CommonGattRxTx.StatusOk : StatusFailed });
        }

        private Boolean Send(Byte[] bytes)
        {
            if (_sent + bytes.Length > AnswersStopAfterBytes)
                return false;
            _sent += bytes.Length;
            _response.Notify(bytes);
            return true;
        }
    }
}
