/*
 * Holds one operation's summary for JSON: start and stop, duration, and current, average and peak
 * readings for speed, temperature and humidity. Newtonsoft uses the parameterless constructor and
 * then sets the properties. Code in the same assembly builds it from a GlogUsageInfo, converting
 * the duration to hours. ToString lists every field, one per line.
 */
using System;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    public class LastOperation
    {
        [JsonConstructor]
        public LastOperation()
        {
        }

        /// <summary>
        /// Copies each value unchanged except the duration, which goes from seconds to hours.
        /// </summary>
        internal LastOperation(GlogUsageInfo glogUsageInfo)
        {
            this.start = glogUsageInfo.StartTime;
            this.stop = glogUsageInfo.StopTime;
            // Rounds to two decimals, e.g. 5400 s gives 1.5 and 4000 s gives 1.11. Math.Round's
            // default mode rounds exact midpoints to even.
            this.duration = Math.Round(glogUsageInfo.DurationInSeconds / 3600.0, 2);
            this.rpmCurrent = glogUsageInfo.RpmCurrent;
            this.rpmAverage = glogUsageInfo.RpmAverage;
            this.rpmPeak = glogUsageInfo.RpmPeak;
            this.rpmPeakTime = glogUsageInfo.RpmPeakTime;
            this.temperatureCurrent = glogUsageInfo.TemperatureCurrent;
            this.temperatureAverage = glogUsageInfo.TemperatureAverage;
            this.temperaturePeak = glogUsageInfo.TemperaturePeak;
            this.temperaturePeakTime = glogUsageInfo.TemperaturePeakTime;
            this.humidityCurrent = glogUsageInfo.HumidityCurrent;
            this.humidityAverage = glogUsageInfo.HumidityAverage;
            this.humidityPeak = glogUsageInfo.HumidityPeak;
            this.humidityPeakTime = glogUsageInfo.HumidityPeakTime;
        }

        public override string ToString()
        {
            // Numbers use the current culture's N formats, so separators vary. Every line, the
            // last included, ends with a comma and a newline.
            return
                string.Format("start: {0},\n", this.start) +
                string.Format("stop: {0},\n", this.stop) +
                string.Format("duration: {0:N2} h,\n", this.duration) +
                string.Format("rpmCurrent: {0} rpm,\n", this.rpmCurrent) +
                string.Format("rpmAverage: {0} rpm,\n", this.rpmAverage) +
                string.Format("rpmPeak: {0} rpm @ {1},\n", this.rpmPeak, this.rpmPeakTime) +
                string.Format("temperatureCurrent: {0:N1} °C,\n", this.temperatureCurrent) +
                string.Format("temperatureAverage: {0:N1} °C,\n", this.temperatureAverage) +
                string.Format("temperaturePeak: {0:N1} °C @ {1},\n", this.temperaturePeak, this.temperaturePeakTime) +
                string.Format("humidityCurrent: {0:N1} %,\n", this.humidityCurrent) +
                string.Format("humidityAverage: {0:N1} %,\n", this.humidityAverage) +
                string.Format("humidityPeak: {0:N1} % @ {1},\n", this.humidityPeak, this.humidityPeakTime)
                ;
        }

        public DateTime start { get; set; }
        public DateTime stop { get; set; }
        /// <summary>
        /// In hours when set by the internal constructor; values from JSON are taken as given.
        /// </summary>
        public double duration { get; set; }
        public Int32 rpmCurrent { get; set; }
        public Int32 rpmAverage { get; set; }
        public UInt32 rpmPeak { get; set; }
        public DateTime rpmPeakTime { get; set; }
        public double temperatureCurrent { get; set; }
        public double temperatureAverage { get; set; }
        public double temperaturePeak { get; set; }
        public DateTime temperaturePeakTime { get; set; }
        public double humidityCurrent { get; set; }
        public double humidityAverage { get; set; }
        public double humidityPeak { get; set; }
        public DateTime humidityPeakTime { get; set; }
    }
}
