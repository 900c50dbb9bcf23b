/*
 * Stores temperature sensor settings for JSON serialization. The upper and lower thresholds are
 * always present; the current value, calibration values, interval, duration and write mask are
 * nullable. The internal value constructor sets only the thresholds, interval and mask. Read-backs
 * are copied from a GlogTemperature, or from an IConfigTemperatureExt whose thresholds and mask
 * come from its properties and whose other values come from its Raw member. ToString skips null
 * fields.
 */
using DataModel.Enums;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    public class ConfigTemperature
    {
        [JsonConstructor]
        public ConfigTemperature() { }

        /// <summary>
        /// currentValue, the calibration values and duration stay null, so a settings object built
        /// this way prints without them.
        /// </summary>
        internal ConfigTemperature(double thresholdLower, double thresholdUpper, int interval, TemperatureWriteFlags? writeFlags)
        {
            this.interval = interval;
            this.thresholdLower = thresholdLower;
            this.thresholdUpper = thresholdUpper;
            writeMask = writeFlags;
        }

        internal ConfigTemperature(GlogTemperature glogTemperature)
        {
            currentValue = glogTemperature.CurrentValue;
            duration = glogTemperature.Duration;
            interval = glogTemperature.Interval;
            // The kalibration-named properties, whose names also serve as the JSON keys, receive
            // the source's Calibration values.
            kalibrationTemperature = glogTemperature.CalibrationTemperature;
            kalibrationValue = glogTemperature.CalibrationValue;
            thresholdLower = glogTemperature.ThresholdLower;
            thresholdUpper = glogTemperature.ThresholdUpper;
            writeMask = glogTemperature.WriteMask;
        }

        public ConfigTemperature(IConfigTemperatureExt configTemperatureExt)
        {
            currentValue = configTemperatureExt.Raw.currentValue;
            duration = configTemperatureExt.Raw.duration;
            interval = configTemperatureExt.Raw.interval;
            kalibrationTemperature = configTemperatureExt.Raw.kalibrationTemperature;
            kalibrationValue = configTemperatureExt.Raw.kalibrationValue;
            thresholdLower = configTemperatureExt.ThresholdLower;
            thresholdUpper = configTemperatureExt.ThresholdUpper;
            writeMask = configTemperatureExt.WriteMask;
        }

        /// <summary>
        /// ToString labels kalibrationTemperature as "kalibrationTemp" and prints thresholdUpper
        /// before thresholdLower, the reverse of the constructor's argument order.
        /// </summary>
        public override string ToString()
        {
            return (!currentValue.HasValue ? "" : $"  currentValue: {currentValue}\n") +
                (!kalibrationTemperature.HasValue ? "" : $"  kalibrationTemp: {kalibrationTemperature}\n") +
                (!kalibrationValue.HasValue ? "" : $"  kalibrationValue: {kalibrationValue}\n") +
                $"  thresholdUpper: {thresholdUpper}\n" +
                $"  thresholdLower: {thresholdLower}\n" +
                (!interval.HasValue ? "" : $"  interval: {interval}\n") +
                (!duration.HasValue ? "" : $"  duration: {duration}\n") +
                (!writeMask.HasValue ? "" : $"  writeMask: {writeMask}\n");
        }

        public double? currentValue { get; set; }
        public double? kalibrationTemperature { get; set; }
        public double? kalibrationValue { get; set; }
        public double thresholdUpper { get; set; }
        public double thresholdLower { get; set; }
        public int? interval { get; set; }
        public int? duration { get; set; }
        public TemperatureWriteFlags? writeMask { get; set; }
    }

}
