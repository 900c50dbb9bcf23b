using System.Collections.Generic;
using Newtonsoft.Json;

namespace DataModel.Json
{
    /// <summary>
    /// json string of a complete log file without logged events.
    /// 
    /// wikipedia of json - letters https://en.wikipedia.org/wiki/List_of_XML_and_HTML_character_entity_references#Latin_Extended-B
    /// </summary>
    internal class RawJson
    {
        /// <summary>
        /// Defaults to the BelmetecGlog name, so a file without a Sensor field still reads as that
        /// sensor type.
        /// </summary>
        public string Sensor { get; set; } = SensorType.BelmetecGlog.ToString();

        /// <summary>
        /// Parameterless constructor for Json.NET; every section it does not find in the JSON stays
        /// null.
        /// </summary>
        [JsonConstructor]
        public RawJson() { }

        /// <summary>
        /// Stored as a plain string; this class does not check it.
        /// </summary>
        public string MagicNumber { get; set; }

        /// <summary>
        /// The property names are the JSON keys, so renaming one stops that section from being read
        /// from or written to existing files.
        /// </summary>
        public VariousInfo j00Various { get; set; }
        public LogSummary j00LogSummary { get; set; }
        public ConfigInfo j01Info { get; set; }

        /// <summary>
        /// 0 or 1. | 1=active number 02
        /// </summary>
        public ConfigShock j02Shock { get; set; }

        /// <summary>
        /// 0-9 sets activity | 3=active number 03;6=important number 03
        /// </summary>
        public ConfigTemperature j03Temperature { get; set; }
        /// <summary>
        /// Shares the 03 number with j03Temperature; each has its own JSON key, and either may be
        /// null.
        /// </summary>
        public ConfigClimate j03Climate { get; set; }

        /// <summary>
        /// 0 or 1 | 4=activity level number 04
        /// </summary>
        public ConfigBattery j04Battery { get; set; }
        /// <summary>
        /// Tamper settings, matching the j14LogfileTamper event list.
        /// </summary>
        public ConfigTamper j05Tamper { get; set; }
        /// <summary>
        /// Extended data settings; ToString lists it only when present.
        /// </summary>
        public ConfigExtendedData j06ExtendedData { get; set; }

        /// <summary>
        /// information about the location where the key-files have been set-up
        /// </summary>
        public LogLocation j20ActivationLocation { get; set; }

        /// <summary>
        /// list of locations, this key has been visited since its setup as BelmetecGlog key
        /// </summary>
        public List<LogLocation> j20Locations { get; set; }

        /// <summary>
        /// Header for the event lists j11 to j16; ToString shows it in full, but shows the lists
        /// only as counts.
        /// </summary>
        public LogFileInfo j10LogFileInfo { get; set; }
        /// <summary>
        /// Every event list may be null when the file has none; ToString skips null lists and does
        /// not count them as empty.
        /// </summary>
        public List<LogShockEvent> j11LogfileShock { get; set; }
        public List<LogTemperatureEvent> j12LogfileTemperature { get; set; }
        public List<LogBatteryEvent> j13LogfileBattery { get; set; }
        public List<LogTamperEvent> j14LogfileTamper { get; set; }
        /// <summary>
        /// Numbered 16; there is no list numbered 15 in this class.
        /// </summary>
        public List<LogEnvironmentalCondition> j16LogfileEnvironmentalCondition { get; set; }

        /// <summary>
        /// Detailed shock list; LogSummary.HasShockDetails marks files that have it.
        /// </summary>
        public List<LogShockEventDetails> j09DetailedShockEvents { get; set; }

        /// <summary>
        /// Diagnostic text; j20ActivationLocation, MagicNumber and the two j00 sections are never
        /// printed.
        /// </summary>
        public override string ToString()
        {
            // j01Info and j02Shock always print a heading, even when null, while the later
            // sections print only when present.
            return
                $"\nSensor: '{Sensor}' " +
                $"\nj01Info:\n{j01Info?.ToString()}" +
                $"j02Shock:\n{j02Shock?.ToString()}" +
                (j03Temperature == null ? "" : $"j03Temperature:\n{j03Temperature?.ToString()}") +
                (j03Climate == null ? "" : $"j03Climate:\n{j03Climate?.ToString()}") +
                (j04Battery == null ? "" : $"j04Battery:\n{j04Battery?.ToString()}") +
                (j05Tamper == null ? "" : $"j05Tamper:\n{j05Tamper?.ToString()}") +
                (j06ExtendedData == null ? "" : $"j06ExtendedData:\n{j06ExtendedData?.ToString()}") +
                (j10LogFileInfo == null ? "" : $"j10LogFileInfo:\n{j10LogFileInfo?.ToString()}") +
                (j11LogfileShock == null ? "" : $"j11LogfileShock with {j11LogfileShock.Count} items\n") +
                (j12LogfileTemperature == null ? "" : $"j12LogfileTemperature with {j12LogfileTemperature.Count} items\n") +
                (j13LogfileBattery == null ? "" : $"j13LogfileBattery with {j13LogfileBattery.Count} items\n") +
                (j14LogfileTamper == null ? "" : $"j14LogfileTamper with {j14LogfileTamper.Count} items\n") +
                (j16LogfileEnvironmentalCondition == null ? "" : $"j16LogfileLogEnvironmentalCondition with {j16LogfileEnvironmentalCondition.Count} items\n") +
                (j09DetailedShockEvents == null ? "" : $"j09DetailedShockEvents with {j09DetailedShockEvents.Count} items\n") +
                (j20Locations == null ? "" : $"j20Locations with {j20Locations.Count} items\n");
        }
    }
}
