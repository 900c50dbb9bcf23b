/*
 * Treats the tamper duration as a settings word when its bits 4 to 7 equal 0xD, and reads a
 * shock-limit flag and two PIN strings from it. Every getter first calls HasNewFeatures, so a null
 * config or an unmarked duration never reaches the .Value read.
 */
using DataModel.Enums;
using DataModel.Extension;

namespace DataModel.Json
{
    public static class ConfigTamperExtension
    {
        public static bool HasNewFeatures(this ConfigTamper j05Tamper)
        {
            // A null config lifts to null, which never equals 0xD0. For example, 0xD3 passes and
            // 0xC3 fails.
            return (j05Tamper?.duration & 0xF0) == 0xD0;
        }

        public static bool LimitShockValuesTo16(this ConfigTamper j05Tamper)
        {
            if (!j05Tamper.HasNewFeatures())
                return true;

            // The whole duration is cast, marker bits included, before the flag is tested.
            var settingsFlags = (SettingsFlags) j05Tamper.duration.Value;

            return !settingsFlags.HasFlag(SettingsFlags.NoShockValuesLimit);
        }
        public static string DisplayPin(this ConfigTamper j05Tamper)
        {
            if (!j05Tamper.HasNewFeatures())
                return string.Empty;

            var settingsFlags = (SettingsFlags)j05Tamper.duration.Value;

            if (!settingsFlags.HasFlag(SettingsFlags.DisplayPin))
                return string.Empty;

            // Each PIN getter needs both the marker and its own flag, otherwise it returns an
            // empty string.
            return j05Tamper.thresholdLight.ToPinStringValue();
        }
        public static string StopPin(this ConfigTamper j05Tamper)
        {
            if (!j05Tamper.HasNewFeatures())
                return string.Empty;

            var settingsFlags = (SettingsFlags)j05Tamper.duration.Value;

            if (!settingsFlags.HasFlag(SettingsFlags.StopPin))
                return string.Empty;

            return j05Tamper.thresholdDark.ToPinStringValue();
        }
    }
}
