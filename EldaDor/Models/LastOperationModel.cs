/*
 * Turns a LastOperation into display strings for one operation's start and stop times, duration,
 * speed, temperature and humidity, or, through the constructor that takes only the unit, into a
 * set of dash placeholders. All values are formatted once in a constructor, and the get-only
 * properties never change afterwards.
 */
using DataModel.Extension;
using DataModel.Json;

namespace EldaDor.Models
{
    public class LastOperationModel
    {
        /// <summary>
        /// Placeholder state: numeric fields show "-" plus their unit, so they keep the same suffix
        /// as real values, while timestamp fields stay empty.
        /// </summary>
        public LastOperationModel(string localizedRpmUnit)
        {
            StartTime = string.Empty;
            StopTime = string.Empty;
            DurationInHours = "- h";
            RpmCurrent = $"- {localizedRpmUnit}";
            RpmAverage = $"- {localizedRpmUnit}";
            RpmPeak = $"- {localizedRpmUnit}";
            RpmPeakTime = string.Empty;
            TemperatureCurrent = "- °C";
            TemperatureAverage = "- °C";
            TemperaturePeak = "- °C";
            TemperaturePeakTime = string.Empty;
            HumidityCurrent = "- %";
            HumidityAverage = "- %";
            HumidityPeak = "- %";
            HumidityPeakTime = string.Empty;
        }

        public LastOperationModel(LastOperation lastOperation, string localizedRpmUnit)
        {
            // Each timestamp comes from a LastOperation extension method and is turned into text
            // by ToLocalTimeCurrentCultureString.
            StartTime = lastOperation.StartTimestamp().ToLocalTimeCurrentCultureString();
            StopTime = lastOperation.StopTimestamp().ToLocalTimeCurrentCultureString();
            // N2 and N1 use the current culture with two and one decimals; for example 3.456 hours
            // becomes "3.46 h" and 21.37 becomes "21.4 °C" in an English culture.
            DurationInHours = $"{lastOperation.DurationInHours():N2} h";
            // Speed values have no format specifier, so they appear in their default string form,
            // followed by the unit the caller passed in.
            RpmCurrent = $"{lastOperation.RpmCurrent()} {localizedRpmUnit}";
            RpmAverage = $"{lastOperation.RpmAverage()} {localizedRpmUnit}";
            RpmPeak = $"{lastOperation.RpmPeak()} {localizedRpmUnit}";
            RpmPeakTime = lastOperation.RpmPeakTimestamp().ToLocalTimeCurrentCultureString();
            TemperatureCurrent = $"{lastOperation.TemperatureCurrent():N1} °C";
            TemperatureAverage = $"{lastOperation.TemperatureAverage():N1} °C";
            TemperaturePeak = $"{lastOperation.TemperaturePeak():N1} °C";
            TemperaturePeakTime = lastOperation.TemperaturePeakTimestamp().ToLocalTimeCurrentCultureString();
            HumidityCurrent = $"{lastOperation.HumidityCurrent():N1} %";
            HumidityAverage = $"{lastOperation.HumidityAverage():N1} %";
            HumidityPeak = $"{lastOperation.HumidityPeak():N1} %";
            HumidityPeakTime = lastOperation.HumidityPeakTimestamp().ToLocalTimeCurrentCultureString();
        }

        public string StartTime { get; }
        public string StopTime { get; }
        public string DurationInHours { get; }
        public string RpmCurrent { get; }
        public string RpmAverage { get; }
        public string RpmPeak { get; }
        public string RpmPeakTime { get; }
        public string TemperatureCurrent { get; }
        public string TemperatureAverage { get; }
        public string TemperaturePeak { get; }
        public string TemperaturePeakTime { get; }
        public string HumidityCurrent { get; }
        public string HumidityAverage { get; }
        public string HumidityPeak { get; }
        public string HumidityPeakTime { get; }
    }
}
