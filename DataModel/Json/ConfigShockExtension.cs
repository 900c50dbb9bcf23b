/*
 * Reads shock settings with defaults for a null config or zero values. It also extracts one
 * character from the tilt interval when the fall duration equals a Globals constant.
 */
namespace DataModel.Json
{
    public static class ConfigShockExtension
    {
        public static int Datarate(this ConfigShock j02Shock)
        {
            if (j02Shock == null) return 100;
            // Zero counts as unset, so both null and 0 give 100.
            return j02Shock.datarate == 0 ? 100 : j02Shock.datarate;
        }

        public static int Duration(this ConfigShock j02Shock)
        {
            if (j02Shock == null) return 40;
            // Null or zero gives 40; other values are truncated, e.g. 42.9 becomes 42.
            return j02Shock.duration == 0.0 ? 40 : (int) j02Shock.duration;
        }

        public static bool PowerDown(this ConfigShock j02Shock)
        {
            return j02Shock != null && (j02Shock.powerdown ?? false);
        }

        public static double Threshold(this ConfigShock j02Shock) { return j02Shock?.threshold ?? 0.0; }

        public static char CloudCustomerId(this ConfigShock j02Shock)
        {
            if (j02Shock?.tiltInterval != null && j02Shock.fallDuration != null && j02Shock.fallDuration == Globals.ShockFallDurationToUseTiltIntervalAsCloudSetting)
                return (char) (j02Shock.tiltInterval & 0x7F);
            return '\0';
        }

        public static bool OrientationDetectionActive(this ConfigShock j02Shock) { return false; }
    }
}
