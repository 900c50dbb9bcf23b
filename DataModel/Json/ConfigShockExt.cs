/*
 * Wraps a shock configuration record behind IConfigShockExt, built from an existing record, from a
 * GlogShock, or from individual settings with an optional customer character. Several readers
 * unpack packed fields. sensingAxes carries the active-axes bits and, in bits 6 and 7, the
 * classification. tiltInterval carries a customer character only when fallDuration holds a marker
 * value from Globals. Zero or null values fall back to fixed defaults, and ConfigurationEquals
 * compares the unpacked results.
 */
using DataModel.Enums;
using DataModel.Glog;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DataModel.Json
{
    internal static partial class JsonFactory
    {
        internal static IConfigShockExt GetShock(ConfigShock j02Shock)
        {
            return new ConfigShockExt(j02Shock);
        }

        internal static IConfigShockExt GetShock(GlogShock glogShock)
        {
            return new ConfigShockExt(glogShock);
        }

        internal static IConfigShockExt GetShock(bool isShockActive, int shockDatarate, double shockDuration, double shockThreshold,
            EN60721Class en60721Classification)
        {
            return new ConfigShockExt(isShockActive, shockDatarate, shockDuration, shockThreshold, en60721Classification);
        }

        internal static IConfigShockExt GetShock(bool isShockActive, int shockDatarate, double shockDuration, double shockThreshold,
            EN60721Class en60721Classification, char customerId)
        {
            return new ConfigShockExt(isShockActive, shockDatarate, shockDuration, shockThreshold, en60721Classification, customerId);
        }

        #region ConfigShockExt

        private class ConfigShockExt : IConfigShockExt
        {
            private readonly ConfigShock _j02Shock;

            ConfigShock IConfigShockExt.Raw => _j02Shock;

            public bool IsValid => _j02Shock != null;

            /// <summary>
            /// Compares decoded values; other must not be null. PowerDown is not part of the
            /// comparison, and records that differ only in sensingAxes bits 2 to 5 compare equal.
            /// </summary>
            public bool ConfigurationEquals(IConfigShockExt other)
            {
                return
                    IsShockActive == other.IsShockActive &&
                    Datarate == other.Datarate &&
                    Duration == other.Duration &&
                    Threshold == other.Threshold &&
                    EN60721Classification == other.EN60721Classification &&
                    CloudCustomerId == other.CloudCustomerId &&
                    WriteMask == other.WriteMask;
            }

            internal ConfigShockExt(ConfigShock j02Shock)
            {
                _j02Shock = j02Shock;
            }

            internal ConfigShockExt(GlogShock glogShock)
            {
                _j02Shock = new ConfigShock(glogShock);
            }

            internal ConfigShockExt(bool isShockActive, int shockDatarate, double shockDuration,
                double shockThreshold, EN60721Class en60721Classification)
            {
                _j02Shock = new ConfigShock(isShockActive, shockDatarate, shockDuration, shockThreshold, en60721Classification);
            }

            internal ConfigShockExt(bool isShockActive, int shockDatarate, double shockDuration,
                double shockThreshold, EN60721Class en60721Classification, char customerId)
            {
                _j02Shock = new ConfigShock(isShockActive, shockDatarate, shockDuration, shockThreshold, en60721Classification, customerId);
            }

            public override string ToString()
            {
                return _j02Shock?.ToString();
            }

            /// <summary>
            /// Both zero and a null record fall back to 100. Duration below does the same with 40,
            /// so a stored 0 is never read back.
            /// </summary>
            public int Datarate => _j02Shock != null && _j02Shock.datarate != 0 ? _j02Shock.datarate : 100;

            public double Duration => _j02Shock != null && _j02Shock.duration != 0 ? _j02Shock.duration : 40;

            /// <summary>
            /// Active when either of the two low bits is set; with no record or no sensingAxes it
            /// counts as active. For example, 0x04 reads as inactive and 0x41 as active.
            /// </summary>
            public bool IsShockActive => _j02Shock?.sensingAxes != null ? (_j02Shock.sensingAxes.Value & 0x03) != 0 : true;

            public EN60721Class EN60721Classification
            {
                get
                {
                    if (_j02Shock?.sensingAxes != null)
                    {
                        // Masking with 0xc0 keeps bits 6 and 7, and shifting by 6 yields 0 to 3.
                        // So 0xC1 gives 3, read as 2M6, and 0x41 gives 1, read as 2M4; the default
                        // branch covers 0.
                        int classificationBits = (_j02Shock.sensingAxes.Value & 0xc0) >> 6;
                        switch (classificationBits)
                        {
                            default:
                                return EN60721Class.ClassificationNone;
                            case 1:
                                return EN60721Class.Classification2M4;
                            case 2:
                                return EN60721Class.Classification2M5;
                            case 3:
                                return EN60721Class.Classification2M6;
                        }
                    }
                    else
                    {
                        return EN60721Class.ClassificationNone;
                    }
                }
            }
            public bool PowerDown => _j02Shock?.powerdown ?? false;

            public double Threshold => _j02Shock?.threshold ?? 0;

            public string CloudCustomerId
            {
                get
                {
                    // The character is taken only when both fields are present and fallDuration
                    // equals the marker value in Globals. Otherwise tiltInterval is ignored here
                    // and the result is empty.
                    if (_j02Shock?.tiltInterval != null && _j02Shock?.fallDuration != null && _j02Shock?.fallDuration == Globals.ShockFallDurationToUseTiltIntervalAsCloudSetting)
                    {
                        // The low seven bits become one character: a tiltInterval of 0xC1 masks to
                        // 0x41 and yields "A".
                        return ((char)(_j02Shock.tiltInterval & 0x7f)).ToString();
                    }
                    return string.Empty;
                }
            }

            public ShockWriteFlags? WriteMask
            {
                get { return _j02Shock?.writeMask; }
                set { if (_j02Shock != null) _j02Shock.writeMask = value; }
            }
        }

        #endregion ConfigShockExt
    }
}
