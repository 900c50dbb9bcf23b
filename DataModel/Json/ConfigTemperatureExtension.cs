/*
 * Reads temperature thresholds as int, 0 for a missing config. The feature counts as active for a
 * null config or for any interval other than zero.
 */
namespace DataModel.Json
{
    public static class ConfigTemperatureExtension
    {
        public static int ThresholdLower(this ConfigTemperature j03Temperature) { return  (int) (j03Temperature?.thresholdLower ?? 0.0); }
        public static int ThresholdUpper(this ConfigTemperature j03Temperature) { return (int)(j03Temperature?.thresholdUpper ?? 0.0); }
        public static bool TemperatureActive(this ConfigTemperature j03Temperature) { return j03Temperature == null || j03Temperature.interval != 0; }
    }
}
