/*
 * Builds one sentence naming which of three event kinds (shock, temperature, humidity) are
 * present, or a fixed no-events text when none are. The present kinds' prefixes are joined so that
 * the last two share the " and " separator and earlier ones take commas. Under a German culture
 * each prefix gets a trailing hyphen, and no space comes before the closing text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Language
{
    public static class EventStatusConverter
    {
        public static string ToText(bool hasShockEvents, bool hasTemperatureEvents, bool hasHumidityEvents)
        {
            if (!hasShockEvents && !hasTemperatureEvents && !hasHumidityEvents)
                return Strings.HasNoEvents;

            var eventsTexts = EventTextList(hasShockEvents, Strings.EventPrefixShock,
                hasTemperatureEvents, Strings.EventPrefixTemperature,
                hasHumidityEvents, Strings.EventPrefixHumidity);

            // A null Strings.Culture counts as not German, so no hyphen is used.
            var useHyphen = Strings.Culture != null && Strings.Culture.TwoLetterISOLanguageName.Equals("de", StringComparison.OrdinalIgnoreCase);

            return eventsTexts.BuildEventStateText(Strings.ThereAre, useHyphen, " " + Strings.And + " ", Strings.EventsAvailable);
        }

        private static string BuildEventStateText(this IEnumerable<string> eventTextList,
            string txtThereAre, bool useHyphen, string lastSeparator, string txtEventsAvailable)
        {
            var events = eventTextList.Aggregate(string.Empty, (current, eventText) =>
                current.AddEvent(eventText, useHyphen, lastSeparator));
            // In hyphen mode the last prefix ends in "-" and joins directly onto the closing text.
            return txtThereAre + " " + events + (useHyphen ? "" : " ") + txtEventsAvailable;
        }

        private static IEnumerable<string> EventTextList(bool hasShockEvents, string txtShock,
            bool hasTemperatureEvents, string txtTemperature,
            bool hasHumidityEvents, string txtHumidity)
        {
            // The names are added in reverse because AddEvent puts each new name in front; all
            // three flags give [H, T, S] and the result reads "S, T and H".
            var eventsTexts = new List<string>();
            if (hasHumidityEvents) eventsTexts.Add(txtHumidity);
            if (hasTemperatureEvents) eventsTexts.Add(txtTemperature);
            if (hasShockEvents) eventsTexts.Add(txtShock);

            return eventsTexts;
        }

        private static string AddEvent(this string value, string eventName, bool useHyphen, string lastSeparator)
        {
            eventName += useHyphen ? "-" : "";
            if (string.IsNullOrEmpty(value))
                return eventName;
            // Once the " and " separator is present, any further name is joined with a comma
            // instead.
            if (value.Contains(lastSeparator))
                return eventName + ", " + value;
            return eventName + lastSeparator + value;
        }
    }
}
