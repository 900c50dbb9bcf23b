/*
 * Wraps an extended operational-data record behind IConfigExtendedDataExt, created from an
 * existing record, from a GlogExtData00, or from BLE and hysteresis settings handed to
 * ConfigExtendedData. When the record is null, the readers fall back to fixed values.
 * ConfigurationEquals compares those effective values together with the write mask. IsClean
 * separately reports whether a record carries none of five further fields.
 */
using DataModel.Enums;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    internal static partial class JsonFactory
    {
        internal static IConfigExtendedDataExt GetExtendedData(ConfigExtendedData j06ExtendedData)
        {
            return new ConfigExtendedDataExt(j06ExtendedData);
        }

        internal static IConfigExtendedDataExt GetExtendedData(GlogExtData00 glogExtendedData)
        {
            return new ConfigExtendedDataExt(glogExtendedData);
        }

        internal static IConfigExtendedDataExt GetExtendedData(bool bleCommunicationIsActive,
            double temperatureHysteresis, double humidityHysteresis, OperationalDataWriteFlags? writeFlags = null)
        {
            return new ConfigExtendedDataExt(bleCommunicationIsActive, temperatureHysteresis, humidityHysteresis,
                writeFlags);
        }

        #region ConfigExtendedDataExt

        private class ConfigExtendedDataExt : IConfigExtendedDataExt
        {
            private readonly ConfigExtendedData _j06ExtendedData;

            ConfigExtendedData IConfigExtendedDataExt.Raw => _j06ExtendedData;

            public bool IsValid => _j06ExtendedData != null;

            /// <summary>
            /// Only BLE activity, both hysteresis values and the write mask are compared, so the
            /// five fields tested by IsClean do not affect equality. other must not be null. The
            /// hysteresis doubles are compared exactly.
            /// </summary>
            public bool ConfigurationEquals(IConfigExtendedDataExt other)
            {
                return
                    BleCommunicationIsActive == other.BleCommunicationIsActive &&
                    TemperatureHysteresis == other.TemperatureHysteresis &&
                    HumidityHysteresis == other.HumidityHysteresis &&
                    WriteMask == other.WriteMask;
            }

            /// <summary>
            /// True for a null record. Otherwise it is true only if all five listed fields are
            /// null; a single set field, such as a gear ratio, makes it false.
            /// </summary>
            public bool IsClean =>
                _j06ExtendedData == null ||
                (_j06ExtendedData.RotationalSpeedRangeUpper == null &&
                 _j06ExtendedData.GearRatio == null &&
                 _j06ExtendedData.MaintenanceInterval == null &&
                 _j06ExtendedData.MaintenanceEarlyWarningLevel == null &&
                 _j06ExtendedData.MaintenanceWarningLevel == null);

            internal ConfigExtendedDataExt(ConfigExtendedData j06ExtendedData)
            {
                _j06ExtendedData = j06ExtendedData;
            }

            internal ConfigExtendedDataExt(GlogExtData00 glogExtendedData)
            {
                _j06ExtendedData = new ConfigExtendedData(glogExtendedData);
            }

            internal ConfigExtendedDataExt(bool bleCommunicationIsActive,
                double temperatureHysteresis, double humidityHysteresis, OperationalDataWriteFlags? writeFlags)
            {
                _j06ExtendedData = new ConfigExtendedData(bleCommunicationIsActive, temperatureHysteresis,
                    humidityHysteresis, writeFlags);
            }

            public override string ToString()
            {
                return _j06ExtendedData?.ToString();
            }

            public bool BleCommunicationIsActive => _j06ExtendedData?.BleCommunicationIsActive ?? false;

            /// <summary>
            /// A null record yields 0.5 here and 4.1 for humidity, and these fallbacks also enter
            /// ConfigurationEquals. A null-backed wrapper therefore equals a record holding exactly
            /// these values with BLE off and no write mask.
            /// </summary>
            public double TemperatureHysteresis => _j06ExtendedData?.TemperatureHysteresis ?? 0.5;

            public double HumidityHysteresis => _j06ExtendedData?.HumidityHysteresis ?? 4.1;

            public OperationalDataWriteFlags? WriteMask
            {
                get { return _j06ExtendedData?.WriteMask; }
                set { if (_j06ExtendedData != null) _j06ExtendedData.WriteMask = value; }
            }
        }

        #endregion ConfigExtendedDataExt
    }
}
