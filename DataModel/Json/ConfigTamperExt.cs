/*
 * Wraps a tamper configuration record behind IConfigTamperExt, built from an existing record, from
 * a GlogTamper, or from a shock-limit switch and two PIN strings. The record's duration field
 * doubles as a settings word. When its upper nibble is 0xD, the whole value is cast to
 * SettingsFlags and the PINs are taken from the light and dark thresholds. Otherwise the readers
 * return fixed fallbacks.
 */
using System;
using DataModel.Enums;
using DataModel.Extension;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    internal static partial class JsonFactory
    {
        internal static IConfigTamperExt GetTamper(ConfigTamper j05Tamper)
        {
            return new ConfigTamperExt(j05Tamper);
        }

        internal static IConfigTamperExt GetTamper(GlogTamper glogTamper)
        {
            return new ConfigTamperExt(glogTamper);
        }

        internal static IConfigTamperExt GetTamper(bool limitShockValueTo16, string displayPin, string stopPin)
        {
            return new ConfigTamperExt(limitShockValueTo16, displayPin, stopPin);
        }

        #region ConfigTamperExt

        private class ConfigTamperExt : IConfigTamperExt
        {
            private readonly ConfigTamper _j05Tamper;

            ConfigTamper IConfigTamperExt.Raw => _j05Tamper;

            public bool IsValid => _j05Tamper != null;

            /// <summary>
            /// Equality uses the decoded values; other must not be null. Two records without the
            /// settings word compare equal on these three readers, whatever their thresholds hold.
            /// </summary>
            public bool ConfigurationEquals(IConfigTamperExt other)
            {
                return
                    LimitShockValuesTo16 == other.LimitShockValuesTo16 &&
                    DisplayPin == other.DisplayPin &&
                    StopPin == other.StopPin &&
                    WriteMask == other.WriteMask;
            }

            internal ConfigTamperExt(ConfigTamper j05Tamper)
            {
                _j05Tamper = j05Tamper;
            }

            internal ConfigTamperExt(GlogTamper glogTamper)
            {
                _j05Tamper = new ConfigTamper(glogTamper);
            }

            internal ConfigTamperExt(bool limitShockValueTo16, string displayPin, string stopPin)
            {
                _j05Tamper = new ConfigTamper(limitShockValueTo16, displayPin, stopPin);
            }

            public override string ToString()
            {
                return _j05Tamper?.ToString();
            }

            /// <summary>
            /// A null record makes the masked value null and the comparison false, so the other
            /// readers can dereference the record after this check. For a duration of 0xD5 the mask
            /// gives 0xD0 and the result is true; 0xE5 gives false.
            /// </summary>
            public bool HasNewFeatures => (_j05Tamper?.duration & 0xF0) == 0xD0;

            public bool LimitShockValuesTo16
            {
                get
                {
                    // Without the settings word, shock values are reported as limited, so a
                    // missing record or any other duration value reads as true.
                    if (!HasNewFeatures)
                        return true;
                    var settingsFlags = (SettingsFlags)_j05Tamper.duration.GetValueOrDefault();
                    return !settingsFlags.HasFlag(SettingsFlags.NoShockValuesLimit);
                }
            }

            public string DisplayPin
            {
                get
                {
                    if (!HasNewFeatures)
                        return String.Empty;
                    var settingsFlags = (SettingsFlags)_j05Tamper.duration.GetValueOrDefault();
                    // The display PIN is returned only when its flag is set, by converting the
                    // light threshold with ToPinStringValue.
                    return !settingsFlags.HasFlag(SettingsFlags.DisplayPin) ? String.Empty : _j05Tamper.thresholdLight.ToPinStringValue();
                }
            }

            public string StopPin
            {
                get
                {
                    if (!HasNewFeatures)
                        return String.Empty;
                    var settingsFlags = (SettingsFlags)_j05Tamper.duration.GetValueOrDefault();
                    // Follows the same pattern as DisplayPin, using the StopPin flag and the dark
                    // threshold.
                    return !settingsFlags.HasFlag(SettingsFlags.StopPin) ? String.Empty : _j05Tamper.thresholdDark.ToPinStringValue();
                }
            }

            public TamperWriteFlags? WriteMask
            {
                get { return _j05Tamper?.writeMask; }
                set { if (_j05Tamper != null) _j05Tamper.writeMask = value; }
            }
        }

        #endregion ConfigTamperExt
    }
}
