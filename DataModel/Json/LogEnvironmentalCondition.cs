/*
 * Environmental reading log entry holding a timestamp, a type, a sensor number, a temperature and
 * a humidity, built by Newtonsoft.Json through the empty constructor or copied from a
 * GlogEventItem. Value equality compares all five fields, GetHashCode mixes the same five, and the
 * == and != operators route through object.Equals so null operands are handled before the typed
 * comparison runs.
 */
using System;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
	public class LogEnvironmentalCondition : LogBaseEvent, IEquatable<LogEnvironmentalCondition>
    {
        [JsonConstructor]
        public LogEnvironmentalCondition()
        { }

        public LogEnvironmentalCondition(GlogEventItem eventItem)
        {
            timeStamp = eventItem.Time;
            type = eventItem.Type;
            sensor = eventItem.EnvironmentalConditionSensor;
            temperature = eventItem.EnvironmentalConditionTemperature;
            humidity = eventItem.EnvironmentalConditionHumidity;
        }

        public bool Equals(LogEnvironmentalCondition other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Doubles are compared exactly, so temperatures of 21.45 and 21.4500001 count as
            // different.
            return timeStamp.Equals(other.timeStamp) &&
                   type.Equals(other.type) &&
                   sensor.Equals(other.sensor) &&
                   temperature.Equals(other.temperature) &&
                   humidity.Equals(other.humidity);
        }
        public override bool Equals(object other)
        {
            return other?.GetType() == GetType() && Equals((LogEnvironmentalCondition)other);
        }
        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies by 397 and XORs in the next field, unchecked so overflow
                // wraps instead of throwing.
                var hashCode = timeStamp.GetHashCode();
                hashCode = (hashCode * 397) ^ type.GetHashCode();
                hashCode = (hashCode * 397) ^ sensor.GetHashCode();
                hashCode = (hashCode * 397) ^ temperature.GetHashCode();
                hashCode = (hashCode * 397) ^ humidity.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(LogEnvironmentalCondition left, LogEnvironmentalCondition right)
        {
            // Two nulls are equal, one null is not, and otherwise the virtual Equals(object)
            // decides.
            return Equals(left, right);
        }

        public static bool operator !=(LogEnvironmentalCondition left, LogEnvironmentalCondition right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // N1 rounds to one decimal for display, e.g. 21.46 prints as 21.5, while equality
            // still uses the full value.
            return $"  timeStamp: {timeStamp}, type: {type}, , sensor: #{sensor}, temperature: {temperature:N1}, humidity: {humidity:N1}\n";
        }


        public int sensor { get; set; }

        public double temperature { get; set; }
        public double humidity { get; set; }
    }
}
