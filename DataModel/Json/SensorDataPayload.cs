/*
 * Builds the sensor's binary payload by converting each section to a Glog struct, writing its
 * bytes and concatenating them. GetAllPayloadBytes joins the configuration, shock event details,
 * log file info and event items in that order. When truncateToNdefSize is set, the detail and item
 * blocks are cut to fixed counts. The configuration layout depends on whether the sensor type has
 * extended config data, and a GlogCrcAndRelease built from the firmware release is applied to the
 * joined bytes. Event items of every kind are merged into one list and sorted by time before being
 * written.
 */
using CommonExtension;
using DataModel.Extension;
using DataModel.Glog;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DataModel.Json
{
   public static class SensorDataPayload
   {
      public static byte[] GetAllPayloadBytes(this ISensorData sensorData, bool truncateToNdefSize)
      {
         var configPayload = sensorData.GetConfigurationPayloadBytes(true);
         // A count of zero or less, such as -1, makes EventDetailsBytes and EventItemsBytes return
         // every entry with no padding or cut.
         var maxEventDetailsSize = truncateToNdefSize ? 9 : -1;
         var eventDetailsPayload = EventDetailsBytes(sensorData.ShockEventDetails, maxEventDetailsSize);
         // Without log file info this block is empty, so the event items follow the details
         // directly.
         var logFileInfo = sensorData.HasLogFileInfo ? new GlogLogInfo(sensorData.LogFileInfo).WriteStruct() : new byte[0];
         var maxEventItemsSize = truncateToNdefSize
            ? sensorData.SensorType == SensorType.BelmetecGlog
               ? GlogReader.MaxEventItemsBelmetecGlog
               : GlogReader.MaxEventItemsBelmetecGlog2
            : -1;
         var eventItemsPayload = EventItemsBytes(sensorData.LogfileShockAndAlive, sensorData.LogfileTemperature,
            sensorData.LogfileBattery, sensorData.LogfileTamper, sensorData.LogfileEnvironmentalCondition, maxEventItemsSize);
         return new[] { configPayload, eventDetailsPayload, logFileInfo, eventItemsPayload }.Concat();
      }

      public static byte[] GetConfigurationPayloadBytes(this ISensorData sensorData, bool allProperties = false)
      {
         // This changes the caller's Shock.Raw before GlogShock reads it. A missing powerdown
         // becomes true when Info.Raw.forcedStartTime is set and stays null otherwise.
         if ((sensorData.Shock != null) && (sensorData.Shock.Raw != null) &&
             (sensorData.Shock.Raw.powerdown == null))
         {
            sensorData.Shock.Raw.powerdown = sensorData.Info.Raw.forcedStartTime.IsNullOrEmpty() ? null : (bool?)true;
         }
         var info = new GlogInfo(sensorData.Info, allProperties).WriteStruct();
         var shock = new GlogShock(sensorData.Shock, allProperties).WriteStruct();
         var battery = new GlogBattery(sensorData.Battery, allProperties).WriteStruct();
         var tamper = new GlogTamper(sensorData.Tamper, allProperties).WriteStruct();
         var crc = new GlogCrcAndRelease(sensorData.Info.FirmwareRelease);
         // Without extended config data the order is info, shock, temperature, battery, tamper.
         // With it, climate takes temperature's place, and a one-byte placeholder and the extended
         // data follow tamper.
         if (!sensorData.SensorType.HasExtendedConfigData())
         {
            var temperature = new GlogTemperature(sensorData.Temperature, allProperties).WriteStruct();
            return crc.AppendTo(new[] { info, shock, temperature, battery, tamper }.Concat());
         }
         else
         {
            var climate = new GlogClimate(sensorData.Climate, allProperties).WriteStruct();
            var temperatureDummy = new byte[1];// replaced by ext data if battery exists (backward compatibility)
            var extData00 = new GlogExtData00(sensorData.ExtendedData, allProperties).WriteStruct();
            return crc.AppendTo(new[] { info, shock, climate, battery, tamper, temperatureDummy, extData00 }.Concat());
         }
      }

      internal static byte[] EventDetailsBytes(IList<LogShockEventDetails> j09DetailedShockEvents, int maxCount)
      {
         var result = new byte[0];
         if ((j09DetailedShockEvents != null) && j09DetailedShockEvents.Any())
         {
            // The first list element is written first whatever its value. Any other element that
            // Equals it is also left out of the sorted remainder.
            var firstShockEventDetail = j09DetailedShockEvents.First();
            // first is max value
            result = new[] { result, new GlogEventDetail(firstShockEventDetail).WriteStruct() }.Concat();
            // ordered by value descending
            result = j09DetailedShockEvents
               .OrderByDescending(shockDetails => shockDetails.value)
               .Where(shockEventDetail => !shockEventDetail.Equals(firstShockEventDetail))
               .Aggregate(result, (current, shockEventDetail) => new[] { current, new GlogEventDetail(shockEventDetail).WriteStruct() }.Concat());
         }
         if (maxCount <= 0)
         {
            return result;
         }
         var maxLength = maxCount * Marshal.SizeOf<GlogEventDetail>();
         // Pads with empty details, then cuts, so the block is exactly maxCount entries long. With
         // the limit of 9 and 3 details, 6 empty ones are added. With 12 details, the last 3 in
         // sorted order are dropped.
         while (result.Length < maxLength)
         {
            result = new[] { result, new GlogEventDetail(null).WriteStruct() }.Concat();
         }

         if (result.Length > maxLength)
         {
            return result.Take(maxLength).ToArray();
         }
         return result;
      }

      internal static byte[] EventItemsBytes(IEnumerable<LogShockEvent> j11LogfileShock,
         IList<LogTemperatureEvent> j12LogfileTemperature, IList<LogBatteryEvent> j13LogfileBattery,
         IList<LogTamperEvent> j14LogfileTamper, IList<LogEnvironmentalCondition> j16LogfileEnvironmentalCondition, int maxCount)
      {
         var glogEventItems = new List<GlogEventItem>();
         glogEventItems.AddShockEvents(j11LogfileShock);
         glogEventItems.AddTemperatureEvents(j12LogfileTemperature);
         glogEventItems.AddBatteryEvents(j13LogfileBattery);
         glogEventItems.AddTamperEvents(j14LogfileTamper);
         glogEventItems.AddEnvironmentalCondition(j16LogfileEnvironmentalCondition);
         var result = new byte[0];
         // Sorting by Time puts the oldest items first. On equal times the stable sort keeps
         // insertion order: shock, temperature, battery, tamper, then environmental.
         result = glogEventItems.OrderBy(item => item.Time).Aggregate
            (result, (current, glogEventItem) => new[] { current, glogEventItem.WriteStruct() }.Concat());
         if (maxCount <= 0)
         {
            return result;
         }
         var maxLength = maxCount * Marshal.SizeOf<GlogEventItem>();
         // Unlike the details block, a short item block is not padded.
         if (result.Length <= maxLength)
         {
            return result;
         }
         // Skipping from the front drops the oldest items and keeps the newest. With a limit of N
         // and N+5 items, the 5 earliest are removed.
         var skipSize = result.Length - maxLength;
         return result.Skip(skipSize).Take(maxLength).ToArray();
      }

      private static void AddShockEvents(this ICollection<GlogEventItem> glogEventItems, IEnumerable<LogShockEvent> j11LogfileShock)
      {
         // Each Add helper ignores a null list, so an absent log adds nothing.
         if (j11LogfileShock == null)
         {
            return;
         }
         foreach (var shockEvent in j11LogfileShock)
         {
            glogEventItems.Add(new GlogEventItem(shockEvent));
         }
      }

      private static void AddTemperatureEvents(this ICollection<GlogEventItem> glogEventItems, IList<LogTemperatureEvent> j12LogfileTemperature)
      {
         if (j12LogfileTemperature == null)
         {
            return;
         }
         foreach (var temperatureEvent in j12LogfileTemperature)
         {
            glogEventItems.Add(new GlogEventItem(temperatureEvent));
         }
      }

      private static void AddBatteryEvents(this ICollection<GlogEventItem> glogEventItems, IList<LogBatteryEvent> j13LogfileBattery)
      {
         if (j13LogfileBattery == null)
         {
            return;
         }
         foreach (var batteryEvent in j13LogfileBattery)
         {
            glogEventItems.Add(new GlogEventItem(batteryEvent));
         }
      }

      private static void AddTamperEvents(this ICollection<GlogEventItem> glogEventItems, IList<LogTamperEvent> j14LogfileTamper)
      {
         if (j14LogfileTamper == null)
         {
            return;
         }
         foreach (var tamperEvent in j14LogfileTamper)
         {
            glogEventItems.Add(new GlogEventItem(tamperEvent));
         }
      }

      private static void AddEnvironmentalCondition(this ICollection<GlogEventItem> glogEventItems, IList<LogEnvironmentalCondition> j16LogfileEnvironmentalCondition)
      {
         if (j16LogfileEnvironmentalCondition == null)
         {
            return;
         }
         foreach (var environmentalCondition in j16LogfileEnvironmentalCondition)
         {
            glogEventItems.Add(new GlogEventItem(environmentalCondition));
         }
      }
   }
}
