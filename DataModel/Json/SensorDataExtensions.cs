/*
 * Converts sensor data to and from its JSON form through RawJson. JsonDeserialize and
 * JsonSerialize are direct round-trip helpers that catch any exception and return null or an empty
 * string instead. CleanupAndSerialize keeps only sections that exist, are valid and match the
 * sensor type's features, and it attaches log lists only when their counts are positive.
 * MemoryIsFilledWithActivityEventsInWeeks estimates, from the activity duration, how many whole
 * weeks of events fit in the sensor's event memory.
 */
using CommonExtension;
using DataModel.Extension;
using DataModel.Glog;
using DataModel.Interfaces;
using System;
using System.Linq;

namespace DataModel.Json
{
   public static class SensorDataExtensions
   {
      /// <summary>
      /// Any parse or construction failure comes back only as null, so callers must check the
      /// result.
      /// </summary>
      public static ISensorData JsonDeserialize(string json)
      {
         try
         {
            return new SensorData(json.Deserialize<RawJson>());
         }
         catch (Exception)
         {
            return null;
         }
      }

      public static string JsonSerialize(this ISensorData sensorData)
      {
         try
         {
            // Every section's Raw object is copied without a null check, so a missing section
            // throws inside the try and the result is an empty string, not partial JSON.
            var rawJson = new RawJson
            {
               Sensor = sensorData.SensorType.ToString(),
               MagicNumber = sensorData.MagicNumber,

               j00Various = sensorData.Various,
               j01Info = sensorData.Info.Raw,
               j02Shock = sensorData.Shock.Raw,
               j03Temperature = sensorData.Temperature.Raw,
               j03Climate = sensorData.Climate.Raw,
               j04Battery = sensorData.Battery.Raw,
               j05Tamper = sensorData.Tamper.Raw,
               j06ExtendedData = sensorData.ExtendedData.Raw
            };
            // Passes false for the same argument that CleanupAndSerialize fills from its compact
            // flag.
            return rawJson.Serialize(false);
         }
         catch (Exception)
         {
            return string.Empty;
         }
      }

      public static string CleanupAndSerialize(this ISensorData sensorData, bool compact = false, bool backwardCompatible = false)
      {
         // Unlike JsonSerialize, this has no try/catch, so exceptions from UpdateLogSummary or the
         // Config constructors reach the caller.
         var rawJson = new RawJson
         {
            Sensor = sensorData.SensorType.ToString(),
            MagicNumber = sensorData.MagicNumber,

            j00LogSummary = sensorData.UpdateLogSummary(),
            j00Various = sensorData.Various
         };
         if ((sensorData.Info != null) && (sensorData.Info.IsValid))
         {
            rawJson.j01Info = new ConfigInfo(sensorData.Info, sensorData.SensorType.SupportsRtcOffsetCalibration());
         }
         if ((sensorData.Shock != null) && (sensorData.Shock.IsValid))
         {
            rawJson.j02Shock = new ConfigShock(sensorData.Shock);
         }
         // Temperature and climate are also gated by sensor type, so valid data is dropped for a
         // type that lacks the feature.
         if (sensorData.SensorType.SupportsTemperatureFeature() && (sensorData.Temperature != null) &&
             (sensorData.Temperature.IsValid))
         {
            rawJson.j03Temperature = new ConfigTemperature(sensorData.Temperature);
         }
         if (sensorData.SensorType.SupportsClimateFeature() && (sensorData.Climate != null) && (sensorData.Climate.IsValid))
         {
            rawJson.j03Climate = new ConfigClimate(sensorData.Climate);
         }
         if ((sensorData.Battery != null) && (sensorData.Battery.IsValid))
         {
            rawJson.j04Battery = new ConfigBattery(sensorData.Battery);
         }
         if ((sensorData.Tamper != null) && (sensorData.Tamper.IsValid))
         {
            rawJson.j05Tamper = new ConfigTamper(sensorData.Tamper);
         }
         if ((sensorData.ExtendedData != null) && (sensorData.ExtendedData.IsValid))
         {
            rawJson.j06ExtendedData = new ConfigExtendedData(sensorData.ExtendedData);
            if (backwardCompatible)
            {
               // With backwardCompatible set, these five fields are overwritten after the copy
               // with fixed values 6000, 1, 6000, 0 and 0 instead of the sensor's own.
               rawJson.j06ExtendedData.RotationalSpeedRangeUpper = 6000;
               rawJson.j06ExtendedData.GearRatio = 1;
               rawJson.j06ExtendedData.MaintenanceInterval = 6000;
               rawJson.j06ExtendedData.MaintenanceEarlyWarningLevel = 0;
               rawJson.j06ExtendedData.MaintenanceWarningLevel = 0;
            }
         }
         if (sensorData.HasLogFileInfo)
         {
            rawJson.j10LogFileInfo = new LogFileInfo(sensorData.LogFileInfo);
         }
         // A zero count leaves the property unset rather than holding an empty list.
         if (sensorData.ShockDetailsCount > 0)
         {
            rawJson.j09DetailedShockEvents = sensorData.ShockEventDetails.ToList();
         }
         if (sensorData.ShockAndAliveEventsCount > 0)
         {
            rawJson.j11LogfileShock = sensorData.LogfileShockAndAlive.ToList();
         }
         if (sensorData.SensorType.SupportsTemperatureFeature() && (sensorData.TemperatureEventsCount > 0))
         {
            rawJson.j12LogfileTemperature = sensorData.LogfileTemperature.ToList();
         }
         if (sensorData.BatteryEventsCount > 0)
         {
            rawJson.j13LogfileBattery = sensorData.LogfileBattery.ToList();
         }
         if (sensorData.TamperEventsCount > 0)
         {
            rawJson.j14LogfileTamper = sensorData.LogfileTamper.ToList();
         }
         if (sensorData.SensorType.SupportsClimateFeature() && (sensorData.EnvironmentalConditionsCount > 0))
         {
            rawJson.j16LogfileEnvironmentalCondition = sensorData.LogfileEnvironmentalCondition.ToList();
         }
         if (sensorData.LocationsCount > 0)
         {
            rawJson.j20Locations = sensorData.Locations.ToList();
         }

         return rawJson.Serialize(compact);
      }

      /// <summary>
      /// path of the memory is filled in weeks depending on the glog activity duration
      /// not filled or no activity is -1
      /// </summary>
      public static int MemoryIsFilledWithActivityEventsInWeeks(this ISensorData sensorData)
      {
         var activityDuration = sensorData.Info.ActivityDuration;
         if (activityDuration == 0)
         {
            // Returning here also keeps the later division from dividing by zero.
            return -1;
         }
         var maxEventItems = sensorData.SensorType == SensorType.BelmetecGlog
            ? GlogReader.MaxEventItemsBelmetecGlog
            : GlogReader.MaxEventItemsBelmetecGlog2;
         // One event slot per activity period on BelmetecGlog, two on other types, so per-day use
         // is 24 divided by the duration, times 1 or 2; e.g. duration 4 on BelmetecGlog uses 6
         // slots a day.
         var eventItemsPerDay = (sensorData.SensorType == SensorType.BelmetecGlog ? 1 : 2) * 24.0 / activityDuration;
         var actualDaysUntilFull = maxEventItems / eventItemsPerDay;  // days
         var actualWeeksUntilFull = actualDaysUntilFull / 7.0; // weeks
         // With duration 4 on BelmetecGlog, capacity lasts maxEventItems / 6 days. Flooring to
         // whole weeks gives 0 whenever that is under 7 days.
         return (int)Math.Floor(actualWeeksUntilFull);
      }

   }
}
