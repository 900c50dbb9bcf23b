/*
 * Carries extended operational settings as nullable JSON properties: BLE activity, temperature and
 * humidity hysteresis, and a write mask. Instances come from Newtonsoft, from the internal value
 * constructor, from a GlogExtData00 record or from an IConfigExtendedDataExt source. Only the last
 * of these fills the rotational speed, gear ratio and maintenance fields, which otherwise stay
 * null.
 */
using DataModel.Enums;
using DataModel.Glog;
using Newtonsoft.Json;
namespace DataModel.Json
{
    public class ConfigExtendedData
    {
        [JsonConstructor]
        public ConfigExtendedData() { }

        /// <summary>
        /// The nullable hysteresis and BLE properties receive definite values here, while the
        /// rotational speed, gear ratio and maintenance fields stay null.
        /// </summary>
        internal ConfigExtendedData(bool bleCommunicationIsActive, double temperatureHysteresis,
            double humidityHysteresis, OperationalDataWriteFlags? writeFlags)
        {
            BleCommunicationIsActive = bleCommunicationIsActive;
            TemperatureHysteresis = temperatureHysteresis;
            HumidityHysteresis = humidityHysteresis;
            WriteMask = writeFlags;
        }

        internal ConfigExtendedData(GlogExtData00 glogExtData)
        {
            WriteMask = glogExtData.OperationalDataWriteMask;
            BleCommunicationIsActive = glogExtData.BleCommunicationIsActive;
            TemperatureHysteresis = glogExtData.TemperatureHysteresis;
            HumidityHysteresis = glogExtData.HumidityHysteresis;
        }

        /// <summary>
        /// The rotational speed, gear ratio and maintenance values are read from the source's Raw
        /// member, and the rest from its own properties.
        /// </summary>
        public ConfigExtendedData(IConfigExtendedDataExt configExtendedDataExt)
        {
            BleCommunicationIsActive = configExtendedDataExt.BleCommunicationIsActive;
            TemperatureHysteresis = configExtendedDataExt.TemperatureHysteresis;
            HumidityHysteresis = configExtendedDataExt.HumidityHysteresis;
            RotationalSpeedRangeUpper = configExtendedDataExt.Raw.RotationalSpeedRangeUpper;
            GearRatio = configExtendedDataExt.Raw.GearRatio;
            MaintenanceInterval = configExtendedDataExt.Raw.MaintenanceInterval;
            MaintenanceEarlyWarningLevel = configExtendedDataExt.Raw.MaintenanceEarlyWarningLevel;
            MaintenanceWarningLevel = configExtendedDataExt.Raw.MaintenanceWarningLevel;
            WriteMask = configExtendedDataExt.WriteMask;
        }

        /// <summary>
        /// Only the BLE flag, the two hysteresis values and the write mask are printed, each
        /// skipped when null. For example, with only TemperatureHysteresis = 0.5 set, the result is
        /// the single line "  TemperatureHysteresis: 0.5".
        /// </summary>
        public override string ToString()
        {
            return ((!BleCommunicationIsActive.HasValue) ? "" : $"  BleCommunicationIsActive: {BleCommunicationIsActive.Value}\n") +
                ((!TemperatureHysteresis.HasValue) ? "" : $"  TemperatureHysteresis: {TemperatureHysteresis.Value}\n") +
                ((!HumidityHysteresis.HasValue) ? "" : $"  HumidityHysteresis: {HumidityHysteresis.Value}\n") +
                ((!WriteMask.HasValue) ? "" : $"  WriteMask: {WriteMask.GetValueOrDefault()}\n");
        }

        public int? RotationalSpeedRangeUpper { get; set; }
        public double? GearRatio { get; set; }
        public int? MaintenanceInterval { get; set; }
        public int? MaintenanceEarlyWarningLevel { get; set; }
        public int? MaintenanceWarningLevel { get; set; }
        public OperationalDataWriteFlags? WriteMask { get; set; }

        public bool? BleCommunicationIsActive { get; set; }
        public double? TemperatureHysteresis { get; set; }
        public double? HumidityHysteresis { get; set; }
    }
}
