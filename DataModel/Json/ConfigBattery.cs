/*
 * Holds battery configuration as nullable values for JSON. Newtonsoft.Json fills it through the
 * parameterless constructor, and the other two constructors copy the same seven values from a
 * GlogBattery or an IConfigBatteryExt. Any of the values may stay null, and ToString prints only
 * those that are set.
 */
using DataModel.Enums;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
  public class ConfigBattery
  {
    /// <summary>
    /// Marked for Newtonsoft.Json so deserialization starts from this empty instance and then sets
    /// the properties by name.
    /// </summary>
    [JsonConstructor]
    public ConfigBattery() { }

    internal ConfigBattery(GlogBattery glogBattery)
    {
      currentValue = glogBattery.CurrentValue;
      duration = glogBattery.Duration;
      interval = glogBattery.Interval;
      thresholdEmpty = glogBattery.ThresholdEmpty;
      thresholdLow = glogBattery.ThresholdLow;
      usedCapacity = glogBattery.UsedCapacity;
      writeMask = glogBattery.WriteMask;
    }

    public ConfigBattery(IConfigBatteryExt configBatteryExt)
    {
      // Five values come from the Raw object, while usedCapacity and writeMask are read from the
      // interface itself.
      currentValue = configBatteryExt.Raw.currentValue;
      duration = configBatteryExt.Raw.duration;
      interval = configBatteryExt.Raw.interval;
      thresholdEmpty = configBatteryExt.Raw.thresholdEmpty;
      thresholdLow = configBatteryExt.Raw.thresholdLow;
      usedCapacity = configBatteryExt.UsedCapacity;
      writeMask = configBatteryExt.WriteMask;
    }

    public override string ToString()
    {
      // Each set value adds a two-space indented line ending in a newline; if every value is null
      // the result is an empty string.
      string composition = string.Empty;

      if (currentValue.HasValue) composition += $"  currentValue: {currentValue}\n";
      if (thresholdEmpty.HasValue) composition += $"  thresholdEmpty: {thresholdEmpty}\n";
      if (thresholdLow.HasValue) composition += $"  thresholdLow: {thresholdLow}\n";
      if (interval.HasValue) composition += $"  interval: {interval}\n";
      if (duration.HasValue) composition += $"  duration: {duration}\n";
      if (usedCapacity.HasValue) composition += $"  usedCapacity: {usedCapacity}\n";
      if (writeMask.HasValue) composition += $"  writeMask: {writeMask}\n";

      return composition;
    }

    public double? currentValue { get; set; }
    public double? thresholdLow { get; set; }
    public double? thresholdEmpty { get; set; }
    public int? interval { get; set; }
    public int? duration { get; set; }
    public double? usedCapacity { get; set; }
    public BatteryWriteFlags? writeMask { get; set; }
  }
}
