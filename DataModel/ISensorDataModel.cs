/*
 * Declares a flat, settable model of one sensor: its texts, identifiers, timestamps, shock,
 * climate and battery settings, PINs, activity state, the log event lists and the EN60721
 * classification results. IStartStopTimestamp exposes only the four start and stop timestamps,
 * read-only. ISensorDataModel declares the same four names but does not inherit
 * IStartStopTimestamp.
 */
namespace DataModel
{
  using System;
  using System.Collections.Generic;
  using Enums;
  using Json;

  /// <summary>
  /// The model that SensorDataModelExtension fills from an ISensorData.
  /// </summary>
  public interface ISensorDataModel
  {
    string ShipmentText { get; set; }
    string CustomerText { get; set; }
    int ActivityDuration { get; set; }
    string SensorId { get; set; }
    string ProfileName { get; set; }
    Guid SystemGuid { get; set; }
    string GuidD { get; set; }
    DateTime Timestamp { get; set; }
    DateTime ForcedStartTimestamp { get; set; }
    DateTime ForcedStopTimestamp { get; set; }
    double ShockThreshold { get; set; }
    double ShockDuration { get; set; }
    int ShockDatarate { get; set; }
    bool IsShockActive { get; set; }
    EN60721Class EN60721Classification { get; set; }
    /// <summary>
    /// Kept next to EN60721Classification as a separate flag, so reading the class alone does not
    /// show whether one is set.
    /// </summary>
    bool HasEN60721Classification { get; set; }
    bool PowerDown { get; set; }
    string CloudCustomerId { get; set; }
    bool TemperatureActive { get; set; }
    int TemperatureRangeLower { get; set; }
    int TemperatureRangeUpper { get; set; }
    bool HumidityActive { get; set; }
    int HumidityRangeUpper { get; set; }
    int ClimateLoggingInterval { get; set; }
    BatteryCapacity Battery { get; set; }
    /// <summary>
    /// Nullable, unlike the other numeric settings, so "no value" stays distinct from 0.
    /// </summary>
    double? UsedCapacity { get; set; }
    bool HasNewFeatures { get; set; }
    bool LimitShockValuesTo16 { get; set; }
    string DisplayPin { get; set; }
    string StopPin { get; set; }
    bool BleCommunicationIsActive { get; set; }
    DateTime StartTimestamp { get; set; }
    DateTime StopTimestamp { get; set; }
    ActivityStates ActivityState { get; set; }
    /// <summary>
    /// The log lists are read-only lists, but the properties themselves can be replaced through
    /// their setters.
    /// </summary>
    IReadOnlyList<LogShockEvent> LogfileShockAndAliveEvents { get; set; }
    IReadOnlyList<ShockEventDetails> ShockEventDetailsList { get; set; }
    IReadOnlyList<LogTemperatureEvent> LogfileTemperatureEvents { get; set; }
    IReadOnlyList<LogBatteryEvent> LogfileBatteryEvents { get; set; }
    IReadOnlyList<LogTamperEvent> LogfileTamperEvents { get; set; }
    IReadOnlyList<LogEnvironmentalCondition> LogfileEnvironmentalConditions { get; set; }
    int CountEN60721ClassExceeded { get; set; }
    bool EN60721ClassExceeded { get; set; }
  }

  /// <summary>
  /// Any type with these four read-only timestamps can implement this, without the rest of the
  /// sensor model.
  /// </summary>
  public interface IStartStopTimestamp
  {
    DateTime StartTimestamp { get; }
    DateTime StopTimestamp { get; }
    DateTime ForcedStartTimestamp { get; }
    DateTime ForcedStopTimestamp { get; }
  }
}
