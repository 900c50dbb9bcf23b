/*
 * Sorts a battery's used capacity into one of seven charge states and estimates how long the
 * battery has left at a given data rate. The constructor compares the used value against
 * thresholds spaced 150000 apart below the full value of 750000, so a higher used value means less
 * charge. The two lifespan methods share the private current calculation, which takes the rated
 * lifespan in days for a data rate from LifespanExtension.
 */
namespace DataModel
{
  public class BatteryCapacity
  {
    public const double Capacity100Percent = 750000D;
    public const double CapacityEmpty = 999999.9D;
    private const int SecondsPerHour = 3600;
    private const int HoursPerDay = 24;
    private const int DaysPerWeek = 7;

    /// <summary>
    /// A null used capacity leaves State at its default, Unknown. Example: 500000 is not above
    /// 675000 or 525000 but is above 375000, so the state is Remaining40Percent.
    /// </summary>
    public BatteryCapacity(double? usedCapacity)
    {
      if (!usedCapacity.HasValue)
      {
        return;
      }

      // This is the only inclusive comparison. Values from 675000 up to just below 999999.9 map to
      // Low, including those above the full value of 750000.
      if (usedCapacity >= CapacityEmpty)
      {
        this.State = States.Down;
      }
      else if (usedCapacity > Capacity90Percent)
      {
        this.State = States.Low;
      }
      else if (usedCapacity > Capacity70Percent)
      {
        this.State = States.Remaining20Percent;
      }
      else if (usedCapacity > Capacity50Percent)
      {
        this.State = States.Remaining40Percent;
      }
      else if (usedCapacity > Capacity30Percent)
      {
        this.State = States.Remaining60Percent;
      }
      else if (usedCapacity > Capacity10Percent)
      {
        this.State = States.Remaining80Percent;
      }
      else
      {
        this.State = States.Full;
      }
    }

    public enum States
    {
      Unknown = 0,
      Down = 1,
      Low = 2,
      Remaining20Percent = 3,
      Remaining40Percent = 4,
      Remaining60Percent = 5,
      Remaining80Percent = 6,
      Full = 7
    }

    public States State { get; }

    private static double Capacity90Percent { get; } = 675000D;

    private static double Capacity70Percent { get; } = 525000D;

    private static double Capacity50Percent { get; } = 375000D;

    private static double Capacity30Percent { get; } = 225000D;

    private static double Capacity10Percent { get; } = 75000D;

    internal static double PowerConsumptionPerDayInMilliAmpere(int datarate)
    {
      // The per-second current is scaled up by the seconds in a day and divided by 1000. Together
      // with the current calculation, the daily consumption reduces to 750000 divided by the
      // lifespan in days.
      return CurrentInMicroAmperesPerSecond(datarate) * 60 * 60 * HoursPerDay / 1000;
    }

    public static int RemainingBatteryLifespanInWeeks(int datarate, double usedCapacity)
    {
      if (usedCapacity > Capacity100Percent)
      {
        return 0;
      }

      // The day count is cast to int before the division by 7, so whole weeks come from whole days
      // and any part week is dropped.
      return (int)((Capacity100Percent - usedCapacity) / PowerConsumptionPerDayInMilliAmpere(datarate)) / DaysPerWeek;
    }

    public static int RemainingBatteryLifespanInDays(int datarate, double usedCapacity)
    {
      if (usedCapacity > Capacity100Percent)
      {
        return 0;
      }

      // Example: with a rated lifespan of 365 days, daily use is 750000 / 365, about 2054.8. A
      // used value of 375000 leaves 375000 / 2054.8, or 182.5, which truncates to 182 days, which
      // is 26 weeks.
      return (int)((Capacity100Percent - usedCapacity) / PowerConsumptionPerDayInMilliAmpere(datarate));
    }

    private static double CurrentInMicroAmperesPerSecond(int datarate)
    {
      // Spreads 750000000 over the rated lifespan in days and then over the 86400 seconds in a
      // day.
      return 750000000D / LifespanExtension.ToLifespan(datarate).ToLifespanInDays() / 60 / 60 / HoursPerDay;
    }
  }
}
