/*
 * Builds the sensor data objects that carry settings to a device: first-use settings, a stop
 * command, a recording profile, or a profile read from a QR code. Each builder fills config
 * objects, turns them into sections through JsonFactory, and hands them to the SensorData
 * constructor in a fixed argument order. Write masks on the config objects mark which fields are
 * to be applied. Sections a builder does not set, or that the sensor type does not support, are
 * made from a null config.
 */
using CommonExtension;
using DataModel.Enums;
using DataModel.Interfaces;
using System;

namespace DataModel.Json
{
   public static class SensorDataFactory
   {
      /// <summary>
      /// Writes only time and sensor ID, and RTC offset calibration on BelmetecGlog; every other
      /// section is left empty.
      /// </summary>
      public static ISensorData InitialSettings(SensorType sensorType, string sensorId, DateTime utcTime, int? rtcOffsetCalibration)
      {
         // The mask starts as Time and SensorId; on BelmetecGlog it grows to Time, SensorId and
         // RtcOffsetCalibration, so on other types the calibration argument has no effect.
         var configInfo = new ConfigInfo
         {
            sensorID = sensorId,
            time = utcTime,
            infoWriteMask = InfoWriteFlags.Time | InfoWriteFlags.SensorId,
         };
         if (sensorType == SensorType.BelmetecGlog)
         {
            configInfo.rtcOffsetCalibration = rtcOffsetCalibration;
            // Only BelmetecGlog gets the calibration value and its write flag.
            configInfo.infoWriteMask |= InfoWriteFlags.RtcOffsetCalibration;
         }
         // The extended section is built for every sensor type here, with BLE communication on and
         // only its option flags marked for writing.
         var configExtendedData = new ConfigExtendedData
         {
            BleCommunicationIsActive = true,
            WriteMask = OperationalDataWriteFlags.OptionFlags
         };
         // JsonFactory turns each config object into the section object that the SensorData
         // constructor takes.
         var info = JsonFactory.GetInfo(configInfo);
         var extendedData = JsonFactory.GetExtendedData(configExtendedData);

         // Argument order is type, info, shock, climate, temperature, battery, tamper, extended
         // data; each null config is cast so the config-taking overload of the factory method is
         // chosen.
         return new SensorData
         (
            sensorType,
            info,
            JsonFactory.GetShock((ConfigShock)null),
            JsonFactory.GetClimate((ConfigClimate)null),
            JsonFactory.GetTemperature((ConfigTemperature)null),
            JsonFactory.GetBattery((ConfigBattery)null),
            JsonFactory.GetTamper((ConfigTamper)null),
            extendedData
         );
      }

      /// <summary>
      /// Both forced start and forced stop are set to the device date base, and shock is set to
      /// power down.
      /// </summary>
      public static ISensorData StopSettings(int datarate, double duration, SensorType sensorType)
      {
         // In the info section only the two forced times are marked for writing.
         var configInfo = new ConfigInfo
         {
            forcedStartTime = Globals.BelmetecDateTimeBase,
            forcedStopTime = Globals.BelmetecDateTimeBase,
            infoWriteMask = InfoWriteFlags.ForcedStartTime | InfoWriteFlags.ForcedStopTime
         };
         var info = JsonFactory.GetInfo(configInfo);
         // Data rate and duration come from the caller and are the fields marked for writing in
         // the shock section.
         var configShock = new ConfigShock
         {
            powerdown = true,
            datarate = datarate,
            duration = duration,
            writeMask = ShockWriteFlags.Datarate | ShockWriteFlags.Duration
         };
         var shock = JsonFactory.GetShock(configShock);
         // Every section other than info and shock is empty, including extended data, whatever the
         // sensor type.
         return new SensorData
         (
            sensorType,
            info, shock,
            JsonFactory.GetClimate((ConfigClimate)null),
            JsonFactory.GetTemperature((ConfigTemperature)null),
            JsonFactory.GetBattery((ConfigBattery)null),
            JsonFactory.GetTamper((ConfigTamper)null),
            JsonFactory.GetExtendedData((ConfigExtendedData)null));
      }

      /// <summary>
      /// This overload passes no write flags to the factory calls.
      /// </summary>
      public static ISensorData ProfileSettings
      (
         SensorType sensorType,
         int activityDuration,
         string profileName,
         bool isShockActive,
         int datarate,
         double duration,
         double shockThreshold,
         EN60721Class en60721Classification,
         bool temperatureActive,
         double temperatureRangeLower,
         double temperatureRangeUpper,
         bool humidityActive,
         double humidityRangeUpper,
         int loggingInterval,
         bool bleCommunicationIsActive,
         double temperatureHysteresis,
         double humidityHysteresis
      )
      {
         // Info carries only the activity duration and the profile name; no time, task or forced
         // times.
         var info = JsonFactory.GetInfo(activityDuration, profileName);
         // Shock is built from the active flag, data rate, duration, threshold and EN 60721 class,
         // with no customer ID.
         var shock = JsonFactory.GetShock(isShockActive, datarate, duration, shockThreshold, en60721Classification);
         // The logging interval is sent only when temperature or humidity logging is on, otherwise
         // 0.
         var climate = sensorType.SupportsClimateFeature()
            ? JsonFactory.GetClimate(temperatureActive, temperatureRangeLower, temperatureRangeUpper,
               humidityActive, humidityRangeUpper,
               humidityActive || temperatureActive ? loggingInterval : 0,
               null
            )
            : JsonFactory.GetClimate((ConfigClimate)null);
         // Temperature uses the same lower and upper range as climate; its interval is fixed at 5
         // when temperature is active and 0 otherwise, so for example temperatureActive false with
         // loggingInterval 10 still sends 0 here.
         var temperature = sensorType.SupportsTemperatureFeature()
            ? JsonFactory.GetTemperature(
               temperatureRangeLower, temperatureRangeUpper, temperatureActive ? 5 : 0, null)
            : JsonFactory.GetTemperature((ConfigTemperature)null);
         // Battery and tamper are left empty in this overload.
         var battery = JsonFactory.GetBattery((ConfigBattery)null);
         var tamper = JsonFactory.GetTamper((ConfigTamper)null);
         // Extended data, with the BLE flag and both hysteresis values, is built only for sensor
         // types that have extended config data.
         var extendedData = sensorType.HasExtendedConfigData() ?
            JsonFactory.GetExtendedData(bleCommunicationIsActive, temperatureHysteresis, humidityHysteresis, null)
            : JsonFactory.GetExtendedData((ConfigExtendedData)null);
         return new SensorData(sensorType, info, shock, climate, temperature, battery, tamper, extendedData);
      }

      /// <summary>
      /// Same as the overload above, but also carries start and stop times, task, customer data and
      /// PINs, and sets explicit write flags for each section.
      /// </summary>
      public static ISensorData ProfileSettings
      (
         SensorType sensorType,
         DateTime utcNow,
         int activityDuration,
         DateTime? forcedStartTime,
         DateTime? forcedStopTime,
         Guid taskGuid,
         string customerText,
         string profileName,
         bool isShockActive,
         int datarate,
         double duration,
         double shockThreshold,
         char customerId,
         EN60721Class en60721Classification,
         bool temperatureActive,
         double temperatureRangeLower,
         double temperatureRangeUpper,
         bool humidityActive,
         double humidityRangeUpper,
         int loggingInterval,
         bool bleCommunicationIsActive,
         double temperatureHysteresis,
         double humidityHysteresis,
         bool limitShockValueTo16,
         string displayPin,
         string stopPin
      )
      {
         // Info here also carries the current UTC time, the optional forced start and stop times,
         // the task GUID and customer text.
         var info = JsonFactory.GetInfo
            (utcNow, activityDuration, forcedStartTime, forcedStopTime,
               taskGuid, customerText, profileName);
         // Shock also receives the customer ID in this overload.
         var shock = JsonFactory.GetShock(
            isShockActive, datarate, duration, shockThreshold, en60721Classification, customerId);
         // The climate write flags cover the interval, both temperature bounds, the upper humidity
         // bound and the logging flags.
         var climate = sensorType.SupportsClimateFeature()
            ? JsonFactory.GetClimate(temperatureActive, temperatureRangeLower, temperatureRangeUpper,
               humidityActive, humidityRangeUpper,
               humidityActive || temperatureActive ? loggingInterval : 0,
               ClimateWriteFlags.Interval | ClimateWriteFlags.TemperatureRangeUpper |
               ClimateWriteFlags.TemperatureRangeLower | ClimateWriteFlags.HumidityRangeUpper |
               ClimateWriteFlags.LoggingFlags
            )
            : JsonFactory.GetClimate((ConfigClimate)null);
         // As in the other overload the interval is 5 or 0, and the flags mark the interval and
         // both thresholds.
         var temperature = sensorType.SupportsTemperatureFeature()
            ? JsonFactory.GetTemperature
            (
               temperatureRangeLower, temperatureRangeUpper, temperatureActive ? 5 : 0,
               TemperatureWriteFlags.Interval | TemperatureWriteFlags.ThresholdUpper | TemperatureWriteFlags.ThresholdLower)
            : JsonFactory.GetTemperature((ConfigTemperature)null);
         // Battery is the only section always left empty in this overload.
         var battery = JsonFactory.GetBattery((ConfigBattery)null);
         // The tamper section carries the shock limit option and both PINs.
         var tamper = JsonFactory.GetTamper(limitShockValueTo16, displayPin, stopPin);
         // The extended write flags mark the option flags and both hysteresis values.
         var extendedData = sensorType.HasExtendedConfigData()
            ? JsonFactory.GetExtendedData
               (
                  bleCommunicationIsActive, temperatureHysteresis, humidityHysteresis,
                  OperationalDataWriteFlags.OptionFlags | OperationalDataWriteFlags.TemperatureHysteresis | OperationalDataWriteFlags.HumidityHysteresis
               )
            : JsonFactory.GetExtendedData((ConfigExtendedData)null);
         return new SensorData(sensorType, info, shock, climate, temperature, battery, tamper, extendedData);
      }

      /// <summary>
      /// All parsing of the QR code text is left to the SensorData constructor, which is given the
      /// MD5 algorithm to use.
      /// </summary>
      public static ISensorData ProfileFromQrCode(string qrCodeContent, IMd5Algorithm md5Algorithm)
      {
         return new SensorData(qrCodeContent, md5Algorithm);
      }
   }
}
