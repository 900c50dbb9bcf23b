/*
 * Holds a list of chart items with its y range and its first and last timestamps, all computed
 * once at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace EldaDor.Models;


public class ChartItemList
{
    public ChartItemList(List<ChartItem> chartItems)
    {
        Items = chartItems;

        // For a null or empty list the bounds keep their defaults of 0 and DateTime.MinValue. The
        // timestamps are taken by position, so they are the first and last items as ordered, not
        // the earliest and latest found by a search.
        if (Items != null && Items.Any())
        {
            MinY = Items.Min(item => item.y);
            MaxY = Items.Max(item => item.y);
            StartTimestamp = Items.First().Timestamp;
            EndTimestamp = Items.Last().Timestamp;
        }
    }

    public List<ChartItem> Items { get; }
    public DateTime StartTimestamp { get; }
    public DateTime EndTimestamp { get; }
    public double MinY { get; }
    public double MaxY { get; }
}
