/*
 * Json.NET data holders for a geographic position and for optional flags, a location and raw
 * payload bytes kept with sensor data.
 */
using Newtonsoft.Json;

namespace DataModel.Json
{
   public class GeoLocation
   {
      /// <summary>
      /// Marks the parameterless constructor for Json.NET, which then fills the properties through
      /// their setters.
      /// </summary>
      [JsonConstructor]
      public GeoLocation() { }

      /// <summary>
      /// Accuracy and Altitude stay null here.
      /// </summary>
      public GeoLocation(double latitude, double longitude)
      {
         Latitude = latitude;
         Longitude = longitude;
      }

      public GeoLocation(double latitude, double longitude, double altitude, float accuracy)
         : this(latitude, longitude)
      {
         Accuracy = accuracy;
         Altitude = altitude;
      }

      public float? Accuracy { get; set; }

      public double? Altitude { get; set; }

      public double Latitude { get; set; }

      public double Longitude { get; set; }
   }

   public class VariousInfo
   {
      public bool? hasNewEvents { get; set; }

      public bool? isUploaded { get; set; }

      public GeoLocation GeoLocation { get; set; }

      public byte[] Payload { get; set; }
   }
}
