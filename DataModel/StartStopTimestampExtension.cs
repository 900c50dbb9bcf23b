/*
 * Chooses which start and stop timestamps to display: the logged value when it is set, otherwise
 * the forced value. Matching flags report when a forced value is shown, so it can be grayed out. A
 * null model gives the epoch and is never grayed out.
 */
namespace DataModel
{
  using System;
  using Extension;

  public static class StartStopTimestampExtension
  {
    public static DateTime GetDisplayedStartTimestamp(this IStartStopTimestamp dataModel)
    {
      if (dataModel == null)
      {
        return Globals.BelmetecDateTimeBase;
      }

      // Example: with an empty logged start and a forced start set, the forced start is displayed.
      return dataModel.StartTimestamp.IsEmpty() ? dataModel.ForcedStartTimestamp : dataModel.StartTimestamp;
    }

    public static DateTime GetDisplayedStopTimestamp(this IStartStopTimestamp dataModel)
    {
      if (dataModel == null)
      {
        return Globals.BelmetecDateTimeBase;
      }

      return dataModel.StopTimestamp.IsEmpty() ? dataModel.ForcedStopTimestamp : dataModel.StopTimestamp;
    }

    public static bool IsStartTimestampGrayedOut(this IStartStopTimestamp dataModel)
    {
      if (dataModel == null)
      {
        return false;
      }

      // True exactly when the display method above falls back to a forced timestamp that is not
      // empty.
      return dataModel.StartTimestamp.IsEmpty() && !dataModel.ForcedStartTimestamp.IsEmpty();
    }

    public static bool IsStopTimestampGrayedOut(this IStartStopTimestamp dataModel)
    {
      if (dataModel == null)
      {
        return false;
      }

      return dataModel.StopTimestamp.IsEmpty() && !dataModel.ForcedStopTimestamp.IsEmpty();
    }
  }
}
