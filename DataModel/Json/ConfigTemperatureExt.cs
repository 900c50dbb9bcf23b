/*
 * Wraps a temperature configuration record behind IConfigTemperatureExt, built from an existing
 * record, from a GlogTemperature, or from thresholds, an interval and optional write flags.
 * Thresholds read as truncated whole numbers. Activity is derived from the interval, and a null
 * record or interval counts as active. SetIntervalIfNecessary rewrites the interval based on that
 * derived activity.
 */
using DataModel.Enums;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    internal static partial class JsonFactory
    {
        internal static IConfigTemperatureExt GetTemperature(ConfigTemperature j03Temperature)
        {
            return new ConfigTemperatureExt(j03Temperature);
        }

        internal static IConfigTemperatureExt GetTemperature(GlogTemperature glogTemperature)
        {
            return new ConfigTemperatureExt(glogTemperature);
        }

        internal static IConfigTemperatureExt GetTemperature(double thresholdLower, double thresholdUpper,
            int interval, TemperatureWriteFlags? writeFlags = null)
        {
            return new ConfigTemperatureExt(thresholdLower, thresholdUpper, interval, writeFlags);
        }

        #region ConfigTemperatureExt

        private class ConfigTemperatureExt : IConfigTemperatureExt
        {
            private readonly ConfigTemperature _j03Temperature;

            ConfigTemperature IConfigTemperatureExt.Raw => _j03Temperature;

            public bool IsValid => _j03Temperature != null;

            /// <summary>
            /// The interval enters the comparison only through TemperatureActive, so intervals of 5
            /// and 10 compare equal. other must not be null.
            /// </summary>
            public bool ConfigurationEquals(IConfigTemperatureExt other)
            {
                return
                    TemperatureActive == other.TemperatureActive &&
                    ThresholdLower == other.ThresholdLower &&
                    ThresholdUpper == other.ThresholdUpper &&
                    WriteMask == other.WriteMask;
            }

            internal ConfigTemperatureExt(ConfigTemperature j03Temperature)
            {
                _j03Temperature = j03Temperature;
            }

            internal ConfigTemperatureExt(GlogTemperature glogTemperature)
            {
                _j03Temperature = new ConfigTemperature(glogTemperature);
            }

            internal ConfigTemperatureExt(
                double thresholdLower, double thresholdUpper, int interval,
                TemperatureWriteFlags? writeFlags)
            {
                _j03Temperature =
                    new ConfigTemperature(thresholdLower, thresholdUpper, interval, writeFlags);
            }

            public override string ToString()
            {
                return _j03Temperature?.ToString();
            }

            /// <summary>
            /// Truncates toward zero, so 7.9 reads as 7. A null record gives 0 here and for the
            /// upper threshold.
            /// </summary>
            public int ThresholdLower => (int)(_j03Temperature?.thresholdLower ?? 0);

            public int ThresholdUpper => (int)(_j03Temperature?.thresholdUpper ?? 0);

            /// <summary>
            /// Only an explicit interval of 0 means inactive.
            /// </summary>
            public bool TemperatureActive =>
                _j03Temperature != null && _j03Temperature.interval != null ? _j03Temperature.interval != 0 : true;

            public TemperatureWriteFlags? WriteMask
            {
                get { return _j03Temperature?.writeMask; }
                set { if (_j03Temperature != null) _j03Temperature.writeMask = value; }
            }

            public void SetIntervalIfNecessary()
            {
                // Runs only when the record exists and is active: a null interval or an interval
                // of 10 becomes 5, while 0 stays 0, so inactive records are never switched on.
                if (TemperatureActive && _j03Temperature != null) _j03Temperature.interval = 5;
            }
        }

        #endregion ConfigTemperatureExt
    }
}
