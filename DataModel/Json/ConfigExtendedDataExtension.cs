/*
 * Exposes extended config values with fixed fallbacks for a missing object or missing value: speed
 * limit 6000, gear ratio 1.0, maintenance interval 6000 with warnings at 5500 and 6000, and
 * hysteresis 0.5 and 4.1.
 */
namespace DataModel.Json
{
    public static class ConfigExtendedDataExtension
    {
        /// <summary>
        /// The comparison with true makes a null flag read as inactive.
        /// </summary>
        public static bool BleCommunicationIsActive(this ConfigExtendedData j06ExtendedData) { return j06ExtendedData != null && j06ExtendedData.BleCommunicationIsActive == true; }
        public static int RotationalSpeedRangeUpper(this ConfigExtendedData j06ExtendedData) { return j06ExtendedData?.RotationalSpeedRangeUpper ?? 6000; }
        public static double GearRatio(this ConfigExtendedData j06ExtendedData) { return j06ExtendedData?.GearRatio ?? 1.0; }
        public static int MaintenanceInterval(this ConfigExtendedData j06ExtendedData) { return j06ExtendedData?.MaintenanceInterval ?? 6000; }
        public static int MaintenanceEarlyWarningLevel(this ConfigExtendedData j06ExtendedData) { return j06ExtendedData?.MaintenanceEarlyWarningLevel ?? 5500;}
        public static int MaintenanceWarningLevel(this ConfigExtendedData j06ExtendedData) { return j06ExtendedData?.MaintenanceWarningLevel ?? 6000; }
        public static double TemperatureHysteresis(this ConfigExtendedData j06ExtendedData) { return j06ExtendedData?.TemperatureHysteresis ?? 0.5; }
        public static double HumidityHysteresis(this ConfigExtendedData j06ExtendedData) { return j06ExtendedData?.HumidityHysteresis ?? 4.1; }
    }
}
