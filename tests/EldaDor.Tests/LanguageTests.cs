/*
 * Checks the text the Language helpers give for battery states, EN 60721 classes, maintenance
 * flags, event lists and values with units. Tests that depend on number formatting swap
 * CultureInfo.CurrentCulture through InCulture, and the German event test swaps Strings.Culture;
 * both are restored in finally blocks.
 */
using System;
using System.Globalization;
using DataModel;
using DataModel.Enums;
using DataModel.Glog;
using Language;
using Xunit;

namespace EldaDor.Tests
{
    public class LanguageTests
    {
        /// <summary>
        /// Runs func under the named culture and restores the former culture even when func throws,
        /// so later tests format as before.
        /// </summary>
        private static T InCulture<T>(string name, Func<T> func)
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(name);
            try { return func(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void BatteryStatesGiveShortOrLongTextAndUnknownGivesNull()
        {
            Assert.Equal(Strings.IsFull, BatteryCapacity.States.Full.ToText(true));
            Assert.Equal(Strings.Battery100Percent, BatteryCapacity.States.Full.ToText(false));
            Assert.Equal(Strings.Is80Percent, BatteryCapacity.States.Remaining80Percent.ToText(true));
            Assert.Equal(Strings.Battery20Percent, BatteryCapacity.States.Remaining20Percent.ToText(false));
            Assert.Equal(Strings.IsLow, BatteryCapacity.States.Low.ToText(true));
            Assert.Equal(Strings.BatteryDown, BatteryCapacity.States.Down.ToText(false));
            // A capacity of CapacityEmpty falls in the Down state and gives its short text.
            Assert.Equal(Strings.IsDown, new BatteryCapacity(BatteryCapacity.CapacityEmpty).State.ToText(true));
            // Unknown has no text at all: ToText gives null.
            Assert.Null(BatteryCapacity.States.Unknown.ToText(true));
        }

        [Fact]
        public void EN60721ClassesHaveTheirTextAndAnyOtherIsOff()
        {
            Assert.Equal(Strings.EN60721Class2M4, EN60721Class.Classification2M4.ToText());
            Assert.Equal(Strings.EN60721Class2M6, EN60721Class.Classification2M6.ToText());
            // The value 0 gives the Off text.
            Assert.Equal(Strings.EN60721Off, ((EN60721Class)0).ToText());
        }

        [Fact]
        public void MaintenanceFlagsWithoutTextShowTheirNames()
        {
            Assert.Equal(Strings.MaintenanceNone, MaintenanceFlags.None.ToText());
            // A value of 4 with no text of its own comes out as the number, "4".
            Assert.Equal("4", ((MaintenanceFlags)4).ToText());
        }

        [Fact]
        public void EventStatusListsEventsInOrderJoinedWithCommaAndAnd()
        {
            // One event stands alone, two are joined with "and", three with a comma and then "and"
            // before the last.
            Assert.Equal("There are no events.", EventStatusConverter.ToText(false, false, false));
            Assert.Equal("There are humidity events.", EventStatusConverter.ToText(false, false, true));
            Assert.Equal("There are shock and humidity events.", EventStatusConverter.ToText(true, false, true));
            Assert.Equal("There are shock, temperature and humidity events.", EventStatusConverter.ToText(true, true, true));
        }

        [Fact]
        public void EventStatusInGermanJoinsPrefixesWithHyphenAndNoSpaceBeforeClosingWord()
        {
            // Strings.Culture is process-wide, so it is put back in finally for the tests that
            // follow.
            var culture = Strings.Culture;
            Strings.Culture = new CultureInfo("de-DE");
            try
            {
                // Under de-DE each listed word ends in a hyphen, and the last is joined to the
                // closing word without a space, as in humidity-events.
                Assert.Equal("There are shock-, temperature- and humidity-events.", EventStatusConverter.ToText(true, true, true));
                Assert.Equal("There are temperature-events.", EventStatusConverter.ToText(false, true, false));
            }
            finally { Strings.Culture = culture; }
        }

        [Fact]
        public void KeysGetTheirUnitOnlyWhenAsked()
        {
            // With true the key gets " in" and the unit; with false it comes back unchanged, and
            // ShockUnit gives an empty string.
            Assert.Equal("Temperature in °C", ValueUnitConverter.TemperatureKey("Temperature", true));
            Assert.Equal("Temperature", ValueUnitConverter.TemperatureKey("Temperature", false));
            Assert.Equal(" in g", ValueUnitConverter.ShockUnit(true));
            Assert.Equal(string.Empty, ValueUnitConverter.ShockUnit(false));
            Assert.Equal("Humidity in %rH", ValueUnitConverter.HumidityKey("Humidity", true));
            Assert.Equal("F in Hz", ValueUnitConverter.FrequencyKey("F", true));
            Assert.Equal("T in h", ValueUnitConverter.TimeInHoursKey("T", true));
            Assert.Equal("T in min", ValueUnitConverter.TimeInMinutesKey("T", true));
        }

        [Fact]
        public void ValuesGetFormatAndUnitOrStayNumbersWithoutUnit()
        {
            // -20.46 rounds to one decimal, -20.5; de-DE writes 1.5 g as 1,50 with two decimals;
            // 1234.5 hours gets a group separator and two decimals.
            Assert.Equal("-20.5 °C", InCulture("en-US", () => ValueUnitConverter.TemperatureValue(-20.46, false)));
            Assert.Equal("1,50 g", InCulture("de-DE", () => ValueUnitConverter.ShockValue(1.5, false)));
            Assert.Equal("75.0 %rH", InCulture("en-US", () => ValueUnitConverter.HumidityValue(75, false)));
            Assert.Equal("50 Hz", InCulture("en-US", () => ValueUnitConverter.FrequencyValue(50, false)));
            Assert.Equal("1,234.50 h", InCulture("en-US", () => ValueUnitConverter.TimeInIndustrialHoursValue(1234.5, false)));
            // Whole hours and minutes carry no separators, so these two need no set culture.
            Assert.Equal("7 h", ValueUnitConverter.TimeInHoursValue(7, false));
            Assert.Equal("15 min", ValueUnitConverter.TimeInMinutesValue(15, false));
            // With true the values stay numbers without a unit, so 2.5 and 15 compare as numbers.
            Assert.Equal(2.5, ValueUnitConverter.TemperatureValue(2.5, true));
            Assert.Equal(15, ValueUnitConverter.TimeInMinutesValue(15, true));
        }

        [Fact]
        public void RangeAndThresholdShowTheirLabelAndOneDecimal()
        {
            // Range and threshold each show their label and values with one decimal: 2 becomes 2.0
            // °C.
            Assert.Equal("Temperature range: 2.0 °C to 8.0 °C", InCulture("en-US", () => ValueUnitConverter.TemperatureRange(2, 8)));
            Assert.Equal("Humidity threshold: 80.0 %rH", InCulture("en-US", () => ValueUnitConverter.HumidityThreshold(80)));
        }

        [Fact]
        public void ActivityDurationUnderADayIsHoursFromADayOnWholeDaysAndZeroIsDisabled()
        {
            // Under 24 hours the value is in hours; 50 hours is 2 whole days, the other 2 hours
            // dropped; with true the number 2 alone comes back, and 0 gives the Disabled text.
            Assert.Equal("5 hour(s)", ValueUnitConverter.ActivityDurationValue(5, false));
            Assert.Equal("2 day(s)", ValueUnitConverter.ActivityDurationValue(50, false));
            Assert.Equal(2, ValueUnitConverter.ActivityDurationValue(50, true));
            Assert.Equal(Strings.Disabled, ValueUnitConverter.ActivityDurationValue(0, true));
            // The key names days from 24 hours on and hours below that, and 0 gives the activity
            // event interval label instead.
            Assert.Equal("Duration in day(s)", ValueUnitConverter.ActivityDurationKey("Duration", 24, true));
            Assert.Equal("Duration in hour(s)", ValueUnitConverter.ActivityDurationKey("Duration", 23, true));
            Assert.Equal(Strings.ActivityEventInterval, ValueUnitConverter.ActivityDurationKey("Duration", 0, true));
        }
    }
}
