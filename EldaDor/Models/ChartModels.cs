/*
 * Models time-series chart data and a day-based view window over it. ChartItem turns a timestamp
 * into local time plus a fixed-format x label. ChartDataModel wraps the items in a ChartItemList,
 * snaps the data range to whole days and keeps a window of 7, 5 or 3 days that can be paged or
 * zoomed. ChartData is the output: the items inside the current window plus the y range of the
 * full list. Paging and zooming change only ChartStartTimestamp and ChartEndTimestamp, so
 * ChartData must be read again after each change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Language;

using Newtonsoft.Json;


namespace EldaDor.Models;


public class ChartItem
{
    public ChartItem(DateTime timestamp, double yValue)
    {
        // ToLocalTime treats a Kind of Unspecified as UTC. The label is then the local time in
        // day.month.year hour:minute:second form, using the invariant culture.
        Timestamp = timestamp.ToLocalTime();
        x = Timestamp.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        y = yValue;
    }


    /// <summary>
    /// Leaves Timestamp at DateTime.MinValue, so an item built this way carries only the label and
    /// the value.
    /// </summary>
    public ChartItem(string xValue, double yValue)
    {
        x = xValue;
        y = yValue;
    }


    /// <summary>
    /// Kept out of Newtonsoft JSON output, so a serialized item has only x and y.
    /// </summary>
    [JsonIgnore]
    public DateTime Timestamp { get; }

    public string x { get; }

    public double y { get; }
}


public class ChartData
{
    /// <summary>
    /// StepSize is optional, and ChartDataModel never passes one.
    /// </summary>
    public ChartData(ChartItem[] chartItems, double minY, double maxY, double? stepSize = null)
    {
        Items = chartItems;
        MinY = minY;
        MaxY = maxY;
        StepSize = stepSize;
    }

    public ChartItem[] Items { get; }

    public double MinY { get; }

    public double MaxY { get; }

    public double? StepSize { get; }
}


public class ChartDataModel
{
    /// <summary>
    /// Zoom levels run 7, 5 and 3 days in steps of ZoomStepTimespanInDays, and the window starts at
    /// the widest.
    /// </summary>
    private const int ZoomMaxChartTimespanInDays = 7;
    private const int ZoomMinChartTimespanInDays = 3;
    private const int ZoomStepTimespanInDays = 2;

    private readonly TimeSpan _itemsTimespan;
    private readonly TimeSpan _timespanOneDay = TimeSpan.FromDays(1);
    private readonly ChartItemList _chartItemList;
    private readonly DateTime _itemsStartTimestamp;
    private readonly DateTime _itemsEndTimestamp;

    private int _chartTimespanInDays = ZoomMaxChartTimespanInDays;


    public ChartDataModel(List<ChartItem> chartItemList)
    {
        _chartItemList = new ChartItemList(chartItemList);

        if (_chartItemList.Items != null && _chartItemList.Items.Any())
        {
            // Both bounds are snapped to midnight, the end to the midnight after the last item's
            // day, so the data range covers whole days.
            _itemsStartTimestamp = GetStartOfTheDay(_chartItemList.StartTimestamp);
            _itemsEndTimestamp = GetStartOfTheDay(_chartItemList.EndTimestamp) + _timespanOneDay;
            // This is one day longer than the snapped range. For example, a first item on day 1
            // and a last item on day 3 give bounds of day 1 00:00 to day 4 00:00 and a timespan of
            // 4 days.
            _itemsTimespan = _itemsEndTimestamp + _timespanOneDay - _itemsStartTimestamp;
            ChartStartTimestamp = _itemsStartTimestamp;
            ChartEndTimestamp = _itemsEndTimestamp;

            // With at least 7 days of data, the window shows the last 7 days ending at the data
            // end. With less, ExpandTimespan widens the window to 7 days, reaching past the data
            // bounds.
            if (ChartTimeSpan >= TimeSpan.FromDays(_chartTimespanInDays))
            {
                ChartStartTimestamp = ChartEndTimestamp - TimeSpan.FromDays(_chartTimespanInDays);
            }
            else
            {
                ExpandTimespan();
            }
        }
    }



    public ChartData? ChartData
    {
        get
        {
            if (_chartItemList.Items == null)
                return null;

            // SkipWhile and TakeWhile cut one contiguous run, so the result equals the items in
            // [start, end) only for a time-sorted list. MinY and MaxY stay those of the whole
            // list.
            return new ChartData(
                _chartItemList.Items
                .SkipWhile(chartItem => chartItem.Timestamp < ChartStartTimestamp)
                .TakeWhile(chartItem => chartItem.Timestamp < ChartEndTimestamp)
                .Select(chartItem => new ChartItem(chartItem.Timestamp, chartItem.y))
                .ToArray(),
                _chartItemList.MinY,
                _chartItemList.MaxY
            );
        }
    }

    public DateTime ChartStartTimestamp { get; private set; }
    public DateTime ChartEndTimestamp { get; private set; }

    public double LeadingSpace
    {
        get
        {
            // LeadingSpace, VisibleSpace and TrailingSpace give the whole days of data before,
            // inside and after the window. Negative gaps are clamped to 0.
            int days = (ChartStartTimestamp - _itemsStartTimestamp).Days;

            return days < 0 ? 0 : (double)days;
        }
    }

    public double VisibleSpace => ChartTimeSpan.Days;

    public double TrailingSpace
    {
        get
        {
            int days = (_itemsEndTimestamp - ChartEndTimestamp).Days;

            return days < 0 ? 0 : (double)days;
        }
    }

    public string ChartCurrentTimespanString => $"{_chartTimespanInDays} {Strings.Days}";

    public bool ChartTimespanPrevExecutable => ChartStartTimestamp > _itemsStartTimestamp;

    public bool ChartTimespanNextExecutable => ChartEndTimestamp < _itemsEndTimestamp;

    public bool ChartTimespanZoomOutExecutable => _chartTimespanInDays < ZoomMaxChartTimespanInDays;

    public bool ChartTimespanZoomInExecutable => _chartTimespanInDays > ZoomMinChartTimespanInDays;


    /// <summary>
    /// Does nothing if the timestamp is already strictly inside the window. Otherwise it pages a
    /// whole step at a time until the timestamp is in view or the window reaches the data bounds.
    /// </summary>
    public void ChartGotoTimestamp(DateTime timestamp)
    {
        if (ChartStartTimestamp < timestamp && timestamp < ChartEndTimestamp)
            return;

        if (timestamp < ChartStartTimestamp)
        {
            while (timestamp < ChartStartTimestamp && ChartTimespanPrevExecutable)
            {
                ChartTimespanPrevExecute();
            }

            return;
        }

        // A timestamp equal to ChartStartTimestamp falls through both branches and leaves the
        // window unchanged. One equal to ChartEndTimestamp pages forward, matching the exclusive
        // end used by ChartData.
        if (timestamp >= ChartEndTimestamp)
        {
            while (timestamp >= ChartEndTimestamp && ChartTimespanNextExecutable)
            {
                ChartTimespanNextExecute();
            }
        }
    }

    public void ChartTimespanPrevExecute()
    {
        // Shifts one day at a time, stopping at the data start, for one day less than the window
        // width. With a 7-day window a page moves 6 days, so consecutive pages share one day.
        for (int i = 0; i < _chartTimespanInDays - 1; i++)
        {
            if (!ChartTimespanPrevExecutable)
                break;

            ChartEndTimestamp -= _timespanOneDay;
            ChartStartTimestamp -= _timespanOneDay;
        }
    }

    public void ChartTimespanNextExecute()
    {
        // Mirrors ChartTimespanPrevExecute, stopping at the data end instead.
        for (int i = 0; i < _chartTimespanInDays - 1; i++)
        {
            if (!ChartTimespanNextExecutable)
                break;

            ChartEndTimestamp += _timespanOneDay;
            ChartStartTimestamp += _timespanOneDay;
        }
    }

    public void ChartTimespanZoomOutExecute()
    {
        if (!ChartTimespanZoomOutExecutable)
            return;

        // Zooming out from 3 goes to 5 and then 7, and ExpandTimespan adds days to reach the new
        // width.
        _chartTimespanInDays += ZoomStepTimespanInDays;

        ExpandTimespan();
    }

    public void ChartTimespanZoomInExecute()
    {
        if (!ChartTimespanZoomInExecutable)
            return;

        // Zooming in from 7 goes to 5 and then 3, and ShrinkTimespan removes days to reach the new
        // width.
        _chartTimespanInDays -= ZoomStepTimespanInDays;

        ShrinkTimespan();
    }


    private TimeSpan ChartTimeSpan => ChartEndTimestamp - ChartStartTimestamp;


    private void ExpandTimespan()
    {
        // Adds one day per step, alternating end then start. Each side grows only while the data
        // is wider than the window and that side is still inside the data; otherwise the opposite
        // side grows. A 3-day window over a 4-day data timespan grows start, end, start, end to
        // reach 7 days.
        while (ChartTimeSpan < TimeSpan.FromDays(_chartTimespanInDays))
        {
            if (_itemsTimespan > ChartTimeSpan && ChartTimespanNextExecutable)
                ChartEndTimestamp += _timespanOneDay;
            else
                ChartStartTimestamp -= _timespanOneDay;

            if (ChartTimeSpan >= TimeSpan.FromDays(_chartTimespanInDays))
                break;

            if (_itemsTimespan > ChartTimeSpan && ChartTimespanPrevExecutable)
                ChartStartTimestamp -= _timespanOneDay;
            else
                ChartEndTimestamp += _timespanOneDay;
        }
    }

    private void ShrinkTimespan()
    {
        // Takes a day from the start, then one from the end, until the width fits. Going from 7 to
        // 5 days moves the start forward one day and the end back one day.
        while (ChartTimeSpan > TimeSpan.FromDays(_chartTimespanInDays))
        {
            ChartStartTimestamp += _timespanOneDay;

            if (ChartTimeSpan <= TimeSpan.FromDays(_chartTimespanInDays))
                break;

            ChartEndTimestamp -= _timespanOneDay;
        }
    }

    /// <summary>
    /// Drops the time of day. The result has DateTimeKind Unspecified, which DateTime comparisons
    /// ignore.
    /// </summary>
    private static DateTime GetStartOfTheDay(DateTime timeStamp) => new(timeStamp.Year, timeStamp.Month, timeStamp.Day, 0, 0, 0);
}
