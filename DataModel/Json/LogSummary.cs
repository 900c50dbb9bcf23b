using Newtonsoft.Json;

namespace DataModel.Json
{
    /// <summary>
    /// json string of a logfile summary.
    /// </summary>
    public class LogSummary
    {
        /// <summary>
        /// Parameterless constructor for Json.NET; every flag starts false and every count starts
        /// zero, so a missing JSON field means no events of that kind.
        /// </summary>
        [JsonConstructor]
        public LogSummary() { }

        /// <summary>
        /// Gets or sets a value indicating whether logfile has shock events.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has shock events; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// v5+
        /// </remarks>
        public bool HasShockEvents { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how often this logfile has shock events.
        /// </summary>
        public int ShockEventsCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether logfile has more detailed shock information.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has more detailed shock information; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// v8+
        /// </remarks>
        public bool HasShockDetails { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how often thus logfile has detailed shock information.
        /// </summary>
        public int ShockDetailsCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether logfile has temperature events.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has temperature events; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// v5+
        /// </remarks>
        public bool HasTemperatureEvents { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how often this logfile has temperature events.
        /// </summary>
        public int TemperatureEventsCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether logfile has humidity events.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has humidity events; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// v5+
        /// </remarks>
        public bool HasHumidityEvents { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how often this logfile has humidity events.
        /// </summary>
        public int HumidityEventsCount { get; set; }

        /// <summary>
        /// Gets a value indicating whether logfile has any events.
        /// </summary>
        /// <remarks>
        /// v5+
        /// </remarks>
        [JsonIgnore]
        public bool HasAnyEvents { get => 
                HasShockEvents 
                || HasShockDetails 
                || HasTemperatureEvents
                || HasHumidityEvents; }

        /// <summary>
        /// Gets a value indicating whether no event are stored in logfile. 
        /// Useful if the load operation deliverd no data.
        /// </summary>
        [JsonIgnore]
        public bool HasNoEvents => !HasAnyEvents;
    }
}
