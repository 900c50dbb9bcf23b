/*
 * Builds one in-memory sensor record from one of three sources: parsed raw JSON, a set of
 * configuration section objects, or a QR code string whose payload is read back into a sensor
 * record. Configuration sections (info, shock, temperature, climate, battery, tamper, extended
 * data) are held as interface objects, while event logs are held as ordered lists. Each log list
 * has a derived flag and count that the Add and Merge helpers recompute whenever the list is
 * replaced. Merge combines this record with a previously stored one: it takes the newer
 * configuration by Info timestamp and unions every log. The signature methods hash the serialized
 * payload, so they must run after all data is in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonExtension;
using DataModel.Enums;
using DataModel.Glog;
using DataModel.Interfaces;

namespace DataModel.Json
{
    internal class SensorData : ISensorData
    {
        /// <summary>
        /// Fills every section from the raw JSON; the config sections go through JsonFactory and
        /// the logs go through the Add helpers, which order them and set their flags and counts.
        /// </summary>
        internal SensorData(RawJson rawJson)
        {
            // A null rawJson leaves every section and log null and every flag false or zero.
            if (rawJson == null) return;
            SensorType = SensorTypes.GetSensorTypeFromJsonString(rawJson.Sensor);
            MagicNumber = rawJson.MagicNumber;
            Various = rawJson.j00Various;
            LogSummary = rawJson.j00LogSummary;
            Info = JsonFactory.GetInfo(rawJson.j01Info);
            Shock = JsonFactory.GetShock(rawJson.j02Shock);
            Temperature = JsonFactory.GetTemperature(rawJson.j03Temperature);
            Climate = JsonFactory.GetClimate(rawJson.j03Climate);
            Battery = JsonFactory.GetBattery(rawJson.j04Battery);
            Tamper = JsonFactory.GetTamper(rawJson.j05Tamper);
            ExtendedData = JsonFactory.GetExtendedData(rawJson.j06ExtendedData);
            LogFileInfo = JsonFactory.GetLogFileInfo(rawJson.j10LogFileInfo);
            AddShockEventDetails(rawJson.j09DetailedShockEvents);
            AddLogfileShockAndAlive(rawJson.j11LogfileShock);
            // Temperature is applied before the environmental conditions, so for a type that
            // supports both features, the climate-derived temperature flag and count set on the
            // later line replace the values set here.
            AddLogfileTemperature(rawJson.j12LogfileTemperature);
            AddLogfileBattery(rawJson.j13LogfileBattery);
            AddLogfileTamper(rawJson.j14LogfileTamper);
            AddLogfileEnvironmentalCondition(rawJson.j16LogfileEnvironmentalCondition);
            AddLocations(rawJson.j20Locations);
        }

        internal SensorData(
            SensorType sensorType,
            IConfigInfoExt configInfo,
            IConfigShockExt configShock,
            IConfigClimateExt configClimate,
            IConfigTemperatureExt configTemperature,
            IConfigBatteryExt configBattery,
            IConfigTamperExt configTamper,
            IConfigExtendedDataExt configExtendedData
        )
        {
            SensorType = sensorType;
            // A missing section is replaced by the factory's result for a null raw section, so
            // Info, Shock and the others are not left null by these constructors; LogFileInfo and
            // the logs are left null here.
            Info = configInfo ?? JsonFactory.GetInfo((ConfigInfo) null);
            Shock = configShock ?? JsonFactory.GetShock((ConfigShock) null);
            Climate = configClimate ?? JsonFactory.GetClimate((ConfigClimate) null);
            Temperature = configTemperature ?? JsonFactory.GetTemperature((ConfigTemperature) null);
            Battery = configBattery ?? JsonFactory.GetBattery((ConfigBattery) null);
            Tamper = configTamper ?? JsonFactory.GetTamper((ConfigTamper) null);
            ExtendedData = configExtendedData ?? JsonFactory.GetExtendedData((ConfigExtendedData) null);
        }

        /// <summary>
        /// Adds the log file info to the section-only constructor; a null value is replaced by the
        /// factory's result for a null raw value, as with the other sections.
        /// </summary>
        internal SensorData(
            SensorType sensorType,
            IConfigInfoExt configInfo,
            IConfigShockExt configShock,
            IConfigClimateExt configClimate,
            IConfigTemperatureExt configTemperature,
            IConfigBatteryExt configBattery,
            IConfigTamperExt configTamper,
            IConfigExtendedDataExt configExtendedData,
            ILogFileInfoExt logFileInfo
        )
            : this(sensorType, configInfo, configShock, configClimate, configTemperature, configBattery, configTamper,
                configExtendedData
            ) => LogFileInfo = logFileInfo ?? JsonFactory.GetLogFileInfo((LogFileInfo) null);

        /// <summary>
        /// Same as the previous constructor, then sorts the shock details and counts them through
        /// AddShockEventDetails; a null sequence leaves the details null.
        /// </summary>
        internal SensorData(
            SensorType sensorType,
            IConfigInfoExt configInfo,
            IConfigShockExt configShock,
            IConfigClimateExt configClimate,
            IConfigTemperatureExt configTemperature,
            IConfigBatteryExt configBattery,
            IConfigTamperExt configTamper,
            IConfigExtendedDataExt configExtendedData,
            ILogFileInfoExt logFileInfo,
            IEnumerable<LogShockEventDetails> shockEventDetails
        )
            : this(sensorType, configInfo, configShock, configClimate, configTemperature, configBattery, configTamper,
                configExtendedData, logFileInfo
            ) =>
            AddShockEventDetails(shockEventDetails);

        /// <summary>
        /// Rebuilds configuration from QR code text: the text is deserialized with the given MD5
        /// helper, the payload bytes are parsed by GlogReader, and the resulting sections are
        /// copied over.
        /// </summary>
        internal SensorData(string qrCodeContent, IMd5Algorithm md5Algorithm)
        {
            QrCodeProfile qrCodeProfile = qrCodeContent.Deserialize(md5Algorithm);
            // Only one sensor type is accepted; any other type from the QR profile throws before
            // any parsing of its payload.
            if (qrCodeProfile.SensorType != SensorType.BelmetecGlog2)
            {
                throw new Exception(string.Format("Sensor type '{0}' not supported", qrCodeProfile.SensorType));
            }

            GlogReader glogReader = new GlogReader(qrCodeProfile.PayloadBytes, qrCodeProfile.SensorType);
            var qrSensorData = glogReader.GetSensorData(qrCodeProfile.SensorType, false);
            if (qrSensorData == null) throw new Exception("No valid sensor configuration data");

            // Only the sensor type, magic number and configuration sections are copied; the logs,
            // counts and LogFileInfo of the parsed record are not taken over.
            SensorType = qrSensorData.SensorType;
            MagicNumber = qrSensorData.MagicNumber;
            Info = qrSensorData.Info;
            Shock = qrSensorData.Shock;
            Temperature = qrSensorData.Temperature;
            Climate = qrSensorData.Climate;
            Battery = qrSensorData.Battery;
            Tamper = qrSensorData.Tamper;
            ExtendedData = qrSensorData.ExtendedData;
        }

        /// <summary>
        /// Appends one location and keeps LocationsCount equal to the list size; a null location is
        /// ignored, and the list is created with capacity 1 on first use.
        /// </summary>
        public void AddLocation(LogLocation location)
        {
            if (location == null) return;
            if (Locations == null) Locations = new List<LogLocation>(1);

            Locations.Add(location);
            LocationsCount = Locations?.Count ?? 0;
        }

        /// <summary>
        /// Replaces Various, or clears it when there are no new events and no upload state to
        /// record.
        /// </summary>
        public void UpdateVariousInfo(bool hasNewEvents, bool? isUploaded, GeoLocation geoLocation, byte[] payload)
        {
            if (hasNewEvents || isUploaded != null)
            {
                // A false hasNewEvents is stored as null rather than false; for example, (false,
                // true, geo, bytes) gives hasNewEvents null and isUploaded true.
                Various = new VariousInfo
                {
                    hasNewEvents = hasNewEvents ? true : default(bool?),
                    isUploaded = isUploaded,
                    GeoLocation = geoLocation,
                    Payload = payload
                };
            }
            else
            {
                Various = null;
            }
        }

        /// <summary>
        /// Refreshes the Info timestamp only when the Time flag is set in the Info write mask;
        /// otherwise Info is not touched.
        /// </summary>
        public void SetCurrentTimeIfNecessary()
        {
            if (!Info.WriteMask.IsFlagSet(InfoWriteFlags.Time)) return;
            Info.UpdateCurrentTimestamp();
        }

        /// <summary>
        /// Builds a summary from the current flags and counts, or returns null when there are no
        /// shock, shock-detail, temperature or humidity events. The summary is returned to the
        /// caller; the LogSummary property keeps its existing value.
        /// </summary>
        public LogSummary UpdateLogSummary()
        {
            if (!HasAnyEvents) return null;

            return new LogSummary
            {
                HasShockEvents = HasShockEvents,
                ShockEventsCount = ShockEventsCount,
                HasShockDetails = HasShockDetails,
                ShockDetailsCount = ShockDetailsCount,
                HasTemperatureEvents = HasTemperatureEvents,
                TemperatureEventsCount = TemperatureEventsCount,
                HasHumidityEvents = HasHumidityEvents,
                HumidityEventsCount = HumidityEventsCount
            };
        }

        internal static void HideInternals()
        {
        }

        public void HandleBelmetecGlog2SpecificSetting(Guid newGuid)
        {
        }

        /// <summary>
        /// Compares only configuration sections. Info, Shock and Tamper are always compared, while
        /// Temperature, Climate and ExtendedData are compared only when this record's SensorType
        /// supports them. Battery and the logs are never part of the comparison.
        /// </summary>
        public bool ConfigurationEquals(ISensorData other)
        {
            if (!Info.ConfigurationEquals(other.Info)) return false;
            if (!Shock.ConfigurationEquals(other.Shock)) return false;
            if (!Tamper.ConfigurationEquals(other.Tamper)) return false;
            if (SensorTypes.SupportsTemperatureFeature(SensorType))
                if (!Temperature.ConfigurationEquals(other.Temperature)) return false;

            if (SensorTypes.SupportsClimateFeature(SensorType))
                if (!Climate.ConfigurationEquals(other.Climate)) return false;

            if (SensorTypes.HasExtendedConfigData(SensorType))
                if (!ExtendedData.ConfigurationEquals(other.ExtendedData)) return false;

            return true;
        }

        /// <summary>
        /// Combines this record with a stored one. The magic number is always taken from the stored
        /// record, the configuration sections are taken from whichever record has the later Info
        /// timestamp, and each log becomes the union of both records' logs.
        /// </summary>
        public void Merge(ISensorData existingSensorData)
        {
            MagicNumber = existingSensorData.MagicNumber;
            // On equal timestamps this record keeps its own configuration; the stored sections are
            // rebuilt from their Raw data through the factory rather than reusing the stored
            // objects.
            if (Info.Timestamp < existingSensorData.Info.Timestamp)
            {
                Info = JsonFactory.GetInfo(existingSensorData.Info.Raw);
                Shock = JsonFactory.GetShock(existingSensorData.Shock.Raw);
                Temperature = JsonFactory.GetTemperature(existingSensorData.Temperature.Raw);
                Climate = JsonFactory.GetClimate(existingSensorData.Climate.Raw);
                Battery = JsonFactory.GetBattery(existingSensorData.Battery.Raw);
                Tamper = JsonFactory.GetTamper(existingSensorData.Tamper.Raw);
                ExtendedData = JsonFactory.GetExtendedData(existingSensorData.ExtendedData.Raw);
                LogFileInfo = JsonFactory.GetLogFileInfo(existingSensorData.LogFileInfo?.Raw);
            }

            MergeShockEventDetails(existingSensorData.ShockEventDetails);
            MergeLogfileShockAndAlive(existingSensorData.LogfileShockAndAlive);
            MergeLogfileTemperature(existingSensorData.LogfileTemperature);
            MergeLogfileBattery(existingSensorData.LogfileBattery);
            MergeLogfileTamper(existingSensorData.LogfileTamper);
            MergeLogfileEnvironmentalCondition(existingSensorData.LogfileEnvironmentalCondition);
            MergeLocations(existingSensorData.Locations);
        }

        /// <summary>
        /// Replaces the shock details with the ordered sequence. Only entries with a timestamp are
        /// counted: for example, 4 details of which 3 have a timestamp give HasShockDetails true
        /// and ShockDetailsCount 3.
        /// </summary>
        private void AddShockEventDetails(IEnumerable<LogShockEventDetails> shockEventDetails)
        {
            if (shockEventDetails == null) return;

            ShockEventDetails = shockEventDetails.Ordered();

            HasShockDetails = ShockEventDetails?.Any(item => item.timeStamp.HasValue) ?? false;
            ShockDetailsCount = ShockEventDetails?.Count(item => item.timeStamp.HasValue) ?? 0;
        }

        /// <summary>
        /// Unions the incoming details with the current ones, or takes the incoming ones alone when
        /// there are none yet. Union drops entries that compare equal under their default equality,
        /// so events present in both records appear only once.
        /// </summary>
        private void MergeShockEventDetails(IEnumerable<LogShockEventDetails> shockEventDetails)
        {
            if (shockEventDetails == null) return;

            ShockEventDetails = ((ShockEventDetails?.Union(shockEventDetails)) ?? shockEventDetails).Ordered();
            ShockEventDetails = ShockEventDetails.Ordered();

            HasShockDetails = ShockEventDetails?.Any(item => item.timeStamp.HasValue) ?? false;
            ShockDetailsCount = ShockEventDetails?.Count(item => item.timeStamp.HasValue) ?? 0;
        }

        /// <summary>
        /// Replaces the combined shock/alive log and then splits it into the separate shock and
        /// alive lists with their counts.
        /// </summary>
        internal void AddLogfileShockAndAlive(IEnumerable<LogShockEvent> logShockAndAliveEvents)
        {
            if (logShockAndAliveEvents == null) return;

            LogfileShockAndAlive = logShockAndAliveEvents.Ordered();

            SplitLogfileShockAndAlive();
        }

        /// <summary>
        /// Unions the stored combined log with the current one, as for the shock details, and then
        /// re-splits it so that the shock and alive lists and counts match the merged log.
        /// </summary>
        private void MergeLogfileShockAndAlive(IEnumerable<LogShockEvent> logfileShockAndAlive)
        {
            if (logfileShockAndAlive == null) return;

            LogfileShockAndAlive = ((LogfileShockAndAlive?.Union(logfileShockAndAlive)) ?? logfileShockAndAlive).Ordered();
            LogfileShockAndAlive = LogfileShockAndAlive.Ordered();

            SplitLogfileShockAndAlive();
        }

        /// <summary>
        /// Filters the combined log by event type into motion and alive lists. For example, 5
        /// entries with 3 Motion, 1 Alive and 1 of another type give ShockEventsCount 3 and
        /// AliveEventsCount 1, so ShockAndAliveEventsCount is 4, not 5. This must run after every
        /// change to LogfileShockAndAlive.
        /// </summary>
        private void SplitLogfileShockAndAlive()
        {
            LogfileShock = LogfileShockAndAlive.Where(item => item.type == EventType.Motion).ToList();
            HasShockEvents = LogfileShock.Any();
            ShockEventsCount = LogfileShock.Count;

            LogfileAlive = LogfileShockAndAlive.Where(item => item.type == EventType.Alive).ToList();
            HasAliveEvents = LogfileAlive.Any();
            AliveEventsCount = LogfileAlive.Count;
        }

        /// <summary>
        /// Ignored for sensor types without the temperature feature, so the temperature log stays
        /// null and its flag and count stay at their defaults.
        /// </summary>
        internal void AddLogfileTemperature(IEnumerable<LogTemperatureEvent> logTemperatureEvents)
        {
            if (!SensorTypes.SupportsTemperatureFeature(SensorType)) return;
            if (logTemperatureEvents == null) return;

            LogfileTemperature = logTemperatureEvents.Ordered();
            HasTemperatureEvents = LogfileTemperature?.Any() ?? false;
            TemperatureEventsCount = LogfileTemperature?.Count ?? 0;
        }

        /// <summary>
        /// Merges the temperature log only for types with the temperature feature; the merged list
        /// is the union of both logs, and its flag and count are recomputed from it.
        /// </summary>
        private void MergeLogfileTemperature(IEnumerable<LogTemperatureEvent> logfileTemperature)
        {
            if (!SensorTypes.SupportsTemperatureFeature(SensorType)) return;
            if (logfileTemperature == null) return;

            LogfileTemperature = ((LogfileTemperature?.Union(logfileTemperature)) ?? logfileTemperature).Ordered();
            LogfileTemperature = LogfileTemperature.Ordered();

            HasTemperatureEvents = LogfileTemperature?.Any() ?? false;
            TemperatureEventsCount = LogfileTemperature?.Count ?? 0;
        }

        /// <summary>
        /// Sets the battery log and its count; there is no separate HasBatteryEvents flag, and
        /// battery events never feed HasAnyEvents.
        /// </summary>
        internal void AddLogfileBattery(IEnumerable<LogBatteryEvent> logBatteryEvents)
        {
            if (logBatteryEvents == null) return;

            LogfileBattery = logBatteryEvents.Ordered();
            BatteryEventsCount = LogfileBattery?.Count ?? 0;
        }

        /// <summary>
        /// Unions the stored battery log with the current one and recounts it.
        /// </summary>
        private void MergeLogfileBattery(IEnumerable<LogBatteryEvent> logfileBattery)
        {
            if (logfileBattery == null) return;

            LogfileBattery = ((LogfileBattery?.Union(logfileBattery)) ?? logfileBattery).Ordered();
            LogfileBattery = LogfileBattery.Ordered();

            BatteryEventsCount = LogfileBattery?.Count ?? 0;
        }

        /// <summary>
        /// Sets the tamper log and its count; as with battery events, tamper events do not affect
        /// HasAnyEvents.
        /// </summary>
        internal void AddLogfileTamper(IEnumerable<LogTamperEvent> logfileTamper)
        {
            if (logfileTamper == null) return;

            LogfileTamper = logfileTamper.Ordered();
            TamperEventsCount = LogfileTamper?.Count ?? 0;
        }

        /// <summary>
        /// Unions the stored tamper log with the current one and recounts it.
        /// </summary>
        private void MergeLogfileTamper(IEnumerable<LogTamperEvent> logfileTamper)
        {
            if (logfileTamper == null) return;

            LogfileTamper = ((LogfileTamper?.Union(logfileTamper)) ?? logfileTamper).Ordered();
            LogfileTamper = LogfileTamper.Ordered();

            TamperEventsCount = LogfileTamper?.Count ?? 0;
        }

        /// <summary>
        /// Ignored for types without the climate feature. Otherwise it sets the environmental log
        /// and then derives the temperature and humidity flags and counts from it through the
        /// Climate section. This overwrites any temperature flag and count set by
        /// AddLogfileTemperature.
        /// </summary>
        public void AddLogfileEnvironmentalCondition(IEnumerable<LogEnvironmentalCondition> logEnvironmentalConditionEvents)
        {
            if (!SensorTypes.SupportsClimateFeature(SensorType)) return;
            if (logEnvironmentalConditionEvents == null) return;

            LogfileEnvironmentalCondition = logEnvironmentalConditionEvents.Ordered();

            HasEnvironmentalConditions = LogfileEnvironmentalCondition?.Any() ?? false;
            EnvironmentalConditionsCount = LogfileEnvironmentalCondition?.Count ?? 0;

            HasTemperatureEvents = Climate.HasTemperatureEvents(LogfileEnvironmentalCondition);
            TemperatureEventsCount = Climate.TemperatureEventsCount(LogfileEnvironmentalCondition);

            HasHumidityEvents = Climate.HasHumidityEvents(LogfileEnvironmentalCondition);
            HumidityEventsCount = Climate.HumidityEventsCount(LogfileEnvironmentalCondition);
        }

        /// <summary>
        /// Same derivation as AddLogfileEnvironmentalCondition, applied to the union of both
        /// records' environmental logs.
        /// </summary>
        private void MergeLogfileEnvironmentalCondition(IEnumerable<LogEnvironmentalCondition> logfileEnvironmentalCondition)
        {
            if (!SensorTypes.SupportsClimateFeature(SensorType)) return;
            if (logfileEnvironmentalCondition == null) return;

            LogfileEnvironmentalCondition = ((LogfileEnvironmentalCondition?.Union(logfileEnvironmentalCondition)) ?? logfileEnvironmentalCondition).Ordered();
            LogfileEnvironmentalCondition = LogfileEnvironmentalCondition.Ordered();

            HasEnvironmentalConditions = LogfileEnvironmentalCondition?.Any() ?? false;
            EnvironmentalConditionsCount = LogfileEnvironmentalCondition?.Count ?? 0;

            HasTemperatureEvents = Climate.HasTemperatureEvents(LogfileEnvironmentalCondition);
            TemperatureEventsCount = Climate.TemperatureEventsCount(LogfileEnvironmentalCondition);

            HasHumidityEvents = Climate.HasHumidityEvents(LogfileEnvironmentalCondition);
            HumidityEventsCount = Climate.HumidityEventsCount(LogfileEnvironmentalCondition);
        }

        /// <summary>
        /// Replaces the locations with the ordered sequence. The list is replaced, not appended to,
        /// unlike AddLocation.
        /// </summary>
        internal void AddLocations(IEnumerable<LogLocation> locations)
        {
            if (locations == null) return;

            Locations = locations.Ordered();
            LocationsCount = Locations?.Count ?? 0;
        }

        /// <summary>
        /// Unions the stored locations with the current ones and keeps LocationsCount in step with
        /// the merged list.
        /// </summary>
        private void MergeLocations(IEnumerable<LogLocation> locations)
        {
            if (locations == null) return;

            Locations = ((Locations?.Union(locations)) ?? locations).Ordered();
            Locations = Locations.Ordered();

            LocationsCount = Locations?.Count ?? 0;
        }

        /// <summary>
        /// Serializes only the configuration payload of this record into QR text for its sensor
        /// type; the QR-text constructor reads this form back.
        /// </summary>
        public string GetConfigurationQrCodeString(IMd5Algorithm md5Algorithm)
        {
            var payload = SensorDataPayload.GetConfigurationPayloadBytes(this, false);
            return new QrCodeProfile(SensorType, payload, md5Algorithm).Serialize(true);
        }

        /// <summary>
        /// Reads straight from the Battery section, so it assumes Battery is not null, which the
        /// config-section constructors guarantee.
        /// </summary>
        public bool IsBatteryDown => Battery.IsBatteryDown;

        public bool SupportsWriteBleFeature => Info.SupportsWriteBleFeature;

        public bool SupportsEN60721Classification => Info.SupportsEN60721Classification;

        public SensorType SensorType { get; }

        public string MagicNumber { get; private set; }

        /// <summary>
        /// A record counts as signed exactly when a magic number has been set, either from raw
        /// JSON, from a QR payload, by Merge, or by UpdateSignature.
        /// </summary>
        public bool IsSigned => MagicNumber != null;

        /// <summary>
        /// Hashes the full payload of the current data into the magic number. Any later change to
        /// the sections or logs makes the stored value stale until this is called again.
        /// </summary>
        public void UpdateSignature(IMd5Algorithm md5HashAlgorithm)
        {
            byte[] payload = SensorDataPayload.GetAllPayloadBytes(this, false);
            MagicNumber = md5HashAlgorithm.ComputeMagicNumber(payload);
        }

        /// <summary>
        /// Unsigned records pass. Signed ones are re-hashed from the current full payload and
        /// compared to the stored value with ordinal, case-sensitive string equality.
        /// </summary>
        public bool IsSignatureOkay(IMd5Algorithm md5HashAlgorithm)
        {
            if (!IsSigned) return true;

            byte[] payload = SensorDataPayload.GetAllPayloadBytes(this, false);
            var magicNumber = md5HashAlgorithm.ComputeMagicNumber(payload);
            return MagicNumber.Equals(magicNumber);
        }

        public VariousInfo Various { get; private set; }

        public LogSummary LogSummary { get; private set; }

        public IConfigInfoExt Info { get; private set; }

        public IConfigShockExt Shock { get; private set; }

        public IConfigTemperatureExt Temperature { get; private set; }

        public IConfigClimateExt Climate { get; private set; }

        public IConfigBatteryExt Battery { get; private set; }

        public IConfigTamperExt Tamper { get; private set; }

        public IConfigExtendedDataExt ExtendedData { get; private set; }

        /// <summary>
        /// True when the Info system GUID string matches the shared empty GUID constant, ignoring
        /// case.
        /// </summary>
        public bool IsInDeliveryCondition => Info.SystemGuidD
            .Equals(Globals.EmptyGuidD, System.StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// False both when no log file info exists and when the existing one reports itself
        /// invalid.
        /// </summary>
        public bool HasLogFileInfo => LogFileInfo != null && LogFileInfo.IsValid;

        /// <summary>
        /// Null until a location is added or loaded; code reading it must handle null, and
        /// LocationsCount gives 0 in that case.
        /// </summary>
        public IList<LogLocation> Locations { get; private set; }

        public ILogFileInfoExt LogFileInfo { get; private set; }

        /// <summary>
        /// The ordered combined log from which LogfileShock and LogfileAlive are filtered; entries
        /// of other types stay only here.
        /// </summary>
        public IList<LogShockEvent> LogfileShockAndAlive { get; private set; }

        public IList<LogShockEvent> LogfileShock { get; private set; }

        public IList<LogShockEvent> LogfileAlive { get; private set; }

        public IList<LogTemperatureEvent> LogfileTemperature { get; private set; }

        public IList<LogBatteryEvent> LogfileBattery { get; private set; }

        public IList<LogTamperEvent> LogfileTamper { get; private set; }

        public IList<LogEnvironmentalCondition> LogfileEnvironmentalCondition { get; private set; }

        /// <summary>
        /// Kept ordered, with HasShockDetails and ShockDetailsCount recomputed from entries that
        /// have a timestamp.
        /// </summary>
        public IList<LogShockEventDetails> ShockEventDetails { get; private set; }

        public bool HasAliveEvents { get; private set; }

        public int AliveEventsCount { get; private set; }

        public bool HasShockEvents { get; private set; }

        public int ShockEventsCount { get; private set; }

        public int BatteryEventsCount { get; private set; }

        public int TamperEventsCount { get; private set; }

        public bool HasShockDetails { get; private set; }

        public int ShockDetailsCount { get; private set; }

        public bool HasEnvironmentalConditions { get; private set; }

        public int EnvironmentalConditionsCount { get; private set; }

        /// <summary>
        /// Comes from the temperature log, or from the environmental log for climate-capable types,
        /// whichever was applied last.
        /// </summary>
        public bool HasTemperatureEvents { get; private set; }

        public int TemperatureEventsCount { get; private set; }

        public bool HasHumidityEvents { get; private set; }

        public int HumidityEventsCount { get; private set; }

        /// <summary>
        /// Requires valid Info and Shock plus at least one valid temperature or climate section;
        /// battery, tamper and the logs do not count toward validity.
        /// </summary>
        public bool HasValidData =>
            Info.IsValid && Shock.IsValid && (Temperature.IsValid || Climate.IsValid);

        /// <summary>
        /// Counts only Motion and Alive entries, so it can be smaller than the size of
        /// LogfileShockAndAlive.
        /// </summary>
        public int ShockAndAliveEventsCount => AliveEventsCount + ShockEventsCount;

        public bool HasAnyShocks => HasShockEvents || HasShockDetails;

        /// <summary>
        /// Covers shocks, shock details, temperature and humidity; alive, battery and tamper events
        /// are not included.
        /// </summary>
        public bool HasAnyEvents => HasShockEvents || HasShockDetails || HasTemperatureEvents || HasHumidityEvents;

        public bool HasNoEvents => !HasAnyEvents;

        /// <summary>
        /// Maintained by the location helpers rather than computed, so it is only correct when
        /// Locations is changed through those methods.
        /// </summary>
        public int LocationsCount { get; private set; }

        /// <summary>
        /// Returns a marker string when the data is not valid. Otherwise each non-null section is
        /// printed under its heading, and for each non-null log only its item count is printed; the
        /// shock line shows the motion-plus-alive count.
        /// </summary>
        public override string ToString()
        {
            return !HasValidData
                ? "<no valid data>"
                : $"\nSensor: '{SensorTypes.UserFriendlyString(SensorType)}' " +
                  $"\nInfo:\n{Info?.ToString()}" +
                  $"Shock:\n{Shock?.ToString()}" +
                  (Temperature == null ? "" : $"Temperature:\n{Temperature?.ToString()}") +
                  (Climate == null ? "" : $"Climate:\n{Climate?.ToString()}") +
                  (Battery == null ? "" : $"Battery:\n{Battery?.ToString()}") +
                  (Tamper == null ? "" : $"Tamper:\n{Tamper?.ToString()}") +
                  (ExtendedData == null ? "" : $"ExtendedData:\n{ExtendedData?.ToString()}") +
                  (LogFileInfo == null ? "" : $"LogFileInfo:\n{LogFileInfo?.ToString()}") +
                  (LogfileShockAndAlive == null
                      ? ""
                      : $"LogfileShock with {ShockAndAliveEventsCount} items\n") +
                  (LogfileTemperature == null
                      ? ""
                      : $"LogfileTemperature with {LogfileTemperature.Count} items\n") +
                  (LogfileBattery == null
                      ? ""
                      : $"LogfileBattery with {BatteryEventsCount} items\n") +
                  (LogfileTamper == null
                      ? ""
                      : $"LogfileTamper with {TamperEventsCount} items\n") +
                  (LogfileEnvironmentalCondition == null
                      ? ""
                      : $"LogfileLogEnvironmentalCondition with {LogfileEnvironmentalCondition.Count} items\n") +
                  (ShockEventDetails == null
                      ? ""
                      : $"DetailedShockEvents with {ShockDetailsCount} items\n") +
                  (Locations == null ? "" : $"Locations with {LocationsCount} items\n");
        }
    }
}
