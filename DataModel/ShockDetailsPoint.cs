/*
 * Immutable sample of a shock curve: a time offset in milliseconds and its value.
 */
using DataModel.Enums;

namespace DataModel
{
  public class ShockDetailsPoint
  {
    public ShockDetailsPoint(double milliseconds, double value)
    {
      Milliseconds = milliseconds;
      Value = value;
    }

    public double Milliseconds { get; }
    public double Value { get; }
  }
}
