/*
 * Summarises all recorded operations for JSON: overall span, count, total, average and longest
 * duration, and overall averages and peaks with their times for speed, temperature and humidity.
 * Newtonsoft fills it through the parameterless constructor. Code in the same assembly builds it
 * from a GlogOperationInfo, turning the three durations from seconds into hours.
 * OverallOperationsExtension reads it with fallbacks for a null object.
 */
using System;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    public class OverallOperations
    {
        [JsonConstructor]
        public OverallOperations()
        {
        }

        /// <summary>
        /// Every value except the three durations is copied unchanged, and the count stays
        /// unsigned.
        /// </summary>
        internal OverallOperations(GlogOperationInfo glogOperationInfo)
        {
            this.overallStart = glogOperationInfo.StartTime;
            this.overallStop = glogOperationInfo.StopTime;
            this.overallOperationsCount = glogOperationInfo.TotalOperationsCount;
            // Each duration is divided by 3600 and rounded to two decimals, e.g. 9000 s gives 2.5
            // and 100 s gives 0.03. A total of only a few seconds therefore rounds to 0.
            this.overallOperationDuration = Math.Round(glogOperationInfo.TotalOperationsDurationInSeconds / 3600.0, 2);
            this.averageOperationDuration = Math.Round(glogOperationInfo.AverageOperationDurationInSeconds / 3600.0, 2);
            this.maxOperationDuration = Math.Round(glogOperationInfo.MaxOperationDurationInSeconds / 3600.0, 2);
            this.maxOperationDurationTime = glogOperationInfo.MaxOperationDurationTime;
            this.overallRpmAverage = glogOperationInfo.OverallRpmAverage;
            this.overallRpmPeak = glogOperationInfo.OverallRpmPeak;
            this.overallRpmPeakTime = glogOperationInfo.OverallRpmPeakTime;
            this.overallTemperatureAverage = glogOperationInfo.OverallTemperatureAverage;
            this.overallTemperaturePeak = glogOperationInfo.OverallTemperaturePeak;
            this.overallTemperaturePeakTime = glogOperationInfo.OverallTemperaturePeakTime;
            this.overallHumidityAverage = glogOperationInfo.OverallHumidityAverage;
            this.overallHumidityPeak = glogOperationInfo.OverallHumidityPeak;
            this.overallHumidityPeakTime = glogOperationInfo.OverallHumidityPeakTime;
        }

        public override string ToString()
        {
            // Each line is indented by two spaces and ends with a newline; the N formats follow
            // the current culture.
            return
                string.Format("  overallStart: {0}\n", this.overallStart) +
                string.Format("  overallStop: {0}\n", this.overallStop) +
                string.Format("  overallOperationsCount: {0}\n", this.overallOperationsCount) +
                string.Format("  overallOperationDuration: {0:N2} h\n", this.overallOperationDuration) +
                string.Format("  averageOperationDuration: {0:N2} h\n", this.averageOperationDuration) +
                string.Format("  maxOperationDuration: {0:N2} h\n", this.maxOperationDuration) +
                string.Format("  maxOperationDurationTime: {0}\n", this.maxOperationDurationTime) +
                string.Format("  overallRpmAverage: {0} rpm\n", this.overallRpmAverage) +
                string.Format("  overallRpmPeak: {0} rpm @ {1}\n", this.overallRpmPeak, this.overallRpmPeakTime) +
                string.Format("  overallTemperatureAverage: {0:N1} °C\n", this.overallTemperatureAverage) +
                string.Format("  overallTemperaturePeak: {0:N1} °C @ {1}\n", this.overallTemperaturePeak, this.overallTemperaturePeakTime) +
                string.Format("  overallHumidityAverage: {0:N1} %\n", this.overallHumidityAverage) +
                string.Format("  overallHumidityPeak: {0:N1} % @ {1}\n", this.overallHumidityPeak, this.overallHumidityPeakTime)
                ;
        }

        public DateTime overallStart { get; set; }
        public DateTime overallStop { get; set; }
        public UInt32 overallOperationsCount { get; set; }
        /// <summary>
        /// This value and the next two are in hours when built internally; values from JSON are
        /// taken as given.
        /// </summary>
        public double overallOperationDuration { get; set; }
        public double averageOperationDuration { get; set; }
        public double maxOperationDuration { get; set; }
        public DateTime maxOperationDurationTime { get; set; }
        public Int32 overallRpmAverage { get; set; }
        public Int32 overallRpmPeak { get; set; }
        public DateTime overallRpmPeakTime { get; set; }
        public double overallTemperatureAverage { get; set; }
        public double overallTemperaturePeak { get; set; }
        public DateTime overallTemperaturePeakTime { get; set; }
        public double overallHumidityAverage { get; set; }
        public double overallHumidityPeak { get; set; }
        public DateTime overallHumidityPeakTime { get; set; }
    }
}
