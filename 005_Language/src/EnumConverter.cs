namespace Language
{
    public static class EnumConverter
    {
        /// <summary>
        /// The short form suits a phrase such as "battery is full"; the long form stands alone.
        /// </summary>
        public static string ToText(this DataModel.BatteryCapacity.States batteryState, bool shortText)
        {
            switch (batteryState)
            {
                case DataModel.BatteryCapacity.States.Level100:
                    return shortText ? Strings.IsFull : Strings.Battery100Percent;
                case DataModel.BatteryCapacity.States.Level80:
                    return shortText ? Strings.Is80Percent : Strings.Battery80Percent;
                case DataModel.BatteryCapacity.States.Level60:
                    return shortText ? Strings.Is60Percent : Strings.Battery60Percent;
                case DataModel.BatteryCapacity.States.Level40:
                    return shortText ? Strings.Is40Percent : Strings.Battery40Percent;
                case DataModel.BatteryCapacity.States.Level20:
                    return shortText ? Strings.Is20Percent : Strings.Battery20Percent;
                case DataModel.BatteryCapacity.States.Level0:
                    return shortText ? Strings.IsLow : Strings.Battery0Percent;
                // Level1 is the lowest state, shown as the battery being down, below Level0 which
                // reads as low.
                case DataModel.BatteryCapacity.States.Level1:
                    return shortText ? Strings.IsDown : Strings.BatteryDown;
                // Unlisted states yield null, not an empty string, so callers must handle a
                // missing text.
                default:
                    return null;
            }
        }

        public static string ToText(this DataModel.Enums.EN60721Class en60721Class)
        {
            switch (en60721Class)
            {
                case DataModel.Enums.EN60721Class.Class2M4:
                    return Strings.EN60721Class2M4;
                case DataModel.Enums.EN60721Class.Class2M5:
                    return Strings.EN60721Class2M5;
                case DataModel.Enums.EN60721Class.Class2M6:
                    return Strings.EN60721Class2M6;
                // Any other value, including unlisted classes, is shown as vibration class off.
                default:
                    return Strings.EN60721Off;
            }
        }
    }
}
