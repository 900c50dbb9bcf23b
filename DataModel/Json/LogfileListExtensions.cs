/*
 * Extension methods that sort each kind of log event sequence into a new list, by timeStamp first
 * and then by a tie-breaker where the record has a magnitude. OrderBy is stable, so records equal
 * on every key keep their input order. The source sequence is not changed.
 */
using System.Collections.Generic;
using System.Linq;

namespace DataModel.Json
{
   internal static class LogfileListExtensions
   {
      internal static IList<LogShockEventDetails> Ordered(this IEnumerable<LogShockEventDetails> j09DetailedShockEvents)
      {
         // Details without a timestamp sort to the front; on equal times the larger value comes
         // first.
         return j09DetailedShockEvents.OrderBy(item => item.timeStamp).ThenByDescending(item => item.value).ToList();
      }

      internal static IList<LogShockEvent> Ordered(this IEnumerable<LogShockEvent> j11LogfileShock)
      {
         // On equal timestamps the shock event with the larger VectorSum comes first.
         return j11LogfileShock.OrderBy(item => item.timeStamp).ThenByDescending(item => item.VectorSum).ToList();
      }

      internal static IList<LogTemperatureEvent> Ordered(this IEnumerable<LogTemperatureEvent> j12LogfileTemperature)
      {
         return j12LogfileTemperature.OrderBy(item => item.timeStamp).ToList();
      }

      internal static IList<LogBatteryEvent> Ordered(this IEnumerable<LogBatteryEvent> j13LogfileBattery)
      {
         return j13LogfileBattery.OrderBy(item => item.timeStamp).ToList();
      }

      internal static IList<LogTamperEvent> Ordered(this IEnumerable<LogTamperEvent> sensorDataJ14LogfileTamper)
      {
         return sensorDataJ14LogfileTamper.OrderBy(item => item.timeStamp).ToList();
      }

      internal static IList<LogEnvironmentalCondition> Ordered(this IEnumerable<LogEnvironmentalCondition> j16LogfileEnvironmentalCondition)
      {
         // Ties on timestamp are broken by sensor ascending, then by higher temperature, then by
         // higher humidity, so readings taken at the same moment have a fixed order.
         return j16LogfileEnvironmentalCondition.OrderBy(item => item.timeStamp).ThenBy(item => item.sensor).ThenByDescending(item => item.temperature).ThenByDescending(item => item.humidity).ToList();
      }

      internal static IList<LogLocation> Ordered(this IEnumerable<LogLocation> sensorDataLogLocation)
      {
         return sensorDataLogLocation.OrderBy(item => item.timeStamp).ToList();
      }
   }
}
