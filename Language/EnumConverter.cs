/*
 * Extension methods that turn three enum types into display text from Strings. Battery states have
 * a short and a long wording, and states not listed give null. EN60721 classes fall back to the
 * off text. Maintenance flags other than None show the enum's own name.
 */
namespace Language
{
    public static class EnumConverter
    {
        /// <summary>
        /// shortText selects the Is... string for each state and false selects the Battery...
        /// string; for example, Remaining60Percent with true returns Strings.Is60Percent and with
        /// false returns Strings.Battery60Percent.
        /// </summary>
        public static string ToText(this DataModel.BatteryCapacity.States batteryState, bool shortText)
        {
            switch (batteryState)
            {
                case DataModel.BatteryCapacity.States.Full:
                    return shortText ? Strings.IsFull : Strings.Battery100Percent;
                case DataModel.BatteryCapacity.States.Remaining80Percent:
                    return shortText ? Strings.Is80Percent : Strings.Battery80Percent;
                case DataModel.BatteryCapacity.States.Remaining60Percent:
                    return shortText ? Strings.Is60Percent : Strings.Battery60Percent;
                case DataModel.BatteryCapacity.States.Remaining40Percent:
                    return shortText ? Strings.Is40Percent : Strings.Battery40Percent;
                case DataModel.BatteryCapacity.States.Remaining20Percent:
                    return shortText ? Strings.Is20Percent : Strings.Battery20Percent;
                case DataModel.BatteryCapacity.States.Low:
                    // In the long form, Low uses the zero-percent text rather than a separate low
                    // text.
                    return shortText ? Strings.IsLow : Strings.Battery0Percent;
                // Down is the lowest state, shown as the battery being down, below Low which
                // reads as low.
                case DataModel.BatteryCapacity.States.Down:
                    return shortText ? Strings.IsDown : Strings.BatteryDown;
                // Any state not listed above yields null, so callers must be ready for a missing
                // text.
                default:
                    return null;
            }
        }

        public static string ToText(this DataModel.Enums.EN60721Class en60721Class)
        {
            switch (en60721Class)
            {
                case DataModel.Enums.EN60721Class.Classification2M4:
                    return Strings.EN60721Class2M4;
                case DataModel.Enums.EN60721Class.Classification2M5:
                    return Strings.EN60721Class2M5;
                case DataModel.Enums.EN60721Class.Classification2M6:
                    return Strings.EN60721Class2M6;
                // Every other value, including one outside the three listed classifications, reads
                // as the off text rather than as null.
                default:
                    return Strings.EN60721Off;
            }
        }

        public static string ToText(this DataModel.Glog.MaintenanceFlags maintenanceFlags)
        {
            switch (maintenanceFlags)
            {
                case DataModel.Glog.MaintenanceFlags.None:
                    return Strings.MaintenanceNone;
                // Flags without a text of their own show their names.
                default:
                    return maintenanceFlags.ToString();
            }
        }
    }
}
