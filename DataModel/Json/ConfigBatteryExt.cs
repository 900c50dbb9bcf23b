/*
 * Wraps a battery configuration record, given directly or built from a GlogBattery, behind
 * IConfigBatteryExt; the factory methods only choose which constructor runs. Every member copes
 * with a null record: the readers yield null, the write-mask setter does nothing, and the battery
 * counts as down.
 */
using DataModel.Enums;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    internal static partial class JsonFactory
    {
        internal static IConfigBatteryExt GetBattery(ConfigBattery j04Battery)
        {
            return new ConfigBatteryExt(j04Battery);
        }

        internal static IConfigBatteryExt GetBattery(GlogBattery glogBattery)
        {
            return new ConfigBatteryExt(glogBattery);
        }

        #region ConfigBatteryExt

        private class ConfigBatteryExt : IConfigBatteryExt
        {
            private readonly ConfigBattery _j04Battery;

            ConfigBattery IConfigBatteryExt.Raw => _j04Battery;

            public bool IsValid => _j04Battery != null;

            /// <summary>
            /// With no record the battery is reported as down. Otherwise it is down once
            /// usedCapacity reaches or passes BatteryCapacity.CapacityEmpty, so an exactly equal
            /// value already counts.
            /// </summary>
            public bool IsBatteryDown => _j04Battery != null ? _j04Battery.usedCapacity >= BatteryCapacity.CapacityEmpty : true;

            internal ConfigBatteryExt(ConfigBattery j04Battery)
            {
                _j04Battery = j04Battery;
            }

            internal ConfigBatteryExt(GlogBattery glogBattery)
            {
                _j04Battery = new ConfigBattery(glogBattery);
            }

            public override string ToString()
            {
                return _j04Battery?.ToString();
            }

            public double? CurrentValue => _j04Battery?.currentValue;

            public double? UsedCapacity => _j04Battery?.usedCapacity;

            public BatteryWriteFlags? WriteMask
            {
                get { return _j04Battery?.writeMask; }
                // Assignments are dropped when no record is wrapped, so a later read still returns
                // null.
                set { if (_j04Battery != null) _j04Battery.writeMask = value; }
            }
        }

        #endregion ConfigBatteryExt
    }
}
