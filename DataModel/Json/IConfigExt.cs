/*
 * Declares read-side wrappers: one for each configuration section of a sensor record, and one for
 * the log-file summary. Each exposes Raw, an IsValid flag and values read from that record. Six of
 * the eight wrappers offer ConfigurationEquals against another wrapper of the same kind. Every
 * section wrapper has a nullable WriteMask whose flags type belongs to its section; the log-file
 * wrapper has none. Only the info and temperature wrappers declare methods that change state.
 */
using System;
using System.Collections.Generic;
using DataModel.Enums;

namespace DataModel.Json
{
    /// <summary>
    /// The members of the JsonFactory wrappers; Raw is the record each one wraps (null when missing).
    /// </summary>
    public interface IConfigInfoExt
    {
        ConfigInfo Raw { get; }
        bool IsValid { get; }
        /// <summary>
        /// Takes another info wrapper rather than a raw record, so comparisons stay between
        /// wrappers of the same kind.
        /// </summary>
        bool ConfigurationEquals(IConfigInfoExt other);
        string ShipmentText { get; }
        string CustomerText { get; }
        string ProfileName { get; }
        string SensorId { get; }
        int ActivityDuration { get; }
        Guid SystemGuid { get; }
        string SystemGuidN { get; }
        string SystemGuidD { get; }
        DateTime Timestamp { get; }
        void UpdateCurrentTimestamp();
        /// <summary>
        /// Sets the sensor id and customer text together in one call, next to
        /// UpdateCurrentTimestamp, which changes the record's time.
        /// </summary>
        void SetUsageData(string sensorId, string customerText);
        DateTime ForcedStartTimestamp { get; }
        DateTime ForcedStopTimestamp { get; }
        /// <summary>
        /// Nullable, so having no mask at all is kept apart from a mask with no flags set.
        /// </summary>
        InfoWriteFlags? WriteMask { get; set; }
        int? FirmwareRelease { get; set; }
        bool SupportsWriteBleFeature { get; }
        bool SupportsEN60721Classification { get; }
        int? RtcOffsetCalibration { get; set; }
    }

    public interface IConfigShockExt
    {
        ConfigShock Raw { get; }
        bool IsValid { get; }
        bool ConfigurationEquals(IConfigShockExt other);
        int Datarate { get; }
        double Duration { get; }
        bool IsShockActive { get; }
        EN60721Class EN60721Classification { get; }
        bool PowerDown { get; }
        double Threshold { get; }
        string CloudCustomerId { get; }
        ShockWriteFlags? WriteMask { get; set; }
    }

    public interface IConfigTemperatureExt
    {
        ConfigTemperature Raw { get; }
        bool IsValid { get; }
        bool ConfigurationEquals(IConfigTemperatureExt other);
        int ThresholdLower { get; }
        int ThresholdUpper { get; }
        bool TemperatureActive { get; }
        TemperatureWriteFlags? WriteMask { get; set; }
        void SetIntervalIfNecessary();
    }

    public interface IConfigClimateExt
    {
        ConfigClimate Raw { get; }
        bool IsValid { get; }
        bool ConfigurationEquals(IConfigClimateExt other);
        bool TemperatureActive { get; }
        int TemperatureRangeLower { get; }
        int TemperatureRangeUpper { get; }
        bool HumidityActive { get; }
        int HumidityRangeUpper { get; }
        int LoggingInterval { get; }
        /// <summary>
        /// The climate event queries take the environmental-condition log as an argument, so the
        /// caller decides which entries are counted.
        /// </summary>
        bool HasTemperatureEvents(IEnumerable<LogEnvironmentalCondition> logEnvironmentalCondition);
        int TemperatureEventsCount(IEnumerable<LogEnvironmentalCondition> logEnvironmentalCondition);
        bool HasHumidityEvents(IEnumerable<LogEnvironmentalCondition> logEnvironmentalCondition);
        int HumidityEventsCount(IEnumerable<LogEnvironmentalCondition> logEnvironmentalCondition);
        ClimateWriteFlags? WriteMask { get; set; }
    }

    public interface IConfigBatteryExt
    {
        ConfigBattery Raw { get; }
        bool IsValid { get; }
        bool IsBatteryDown { get; }
        double? CurrentValue { get; }
        /// <summary>
        /// ITextBuilder.BatteryStatus takes a value of this same nullable type.
        /// </summary>
        double? UsedCapacity { get; }
        BatteryWriteFlags? WriteMask { get; set; }
    }

    public interface IConfigTamperExt
    {
        ConfigTamper Raw { get; }
        bool IsValid { get; }
        bool ConfigurationEquals(IConfigTamperExt other);
        bool HasNewFeatures { get; }
        /// <summary>
        /// ShockConverter.GetVisibleShockValue takes a flag of this name; when it is true, a shown
        /// value is clamped to ±16 g.
        /// </summary>
        bool LimitShockValuesTo16 { get; }
        string DisplayPin { get; }
        string StopPin { get; }
        TamperWriteFlags? WriteMask { get; set; }
    }

    public interface IConfigExtendedDataExt
    {
        ConfigExtendedData Raw { get; }
        bool IsValid { get; }
        bool ConfigurationEquals(IConfigExtendedDataExt other);
        bool IsClean { get; }
        bool BleCommunicationIsActive { get; }
        double TemperatureHysteresis { get; }
        double HumidityHysteresis { get; }
        OperationalDataWriteFlags? WriteMask { get; set; }
    }

    public interface ILogFileInfoExt
    {
        LogFileInfo Raw { get; }
        bool IsValid { get; }
        DateTime StartTimestamp { get; }
        DateTime StopTimestamp { get; }
        int Count { get; }
    }
}
