/*
 * Declares a sensor reading as a whole: its type, magic number and signature state, and one
 * IConfigExt wrapper per configuration section. It also holds the log lists, split by event kind,
 * together with the counts and Has flags over them. Its methods change the reading in place:
 * adding locations or environmental conditions, refreshing the various info and the log summary,
 * and merging another reading. The three hash-related methods take an IMd5Algorithm as an
 * argument.
 */
using System;
using System.Collections.Generic;
using DataModel.Interfaces;

namespace DataModel.Json
{
    /// <summary>
    /// The public surface of SensorData.
    /// </summary>
    public interface ISensorData
    {
        SensorType SensorType { get; }
        string MagicNumber { get; }
        bool IsSigned { get; }
        VariousInfo Various { get; }
        LogSummary LogSummary { get; }
        IConfigInfoExt Info { get; }
        IConfigShockExt Shock { get; }
        IConfigTemperatureExt Temperature { get; }
        IConfigClimateExt Climate { get; }
        IConfigBatteryExt Battery { get; }
        IConfigTamperExt Tamper { get; }
        IConfigExtendedDataExt ExtendedData { get; }
        ILogFileInfoExt LogFileInfo { get; }
        bool HasLogFileInfo { get; }
        bool IsInDeliveryCondition { get; }
        bool IsBatteryDown { get; }
        bool SupportsWriteBleFeature { get; }
        bool SupportsEN60721Classification { get; }
        IList<LogLocation> Locations { get; }
        int LocationsCount { get; }
        /// <summary>
        /// The combined shock-and-alive list sits beside separate shock and alive lists, and each
        /// list has its own count.
        /// </summary>
        IList<LogShockEvent> LogfileShockAndAlive { get; }
        IList<LogShockEvent> LogfileShock { get; }
        IList<LogShockEvent> LogfileAlive { get; }
        IList<LogTemperatureEvent> LogfileTemperature { get; }
        IList<LogBatteryEvent> LogfileBattery { get; }
        IList<LogTamperEvent> LogfileTamper { get; }
        IList<LogEnvironmentalCondition> LogfileEnvironmentalCondition { get; }
        IList<LogShockEventDetails> ShockEventDetails { get; }
        bool HasAliveEvents { get; }
        int AliveEventsCount { get; }
        bool HasShockEvents { get; }
        int ShockEventsCount { get; }
        int BatteryEventsCount { get; }
        int TamperEventsCount { get; }
        bool HasShockDetails { get; }
        int ShockDetailsCount { get; }
        bool HasEnvironmentalConditions { get; }
        int EnvironmentalConditionsCount { get; }
        bool HasTemperatureEvents { get; }
        int TemperatureEventsCount { get; }
        bool HasHumidityEvents { get; }
        int HumidityEventsCount { get; }
        bool HasValidData { get; }
        int ShockAndAliveEventsCount { get; }
        bool HasAnyShocks { get; }
        bool HasAnyEvents { get; }
        bool HasNoEvents { get; }

        void AddLocation(LogLocation location);
        /// <summary>
        /// isUploaded is nullable, so a caller can update the other info without stating an upload
        /// state.
        /// </summary>
        void UpdateVariousInfo(bool hasNewEvents, bool? isUploaded, GeoLocation geoLocation, byte[] payload);
        void SetCurrentTimeIfNecessary();
        LogSummary UpdateLogSummary();
        void HandleBelmetecGlog2SpecificSetting(Guid newGuid);
        bool ConfigurationEquals(ISensorData other);
        /// <summary>
        /// The parameter is the reading already held, so the merge goes from that one into this
        /// instance.
        /// </summary>
        void Merge(ISensorData existingSensorData);
        void AddLogfileEnvironmentalCondition(IEnumerable<LogEnvironmentalCondition> logEnvironmentalConditionEvents);
        /// <summary>
        /// The QR code string and the signature both depend on the hashing implementation passed
        /// in; one reading can be hashed by different algorithms.
        /// </summary>
        string GetConfigurationQrCodeString(IMd5Algorithm md5Algorithm);
        void UpdateSignature(IMd5Algorithm md5HashAlgorithm);
        bool IsSignatureOkay(IMd5Algorithm md5HashAlgorithm);
    }
}
