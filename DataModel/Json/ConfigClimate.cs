/*
 * Holds climate settings as an object that can be serialized to JSON. Its properties are filled by
 * Newtonsoft from JSON, set by the internal value constructor, or copied from a GlogClimate or an
 * IConfigClimateExt source. Only the two copying constructors carry the current temperature and
 * humidity readings; the value constructor leaves them null. The nullable current fields therefore
 * show whether an instance came from a read-back rather than from a new setting. ToString writes
 * one indented line per property and leaves out the current readings and the write mask when they
 * are null.
 */
using DataModel.Enums;
using DataModel.Glog;
using Newtonsoft.Json;
namespace DataModel.Json
{
    public class ConfigClimate
    {
        /// <summary>
        /// Newtonsoft builds instances through this empty constructor and then assigns each
        /// property from the JSON, so a property missing from the JSON keeps its default value.
        /// </summary>
        [JsonConstructor]
        public ConfigClimate() { }

        /// <summary>
        /// Builds a settings object to be written, so TemperatureCurrent and HumidityCurrent stay
        /// null. A null writeFlags leaves WriteMask null, and ToString then omits it.
        /// </summary>
        internal ConfigClimate(bool temperatureActive, double temperatureRangeLower, double temperatureRangeUpper,
            bool humidityActive, double humidityRangeUpper, int climateLoggingInterval, ClimateWriteFlags? writeFlags)
        {
            TemperatureActive = temperatureActive;
            TemperatureRangeLower = temperatureRangeLower;
            TemperatureRangeUpper = temperatureRangeUpper;
            HumidityActive = humidityActive;
            HumidityRangeUpper = humidityRangeUpper;
            LoggingInterval = climateLoggingInterval;
            WriteMask = writeFlags;
        }

        internal ConfigClimate(GlogClimate glogClimate)
        {
            TemperatureActive = glogClimate.TemperatureActive;
            TemperatureCurrent = glogClimate.TemperatureCurrent;
            TemperatureRangeLower = glogClimate.TemperatureRangeLower;
            TemperatureRangeUpper = glogClimate.TemperatureRangeUpper;
            HumidityActive = glogClimate.HumidityActive;
            HumidityCurrent = glogClimate.HumidityCurrent;
            HumidityRangeUpper = glogClimate.HumidityRangeUpper;
            LoggingInterval = glogClimate.LoggingInterval;
            WriteMask = glogClimate.WriteMask;
        }
        /// <summary>
        /// The current readings are read from the source's Raw member, and all other values come
        /// from the source's own properties.
        /// </summary>
        public ConfigClimate(IConfigClimateExt configClimateExt)
        {
            TemperatureActive = configClimateExt.TemperatureActive;
            TemperatureCurrent = configClimateExt.Raw.TemperatureCurrent;
            TemperatureRangeLower = configClimateExt.TemperatureRangeLower;
            TemperatureRangeUpper = configClimateExt.TemperatureRangeUpper;
            HumidityActive = configClimateExt.HumidityActive;
            HumidityCurrent = configClimateExt.Raw.HumidityCurrent;
            HumidityRangeUpper = configClimateExt.HumidityRangeUpper;
            LoggingInterval = configClimateExt.LoggingInterval;
            WriteMask = configClimateExt.WriteMask;
        }
        /// <summary>
        /// Each line starts with two spaces and ends with \n. A null nullable property adds an
        /// empty string instead of a line.
        /// </summary>
        public override string ToString()
        {
            return
                $"  TemperatureActive: {TemperatureActive}\n" +
                (!TemperatureCurrent.HasValue ? "" : $"  TemperatureCurrent: {TemperatureCurrent}\n") +
                $"  TemperatureRangeLower: {TemperatureRangeLower}\n" +
                $"  TemperatureRangeUpper: {TemperatureRangeUpper}\n" +
                $"  HumidityActive: {HumidityActive}\n" +
                (!HumidityCurrent.HasValue ? "" : $"  HumidityCurrent: {HumidityCurrent}\n") +
                $"  HumidityRangeUpper: {HumidityRangeUpper}\n" +
                $"  LoggingInterval: {LoggingInterval}\n" +
                (!WriteMask.HasValue ? "" : $"  WriteMask: {WriteMask}\n");
        }

        public bool TemperatureActive { get; set; }
        public double? TemperatureCurrent { get; set; }
        public double TemperatureRangeLower { get; set; }
        public double TemperatureRangeUpper { get; set; }
        public bool HumidityActive { get; set; }
        public double? HumidityCurrent { get; set; }
        public double HumidityRangeUpper { get; set; }
        public int LoggingInterval { get; set; }
        public ClimateWriteFlags? WriteMask { get; set; }
    }
}
