using DataModel;
using System;
using Xamarin.Forms;

namespace EldaDor
{
    public static class AppGlobals
    {
        /// <summary>
        /// Be careful! This property is different than in the Glog2 app.
        /// Always use this property to display information or when creating a mail.
        /// </summary>
        public static string SensorName
        {
            get { return "BELMETEC G-Log"; }
        }
        /// <summary>
        /// Be careful! This property is different than in the Glog2 app.
        /// Contains the sensor names which can be found via BLE.
        /// This means combines G-Log 2 with Bluetooth interface.
        /// </summary>
        public static string BleSensorNames
        {
            get { return "BELMETEC G-Log 2"; }
        }
        /// <summary>
        /// Be careful! This property is different than in the Glog2 app.
        /// Contains the sensor names which can be found via NFC.
        /// This means combines G-Log 2 without Bluetooth interface and G-Log 2 with disabled Bluetooth interface.
        /// </summary>
        public static string NfcSensorNames
        {
            get { return "BELMETEC G-Log / BELMETEC G-Log 2"; }
        }
        public static string SensorDescription
        {
            // Read on each access, so the text follows the current Language.Strings culture.
            get { return Language.Strings.DigitalShockSensor; }
        }
        public static SensorType DefaultSensorType
        {
            get { return SensorType.BelmetecGlog; }
        }

        /// <summary>
        /// Built once at type initialization. It covers both G_Log and G_Log2, because NFC reaches
        /// both sensor types, while BleSensorTypes lists only G_Log2.
        /// </summary>
        public static string[] NdefRecordTypesAsString { get; } =
            new string[]
            {
                SensorTypes.GetRecordTypeAsString(SensorType.BelmetecGlog),
                SensorTypes.GetRecordTypeAsString(SensorType.BelmetecGlog2)
            };

        /// <summary>
        /// Only G_Log2 appears here, matching BleSensorNames: only a G-Log 2 with its Bluetooth
        /// interface is found over BLE.
        /// </summary>
        public static SensorType[] BleSensorTypes { get; } = 
            new SensorType[] { SensorType.BelmetecGlog2 };

        /// <summary>
        /// Fixed demo entries for the history list. These DateTime values are built without a
        /// DateTimeKind, so their Kind is Unspecified.
        /// </summary>
        public static EldaDor.Models.HistoryRecord[] DemoHistoryRecords { get; } =
            new[]
            {
                new EldaDor.Models.HistoryRecord
                {
                    // G_Log demo records set HasRotationalSpeedEvents and G_Log2 records set
                    // HasHumidityEvents. Flags left unset keep whatever HistoryRecord initializes
                    // them to.
                    GuidD = "2d603411-3918-4a56-9e80-aaecf161f4f8",
                    SensorType = SensorType.BelmetecGlog,
                    Shipment = "Demo #11-04",
                    ReadUtcTimestamp = new DateTime(2017, 11, 5, 8, 46, 2),
                    HasShockEvents = false,
                    HasTemperatureEvents = false,
                    HasRotationalSpeedEvents = false
                },
                new EldaDor.Models.HistoryRecord
                {
                    GuidD = "81ed0ee8-b8e7-4d4b-8467-6d257a324220",
                    SensorType = SensorType.BelmetecGlog,
                    Shipment = "Demo G-Log",
                    ReadUtcTimestamp = new DateTime(2020, 1, 22, 14, 46, 43),
                    HasShockEvents = true,
                    HasTemperatureEvents = true,
                    HasRotationalSpeedEvents = false
                },
                new EldaDor.Models.HistoryRecord
                {
                    GuidD = "7e9c8295-59ad-488b-a226-9b05edc35973",
                    SensorType = SensorType.BelmetecGlog2,
                    Shipment = "Demo MAL-015",
                    ReadUtcTimestamp = new DateTime(2020, 1, 17, 23, 33, 9),
                    HasShockEvents = true,
                    HasTemperatureEvents = true,
                    HasHumidityEvents = true
                },
                new EldaDor.Models.HistoryRecord
                {
                    GuidD = "aee10e54-c075-4f48-addb-4548814cc7b7",
                    SensorType = SensorType.BelmetecGlog2,
                    Shipment = "Demo G-Log2",
                    ReadUtcTimestamp = new DateTime(2020, 1, 22, 14, 46, 12),
                    HasShockEvents = true,
                    HasTemperatureEvents = true,
                    HasHumidityEvents = true
                },
            };
    }
}
