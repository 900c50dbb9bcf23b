/*
 * Copies sensor readings into a data model in two passes, one for the configuration and one for
 * the log file. Each public method returns at once on null sensor data and then calls private
 * helpers. Each helper checks its own block's IsValid flag, and often a sensor-type capability,
 * and leaves the model unchanged when the check fails. Shock axis values are converted by
 * ShockConverter, using a limit-to-16 mode taken from the tamper block. Both passes write
 * ActivityState, so the pass called last decides the final state.
 */
namespace DataModel
{
  using System.Linq;
  using DataModel.Enums;
  using DataModel.Extension;
  using DataModel.Glog;
  using DataModel.Json;

  public static class SensorDataModelExtension
  {
    /// <summary>
    /// The climate and temperature helpers both write TemperatureActive and the temperature range.
    /// Their type checks match G-Log 2 and G-Log respectively, so for any one sensor type at most
    /// one of them writes these values.
    /// </summary>
    public static void GetSensorConfiguration(this ISensorDataModel sensorModelData, ISensorData sensorData)
    {
      if (sensorData == null)
      {
        return;
      }

      sensorModelData.GetSensorConfigurationInfo(sensorData);
      sensorModelData.GetSensorConfigurationShock(sensorData);
      sensorModelData.GetSensorConfigurationClimate(sensorData);
      sensorModelData.GetSensorConfigurationTemperature(sensorData);
      sensorModelData.GetSensorConfigurationBattery(sensorData);
      sensorModelData.GetSensorConfigurationTamper(sensorData);
      sensorModelData.GetSensorConfigurationExtendedData(sensorData);
    }

    public static void GetSensorLogfile(this ISensorDataModel sensorModelData, ISensorData sensorData)
    {
      if (sensorData == null)
      {
        return;
      }

      // The start and stop timestamps are set first and fall back to the epoch when there is no
      // log file info.
      sensorModelData.GetSensorLogfileInfo(sensorData);
      sensorModelData.GetSensorDetailedShockEvents(sensorData);
      // Both shock helpers assign an empty list when their count is zero, so these two lists are
      // always replaced in this pass.
      sensorModelData.GetLogfileShockAndAliveEvents(sensorData);
      // The remaining logs are copied into new lists and become null when the source is null.
      sensorModelData.LogfileTemperatureEvents = sensorData.LogfileTemperature?.ToList();
      sensorModelData.LogfileBatteryEvents = sensorData.LogfileBattery?.ToList();
      sensorModelData.LogfileTamperEvents = sensorData.LogfileTamper?.ToList();
      sensorModelData.LogfileEnvironmentalConditions = sensorData.LogfileEnvironmentalCondition?.ToList();
      if (!sensorData.HasLogFileInfo)
      {
        return;
      }

      // An empty stop timestamp means the sensor is still logging. This replaces the state that
      // the configuration pass set.
      sensorModelData.ActivityState = sensorData.LogFileInfo.StopTimestamp.IsEmpty() ? ActivityStates.Logging : ActivityStates.Stopped;
      // The comparison is strict, so a forced start equal to the logged start keeps the log file's
      // values.
      if (sensorData.Info.IsValid && sensorData.Info.ForcedStartTimestamp > sensorData.LogFileInfo.StartTimestamp)
      {
        // when log file was read, SensMo was stopped before again new activated
        // then show the new settings in GUI and keep respectively in database!
        sensorModelData.StartTimestamp = Globals.BelmetecDateTimeBase;
        sensorModelData.StopTimestamp = Globals.BelmetecDateTimeBase;
        sensorModelData.ActivityState = ActivityStates.Stopped;
      }
    }

    private static void GetSensorConfigurationInfo(this ISensorDataModel sensorModelData, ISensorData sensorData)
    {
      if (!sensorData.Info.IsValid)
      {
        return;
      }

      // Null, empty or whitespace customer text falls back to "Sensor ID " followed by the id,
      // while CustomerText still receives the raw value.
      sensorModelData.ShipmentText = !string.IsNullOrWhiteSpace(sensorData.Info.CustomerText) ? sensorData.Info.CustomerText : "Sensor ID " + sensorData.Info.SensorId;
      sensorModelData.CustomerText = sensorData.Info.CustomerText;
      sensorModelData.ActivityDuration = sensorData.Info.ActivityDuration;
      sensorModelData.SensorId = sensorData.Info.SensorId;
      sensorModelData.ProfileName = sensorData.Info.ProfileName;
      sensorModelData.SystemGuid = sensorData.Info.SystemGuid;
      sensorModelData.GuidD = sensorData.Info.SystemGuidD;
      sensorModelData.Timestamp = sensorData.Info.Timestamp;
      sensorModelData.ForcedStartTimestamp = sensorData.Info.ForcedStartTimestamp;
      sensorModelData.ForcedStopTimestamp = sensorData.Info.ForcedStopTimestamp;
      // An empty forced start timestamp marks the sensor as only preconfigured. Any other value
      // marks it as Active.
      sensorModelData.ActivityState = sensorData.Info.ForcedStartTimestamp.IsEmpty() ? ActivityStates.PreConfigured : ActivityStates.Active;
    }

    private static void GetSensorConfigurationShock(this ISensorDataModel sensorModelData, ISensorData sensorData)
    {
      if (!sensorData.Shock.IsValid)
      {
        return;
      }

      sensorModelData.ShockThreshold = sensorData.Shock.Threshold;
      sensorModelData.ShockDatarate = sensorData.Shock.Datarate;
      sensorModelData.ShockDuration = sensorData.Shock.Duration;
      sensorModelData.IsShockActive = sensorData.Shock.IsShockActive;
      sensorModelData.EN60721Classification = sensorData.Shock.EN60721Classification;
      // The flag is derived from the class just copied, so the two stay consistent.
      sensorModelData.HasEN60721Classification = sensorData.Shock.EN60721Classification != EN60721Class.ClassificationNone;
      sensorModelData.PowerDown = sensorData.Shock.PowerDown;
      sensorModelData.CloudCustomerId = sensorData.Shock.CloudCustomerId;
    }

    private static void GetSensorConfigurationTemperature(this ISensorDataModel sensorDataModel, ISensorData sensorData)
    {
      // Only a type for which SupportsTemperatureFeature holds, which is G-Log, gets past this
      // check.
      if (!sensorData.Temperature.IsValid || !sensorData.SensorType.SupportsTemperatureFeature())
      {
        return;
      }

      sensorDataModel.TemperatureActive = sensorData.Temperature.TemperatureActive;
      sensorDataModel.TemperatureRangeLower = sensorData.Temperature.ThresholdLower;
      sensorDataModel.TemperatureRangeUpper = sensorData.Temperature.ThresholdUpper;
    }

    private static void GetSensorConfigurationClimate(this ISensorDataModel sensorDataModel, ISensorData sensorData)
    {
      if (!sensorData.Climate.IsValid || !sensorData.SensorType.SupportsClimateFeature())
      {
        return;
      }

      sensorDataModel.TemperatureActive = sensorData.Climate.TemperatureActive;
      // reset to defaults when inactive
      sensorDataModel.TemperatureRangeLower = (int)(sensorData.Climate.TemperatureActive ? sensorData.Climate.TemperatureRangeLower : -25D);
      sensorDataModel.TemperatureRangeUpper = (int)(sensorData.Climate.TemperatureActive ? sensorData.Climate.TemperatureRangeUpper : 55D);
      sensorDataModel.HumidityActive = sensorData.Climate.HumidityActive;
      // reset to defaults when inactive
      sensorDataModel.HumidityRangeUpper = sensorData.Climate.HumidityActive ? sensorData.Climate.HumidityRangeUpper : 100;
      sensorDataModel.ClimateLoggingInterval = (sensorData.Climate.TemperatureActive || sensorData.Climate.HumidityActive) ? sensorData.Climate.LoggingInterval : 0; // set to default when inactive
    }

    private static void GetSensorConfigurationBattery(this ISensorDataModel sensorDataModel, ISensorData sensorData)
    {
      if (!sensorData.Battery.IsValid)
      {
        return;
      }

      // The charge state is computed from the raw used capacity through the thresholds in
      // BatteryCapacity.
      sensorDataModel.Battery = new BatteryCapacity(sensorData.Battery.UsedCapacity);
      sensorDataModel.UsedCapacity = sensorData.Battery.UsedCapacity;
    }

    private static void GetSensorConfigurationTamper(this ISensorDataModel sensorDataModel, ISensorData sensorData)
    {
      // Without the new tamper features, nothing here is written, and the model's HasNewFeatures
      // keeps whatever value it had before.
      if (!sensorData.Tamper.IsValid || !sensorData.Tamper.HasNewFeatures)
      {
        return;
      }

      sensorDataModel.HasNewFeatures = true;
      sensorDataModel.LimitShockValuesTo16 = sensorData.Tamper.LimitShockValuesTo16;
      sensorDataModel.DisplayPin = sensorData.Tamper.DisplayPin;
      sensorDataModel.StopPin = sensorData.Tamper.StopPin;
    }

    private static void GetSensorConfigurationExtendedData(this ISensorDataModel sensorDataModel, ISensorData sensorData)
    {
      if (!sensorData.ExtendedData.IsValid || !sensorData.SensorType.HasExtendedConfigData())
      {
        return;
      }

      sensorDataModel.BleCommunicationIsActive = sensorData.ExtendedData.BleCommunicationIsActive;
    }

    private static void GetSensorLogfileInfo(this ISensorDataModel sensorModel, ISensorData sensorData)
    {
      // Without log file info both timestamps become the epoch, which the code uses for unset
      // dates.
      if (sensorData.HasLogFileInfo)
      {
        sensorModel.StartTimestamp = sensorData.LogFileInfo.StartTimestamp;
        sensorModel.StopTimestamp = sensorData.LogFileInfo.StopTimestamp;
      }
      else
      {
        sensorModel.StartTimestamp = Globals.BelmetecDateTimeBase;
        sensorModel.StopTimestamp = Globals.BelmetecDateTimeBase;
      }
    }

    private static void GetLogfileShockAndAliveEvents(this ISensorDataModel sensorDataModel, ISensorData sensorData)
    {
      // The count, not the collection, decides the empty case.
      if (sensorData.ShockAndAliveEventsCount <= 0)
      {
        sensorDataModel.LogfileShockAndAliveEvents = new System.Collections.Generic.List<LogShockEvent>();
        return;
      }

      // check whether Tamper features set and shock values limited to 0..16g (required for conversion of of x, y, z values)
      bool limitShockValuesTo16 = sensorData.Tamper.HasNewFeatures && sensorData.Tamper.LimitShockValuesTo16;

      // fix shock values 0..255 -> x times g and add orientation image
      var visibleShockEvents = new System.Collections.Generic.List<LogShockEvent>();
      foreach (var item in sensorData.LogfileShockAndAlive)
      {
        // Only the three axes are converted. The timestamp, type and orientation image are copied
        // unchanged, and the source order is kept.
        LogShockEvent visibleShockEvent = new LogShockEvent()
        {
          timeStamp = item.timeStamp,
          type = item.type,
          x = ShockConverter.GetVisibleShockValue(item.x, limitShockValuesTo16),
          y = ShockConverter.GetVisibleShockValue(item.y, limitShockValuesTo16),
          z = ShockConverter.GetVisibleShockValue(item.z, limitShockValuesTo16),
          orientationImage = item.orientationImage,
        };
        visibleShockEvents.Add(visibleShockEvent);
      }

      sensorDataModel.LogfileShockAndAliveEvents = visibleShockEvents;
    }

    private static void GetSensorDetailedShockEvents(this ISensorDataModel sensorDataModel, ISensorData sensorData)
    {
      // With no details, the list and both exceeded values are reset, so no results from an
      // earlier read remain.
      if (sensorData.ShockDetailsCount <= 0)
      {
        sensorDataModel.ShockEventDetailsList = new System.Collections.Generic.List<ShockEventDetails>();
        sensorDataModel.CountEN60721ClassExceeded = 0;
        sensorDataModel.EN60721ClassExceeded = false;
        return;
      }

      // check whether Tamper features set and shock values limited to 0..16g (required for conversion of x, y, z values)
      bool limitShockValuesTo16 = sensorData.Tamper.HasNewFeatures && sensorData.Tamper.LimitShockValuesTo16;
      // The data rate and classification come from the shock configuration and are passed to each
      // ShockEventDetails to evaluate the event.
      int datarate = sensorData.Shock.Datarate;
      EN60721Class classification = sensorData.Shock.EN60721Classification;
      var detailedShockEvents = sensorData.ShockEventDetails.Select(sensorLogShockEventDetail => new ShockEventDetails(sensorLogShockEventDetail, limitShockValuesTo16, datarate, classification)).ToList();
      // The stored list is sorted by timestamp. The exceeded count is taken from the unsorted
      // list, because counting does not depend on order.
      sensorDataModel.ShockEventDetailsList = detailedShockEvents.OrderBy(item => item.Timestamp).ToList();
      sensorDataModel.CountEN60721ClassExceeded = detailedShockEvents.Count(item => item.EN60721ClassExceeded);
      // True as soon as at least one event exceeded the configured class.
      sensorDataModel.EN60721ClassExceeded = sensorDataModel.CountEN60721ClassExceeded > 0;
    }
  }
}
