/*
 * Holds tamper settings in which the light and dark thresholds are always serialized, while the
 * current value, interval, duration and write mask may be null. The value constructor derives
 * these from a shock-limit choice and two PIN strings. The other constructors copy a GlogTamper or
 * the Raw member of an IConfigTamperExt.
 */
using DataModel.Enums;
using DataModel.Extension;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    public class ConfigTamper
    {
        [JsonConstructor]
        public ConfigTamper() { }

        /// <summary>
        /// Builds a set of settings flags and converts both PINs through ToPinIntegerValue. It
        /// stores the flags as an sbyte in duration, sets interval to 0 and sets all four write
        /// flags.
        /// </summary>
        internal ConfigTamper(bool limitShockValueTo16, string displayPin, string stopPin)
        {
            // The three Required flags are always present. NoShockValuesLimit is added when
            // limitShockValueTo16 is false, and each PIN flag is added only when its string is
            // neither null nor empty.
            var tamperFlags = SettingsFlags.Required1 | SettingsFlags.Required2 | SettingsFlags.Required3;
            if (!limitShockValueTo16) tamperFlags |= SettingsFlags.NoShockValuesLimit;
            if (!string.IsNullOrEmpty(displayPin)) tamperFlags |= SettingsFlags.DisplayPin;
            if (!string.IsNullOrEmpty(stopPin)) tamperFlags |= SettingsFlags.StopPin;

            thresholdLight = displayPin.ToPinIntegerValue();
            thresholdDark = stopPin.ToPinIntegerValue();
            interval = 0;
            duration = (sbyte)tamperFlags;
            writeMask = TamperWriteFlags.Interval | TamperWriteFlags.Duration | TamperWriteFlags.ThresholdDark | TamperWriteFlags.ThresholdLight;
        }

        internal ConfigTamper(GlogTamper glogTamper)
        {
            currentValue = glogTamper.CurrentValue;
            duration = glogTamper.Duration;
            interval = glogTamper.Interval;
            thresholdDark = glogTamper.ThresholdDark;
            thresholdLight = glogTamper.ThresholdLight;
            writeMask = glogTamper.WriteMask;
        }

        public ConfigTamper(IConfigTamperExt configTamperExt)
        {
            currentValue = configTamperExt.Raw.currentValue;
            duration = configTamperExt.Raw.duration;
            interval = configTamperExt.Raw.interval;
            thresholdDark = configTamperExt.Raw.thresholdDark;
            thresholdLight = configTamperExt.Raw.thresholdLight;
            writeMask = configTamperExt.WriteMask;
        }

        /// <summary>
        /// Thresholds print both in decimal and as four-digit hex; for example, 300 appears as "300
        /// 0x012C".
        /// </summary>
        public override string ToString()
        {
            return (!currentValue.HasValue ? "" : $"  currentValue: {currentValue}\n") +
                $"  thresholdDark: {thresholdDark} 0x{thresholdDark:X4}\n" +
                $"  thresholdLight: {thresholdLight} 0x{thresholdLight:X4}\n" +
                (!interval.HasValue ? "" : $"  interval: {interval}\n") +
                (!duration.HasValue ? "" : $"  duration: {duration}\n") +
                (!writeMask.HasValue ? "" : $"  writeMask: {writeMask}\n");
        }

        public int? currentValue { get; set; }
        public int thresholdLight { get; set; }
        public int thresholdDark { get; set; }
        public int? interval { get; set; }
        public sbyte? duration { get; set; }
        public TamperWriteFlags? writeMask { get; set; }
    }
}
