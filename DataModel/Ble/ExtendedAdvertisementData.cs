using System;
using System.IO;
using System.Linq;

namespace DataModel.Ble
{
    /// <summary>
    /// The manufacturer specific data of a sensor advertisement, little-endian: company id (2),
    /// sensor type (1), sensor id (6 bytes = 12 hex digits), then the optional extended part:
    /// flags (1, bit 0 = BLE communication active), events (1), firmware release (2), last read
    /// time (4, seconds since 1970 UTC, 0 = never read), temperature (2, signed, 0.1 °C),
    /// humidity (2, 0.1 %rH), remaining battery (1, %).
    /// </summary>
    public class ExtendedAdvertisementData
    {
        /// <summary>
        /// The Bluetooth SIG id reserved for test use; no company is named.
        /// </summary>
        public const ushort CompanyId = 0xFFFF;
        public const int SensorIdLength = 6;
        public const int BaseLength = 3 + SensorIdLength;
        public const int FullLength = BaseLength + 13;
        private const byte FlagBleCommunicationIsActive = 0x01;

        public bool BleCommunicationIsActive { get; set; }

        public AdvertisedEvents Events { get; set; }

        public string EventsString => Events.ToString();

        public int FirmwareRelease { get; set; }

        /// <summary>
        /// UTC; Globals.BelmetecDateTimeBase when the sensor was never read.
        /// </summary>
        public DateTime LastReadTime { get; set; } = Globals.BelmetecDateTimeBase;

        public double Temperature { get; set; }

        public double Humidity { get; set; }

        public int RemainingBatteryLevelInPercent { get; set; }

        /// <summary>
        /// False when the bytes are not a sensor record; extendedData is null when the record has
        /// no extended part.
        /// </summary>
        public static bool TryParse(byte[] manufacturerData, out string sensorId, out SensorType sensorType, out ExtendedAdvertisementData extendedData)
        {
            sensorId = null;
            sensorType = SensorType.Unknown;
            extendedData = null;
            if (manufacturerData == null || manufacturerData.Length < BaseLength)
            {
                return false;
            }

            using (var reader = new BinaryReader(new MemoryStream(manufacturerData)))
            {
                if (reader.ReadUInt16() != CompanyId)
                {
                    return false;
                }
                sensorType = (SensorType)reader.ReadByte();
                sensorId = string.Concat(reader.ReadBytes(SensorIdLength).Select(b => b.ToString("X2")));
                if (manufacturerData.Length < FullLength)
                {
                    return true;
                }
                extendedData = new ExtendedAdvertisementData
                {
                    BleCommunicationIsActive = (reader.ReadByte() & FlagBleCommunicationIsActive) != 0,
                    Events = (AdvertisedEvents)reader.ReadByte(),
                    FirmwareRelease = reader.ReadUInt16(),
                    LastReadTime = Globals.BelmetecDateTimeBase.AddSeconds(reader.ReadUInt32()),
                    Temperature = reader.ReadInt16() / 10.0,
                    Humidity = reader.ReadUInt16() / 10.0,
                    RemainingBatteryLevelInPercent = reader.ReadByte()
                };
            }
            return true;
        }

        /// <summary>
        /// Builds the record that TryParse reads; without extendedData only the base part.
        /// </summary>
        public static byte[] ToManufacturerData(string sensorId, SensorType sensorType, ExtendedAdvertisementData extendedData)
        {
            using (var writer = new BinaryWriter(new MemoryStream()))
            {
                writer.Write(CompanyId);
                writer.Write((byte)sensorType);
                for (var i = 0; i < SensorIdLength; i++)
                {
                    writer.Write(Convert.ToByte(sensorId.Substring(i * 2, 2), 16));
                }
                if (extendedData != null)
                {
                    writer.Write(extendedData.BleCommunicationIsActive ? FlagBleCommunicationIsActive : (byte)0);
                    writer.Write((byte)extendedData.Events);
                    writer.Write((ushort)extendedData.FirmwareRelease);
                    var seconds = (extendedData.LastReadTime - Globals.BelmetecDateTimeBase).TotalSeconds;
                    writer.Write((uint)Math.Max(0, seconds));
                    writer.Write((short)Math.Round(extendedData.Temperature * 10));
                    writer.Write((ushort)Math.Round(extendedData.Humidity * 10));
                    writer.Write((byte)extendedData.RemainingBatteryLevelInPercent);
                }
                return ((MemoryStream)writer.BaseStream).ToArray();
            }
        }
    }
}
