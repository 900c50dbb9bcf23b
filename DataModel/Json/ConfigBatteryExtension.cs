/*
 * Battery accessor that tolerates a null config: a missing config yields null instead of throwing.
 */
namespace DataModel.Json
{
    public static class ConfigBatteryExtension
    {
        public static double? UsedCapacity(this ConfigBattery j04Battery) { return j04Battery?.usedCapacity; }
    }
}
