/*
 * Wraps a sensor's ISensorData, either read from an NDEF record payload by GlogReader or passed in
 * directly, and exposes it as ISensorDataModel. Counts and Has flags forward live to the raw data,
 * while settable properties hold configuration and logfile values alongside it. Construction
 * passes the raw data to GetSensorConfiguration and then to GetSensorLogfile. Changes go back into
 * the raw data through AddLocation, SetUsageData and UpdateSignature, and NdefPayloadBytes and
 * JsonString produce the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using DataModel.Enums;
using DataModel.Glog;
using DataModel.Json;

using Logging;


namespace EldaDor.Models;


public class GlogSensorModel : ISensorDataModel, IStartStopTimestamp
{
    /// <summary>
    /// Every forwarding member reads this field. The payload constructor leaves it null when
    /// GlogReader returns no data, and then skips SetConfigurationProperties.
    /// </summary>
    private readonly ISensorData _rawData;

    public ISensorData SensorData => _rawData;

    public SensorType SensorType => _rawData.SensorType;

    public bool IsInDeliveryCondition => _rawData.IsInDeliveryCondition;

    public string ShipmentText { get; set; }

    public string CustomerText { get; set; }

    public int ActivityDuration { get; set; }

    public string SensorId { get; set; }

    public string ProfileName { get; set; }

    public Guid SystemGuid { get; set; }

    public string GuidD { get; set; }

    public DateTime Timestamp { get; set; }

    public DateTime ForcedStartTimestamp { get; set; }

    public DateTime ForcedStopTimestamp { get; set; }

    public double ShockThreshold { get; set; }

    public double ShockDuration { get; set; }

    public int ShockDatarate { get; set; }

    public bool IsShockActive { get; set; }

    public EN60721Class EN60721Classification { get; set; }

    public bool PowerDown { get; set; }

    public string CloudCustomerId { get; set; }

    public bool TemperatureActive { get; set; }

    public int TemperatureRangeLower { get; set; }

    public int TemperatureRangeUpper { get; set; }

    public bool HumidityActive { get; set; }

    public int HumidityRangeUpper { get; set; }

    public int ClimateLoggingInterval { get; set; }

    public BatteryCapacity Battery { get; set; }

    public double? UsedCapacity { get; set; }

    public bool HasNewFeatures { get; set; }

    public bool BleCommunicationIsActive { get; set; }

    public DateTime StartTimestamp { get; set; }

    public DateTime StopTimestamp { get; set; }

    public IReadOnlyList<LogShockEvent> LogfileShockAndAliveEvents { get; set; }

    public bool HasShockEvents => _rawData.HasShockEvents;

    public bool HasAliveEvents => _rawData.HasAliveEvents;

    public int LogfileShockAndAliveEventsCount => _rawData.ShockAndAliveEventsCount;

    public int LogfileShockEventsCount => _rawData.ShockEventsCount;

    public IReadOnlyList<ShockEventDetails> ShockEventDetailsList { get; set; }

    public int ShockEventDetailsCount => _rawData.ShockDetailsCount;

    public bool HasShockEventDetails => _rawData.HasShockDetails;

    public IReadOnlyList<LogTemperatureEvent> LogfileTemperatureEvents { get; set; }

    public IReadOnlyList<LogEnvironmentalCondition> LogfileEnvironmentalConditions { get; set; }

    public bool HasEnvironmentalConditions => _rawData.HasEnvironmentalConditions;

    public bool HasTemperatureEvents => _rawData.HasTemperatureEvents;

    public bool HasHumidityEvents => _rawData.HasHumidityEvents;

    public int LogfileEnvironmentalConditionsCount => _rawData.EnvironmentalConditionsCount;

    public int LogfileTemperatureEventsCount => _rawData.TemperatureEventsCount;

    public int LogfileHumidityEventsCount => _rawData.HumidityEventsCount;

    public IReadOnlyList<LogBatteryEvent> LogfileBatteryEvents { get; set; }

    public IReadOnlyList<LogTamperEvent> LogfileTamperEvents { get; set; }

    public bool HasEN60721Classification { get; set; }

    public int CountEN60721ClassExceeded { get; set; }

    public bool EN60721ClassExceeded { get; set; }

    public ActivityStates ActivityState { get; set; }


    /// <summary>
    /// These are lazy filters over LogfileShockAndAliveEvents by event type, and they read that
    /// list each time they are enumerated.
    /// </summary>
    internal IEnumerable<LogShockEvent> LogfileShock => LogfileShockAndAliveEvents.Where(item => item.type == EventType.Motion);

    internal IEnumerable<LogShockEvent> LogfileAlive => LogfileShockAndAliveEvents.Where(item => item.type == EventType.Alive);

    /// <summary>
    /// Initializers run before any constructor body, so these defaults are in place when
    /// SetConfigurationProperties reads them for its log text. An empty PIN is logged as no PIN in
    /// use.
    /// </summary>
    public bool LimitShockValuesTo16 { get; set; } = true;

    public string DisplayPin { get; set; } = string.Empty;

    public string StopPin { get; set; } = string.Empty;


    internal GlogSensorModel(ISensorData sensorData)
    {
        _rawData = sensorData;

        SetConfigurationProperties();
    }

    /// <summary>
    /// Maps the record type string to a SensorType and continues in the payload constructor with
    /// configurationOnly left false.
    /// </summary>
    internal GlogSensorModel(string recordType, byte[] ndefRecordPayload)
        : this(SensorTypes.GetSensorTypeFromRecordTypeString(recordType), ndefRecordPayload)
    {
    }

    internal GlogSensorModel(SensorType sensorType, byte[] ndefRecordPayload, bool configurationOnly = false)
    {
        // The reader is built for this one payload, and configurationOnly is passed on to
        // GetSensorData.
        var glogReader = new GlogReader(ndefRecordPayload, sensorType);

        _rawData = glogReader.GetSensorData(sensorType, configurationOnly);

        if (_rawData == null)
            return;

        SetConfigurationProperties();
    }


    private void SetConfigurationProperties()
    {
        // Order matters: the configuration step runs before the feature log reads
        // LimitShockValuesTo16, DisplayPin and StopPin, and the logfile step comes last.
        this.GetSensorConfiguration(_rawData);

        if (_rawData.Tamper.HasNewFeatures)
        {
            string info = LimitShockValuesTo16 ? " -> Shock values are shown up to ±16g - " : " -> Shock values are shown up to ±24g - ";
            info += string.IsNullOrEmpty(DisplayPin) ? "Events are always displayed - " : "Events are only displayed with the correct PIN - ";
            info += string.IsNullOrEmpty(StopPin) ? "It is NOT allowed to stop the sensor." : "It is possible to stop the sensor with the correct PIN.";

            this.LogInfo("GlogSensorModel() " + info);
        }

        this.GetSensorLogfile(_rawData);
    }

    internal void AddLocation(GeoLocationData? location)
    {
        if (location is null)
            return;

        // The fix is stamped with the model's Timestamp, not the time of the call, so Timestamp
        // should be set before this is called.
        var logLocation = new LogLocation
        {
            timeStamp = Timestamp,
            latitude = location.Latitude,
            longitude = location.Longitude,
            accuracy = location.Accuracy,
            altitude = location.Altitude,
        };

        _rawData.AddLocation(logLocation);
    }

    internal void UpdateSignature(DataModel.Interfaces.IMd5Algorithm md5Algorithm)
    {
        _rawData.UpdateSignature(md5Algorithm);
    }

    /// <summary>
    /// Writes straight into the raw data's Info, not into this model's SensorId or CustomerText
    /// properties.
    /// </summary>
    public void SetUsageData(string sensorId, string customerText)
    {
        _rawData.Info.SetUsageData(sensorId, customerText);
    }


    public bool IsBatteryDown => this._rawData.IsBatteryDown;


    /// <summary>
    /// Computed from the raw data on each access, so it comes after any earlier AddLocation,
    /// SetUsageData or UpdateSignature calls.
    /// </summary>
    internal byte[] NdefPayloadBytes => _rawData.GetAllPayloadBytes(true);

    internal string JsonString => _rawData.CleanupAndSerialize(true, true);

    /// <summary>
    /// These feature checks derive from SensorType alone, except SupportsWriteBleFeature, which
    /// asks the raw data.
    /// </summary>
    internal bool SupportsClimateFeature => SensorTypes.SupportsClimateFeature(SensorType);

    internal bool HasExtendedConfigData => SensorTypes.HasExtendedConfigData(SensorType);

    internal bool SupportsWriteBleFeature => _rawData.SupportsWriteBleFeature;
}
