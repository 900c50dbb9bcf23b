/*
 * Maps between an absolute data rate, a Lifespan level and a day count. ToLifespan sorts a rate
 * into ranges, ToDatarate returns the upper bound of a level's range, and ToLifespanInDays gives a
 * fixed number of days per level. Because of those bounds, ToLifespan(ToDatarate(level)) gives
 * back the same level.
 */
using System;
using DataModel.Json;

namespace DataModel
{
  public static class LifespanExtension
  {
    public static Lifespan ToLifespan(this int datarate)
    {
      // The sign is dropped, so -300 and 300 both give ShortTerm; int.MinValue has no positive
      // counterpart and makes Math.Abs throw OverflowException.
      int absoluteDatarate = Math.Abs(datarate);
      Lifespan lifespan;
      switch (absoluteDatarate)
      {
        case int n when (n > 400 && n <= 1600):
          lifespan = Lifespan.VeryShortTerm;
          break;
        case int n when (n > 200 && n <= 400):
          lifespan = Lifespan.ShortTerm;
          break;
        case int n when (n > 100 && n <= 200):
          lifespan = Lifespan.ShortMidTerm;
          break;
        case int n when (n > 50 && n <= 100):
          lifespan = Lifespan.MidTerm;
          break;
        case int n when (n > 25 && n <= 50):
          lifespan = Lifespan.MidLongTerm;
          break;
        case int n when (n > 1 && n <= 25):
          lifespan = Lifespan.LongTerm;
          break;
        // Exactly 1 is its own level; 0 and anything above 1600 fall to the default and throw.
        case int n when (n == 1):
          lifespan = Lifespan.ShockDisabled;
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(datarate));
      }
      return lifespan;
    }

    /// <summary>
    /// Each level yields the top of its ToLifespan range, e.g. ShortTerm (201 to 400) gives 400.
    /// </summary>
    public static int ToDatarate(this Lifespan lifespan)
    {
      int datarate;
      switch (lifespan)
      {
        case Lifespan.VeryShortTerm:
          datarate = 1600;
          break;
        case Lifespan.ShortTerm:
          datarate = 400;
          break;
        case Lifespan.ShortMidTerm:
          datarate = 200;
          break;
        case Lifespan.MidTerm:
          datarate = 100;
          break;
        case Lifespan.MidLongTerm:
          datarate = 50;
          break;
        case Lifespan.LongTerm:
          datarate = 25;
          break;
        case Lifespan.ShockDisabled:
          datarate = 1;
          break;
        // An enum value outside the seven named levels throws instead of returning a rate.
        default:
          throw new ArgumentOutOfRangeException(nameof(lifespan));
      }

      return datarate;
    }
    public static int ToLifespanInDays(this Lifespan lifespan)
    {
      int lifespanInDays ;
      switch (lifespan)
      {
        case Lifespan.VeryShortTerm:
           lifespanInDays = 60;
          break;
        case Lifespan.ShortTerm:
           lifespanInDays =  180;
          break;
        case Lifespan.ShortMidTerm:
           lifespanInDays =  250;
          break;
        case Lifespan.MidTerm:
           lifespanInDays =  350;
          break;
        case Lifespan.MidLongTerm:
           lifespanInDays =  450;
          break;
        case Lifespan.LongTerm:
           lifespanInDays =  600;
          break;
        // ShockDisabled shares the 600 days of LongTerm.
        case Lifespan.ShockDisabled:
           lifespanInDays =  600;
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(lifespan));
      }

      return lifespanInDays;
    }
  }
}
