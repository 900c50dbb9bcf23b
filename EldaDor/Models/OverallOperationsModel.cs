/*
 * Formats an OverallOperations summary into display strings: total running time, start and stop,
 * operation count, average and longest operation, and average and peak values with their peak
 * times. The constructor that takes only the unit fills the same properties with dash placeholders
 * instead. Everything is computed in a constructor, and the properties are read-only afterwards.
 */
using DataModel.Extension;
using DataModel.Json;

namespace EldaDor.Models
{
    public class OverallOperationsModel
    {
        /// <summary>
        /// The count placeholder is a bare dash because the count has no unit; duration, speed,
        /// temperature and humidity placeholders keep their suffixes, and timestamp fields stay
        /// empty.
        /// </summary>
        public OverallOperationsModel(string localizedRpmUnit)
        {
            DurationInHours = "- h";
            StopTime = string.Empty;
            StartTime = string.Empty;
            TotalOperationsCount = "-";
            AverageOperationDurationInHours = "- h";
            MaxOperationDurationInHours = "- h";
            MaxOperationDurationTime = string.Empty;
            RpmAverage = $"- {localizedRpmUnit}";
            RpmPeak = $"- {localizedRpmUnit}";
            RpmPeakTime = string.Empty;
            TemperatureAverage = "- °C";
            TemperaturePeak = "- °C"; 
            TemperaturePeakTime = string.Empty;
            HumidityAverage = "- %";
            HumidityPeak = "- %";
            HumidityPeakTime = string.Empty;
        }

        public OverallOperationsModel(OverallOperations overallOperations, string localizedRpmUnit)
        {
            // DurationInHours takes its value from OperationDurationInHours, not from a method of
            // the same name; N2 gives two culture-formatted decimals, so 12.345 becomes "12.35 h"
            // in an English culture.
            DurationInHours = $"{overallOperations.OperationDurationInHours():N2} h";
            StartTime = overallOperations.StartTimestamp().ToLocalTimeCurrentCultureString();
            StopTime = overallOperations.StopTimestamp().ToLocalTimeCurrentCultureString();
            // Interpolated with no format, so the count gets no group separators, unlike the
            // N-formatted values; 1234 stays "1234".
            TotalOperationsCount = $"{overallOperations.TotalOperationsCount()}";
            AverageOperationDurationInHours = $"{overallOperations.AverageDurationInHours():N2} h";
            MaxOperationDurationInHours = $"{overallOperations.MaxDurationInHours():N2} h";
            // Paired with MaxOperationDurationInHours above through the MaxDuration extension
            // methods.
            MaxOperationDurationTime = overallOperations.MaxDurationTimestamp().ToLocalTimeCurrentCultureString();
            // Speed averages and peaks are written without a format specifier, while temperature
            // and humidity below use N1, so 18.26 becomes "18.3 °C".
            RpmAverage = $"{overallOperations.RpmAverage()} {localizedRpmUnit}";
            RpmPeak = $"{overallOperations.RpmPeak()} {localizedRpmUnit}";
            RpmPeakTime = overallOperations.RpmPeakTimestamp().ToLocalTimeCurrentCultureString();
            TemperatureAverage = $"{overallOperations.TemperatureAverage():N1} °C";
            TemperaturePeak = $"{overallOperations.TemperaturePeak():N1} °C";
            TemperaturePeakTime = overallOperations.TemperaturePeakTimestamp().ToLocalTimeCurrentCultureString();
            HumidityAverage = $"{overallOperations.HumidityAverage():N1} %";
            HumidityPeak = $"{overallOperations.HumidityPeak():N1} %";
            HumidityPeakTime = overallOperations.HumidityPeakTimestamp().ToLocalTimeCurrentCultureString();
        }

        public string DurationInHours { get; }
        public string StopTime { get; }
        public string StartTime { get; }
        public string TotalOperationsCount { get; }
        public string AverageOperationDurationInHours { get; }
        public string MaxOperationDurationInHours { get; }
        public string MaxOperationDurationTime { get; }
        public string RpmAverage { get; }
        public string RpmPeak { get; }
        public string RpmPeakTime { get; }
        public string TemperatureAverage { get; }
        public string TemperaturePeak { get; }
        public string TemperaturePeakTime { get; }
        public string HumidityAverage { get; }
        public string HumidityPeak { get; }
        public string HumidityPeakTime { get; }
    }
}
