/*
 * Base for events shown in HTML. It carries time zone shift fields that
 * SetDaylightSavingProperties fills from a TimeZoneInfo for one moment.
 */
using System;
using Newtonsoft.Json;

namespace DataModel.Json
{
    public class LogHtmlBaseEvent
    {
        // additional infos as needed for html display
        public int? shiftMinutesTimeZone { get; set; }
        public int? shiftMinutesDaylightSaving { get; set; }
        public bool? isAmbiguousTime { get; set; }

        public void SetDaylightSavingProperties(System.TimeZoneInfo timeZoneInfo, System.DateTime dateTime)
        {
            if (timeZoneInfo.IsAmbiguousTime(dateTime))
            {
                isAmbiguousTime = true;
            }
            shiftMinutesTimeZone = (int)timeZoneInfo.BaseUtcOffset.TotalMinutes;
            // The daylight part is the offset beyond the base, e.g. a base of +60 and a current
            // offset of +120 give 60. isAmbiguousTime is only ever set to true, never cleared.
            shiftMinutesDaylightSaving = (int?) (timeZoneInfo.GetUtcOffset(dateTime).TotalMinutes - shiftMinutesTimeZone);
        }

    }
}
