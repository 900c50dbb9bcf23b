/*
 * Picks the axis with the largest absolute reading, together with its sign, as the main
 * orientation.
 */
using System;
using System.Linq;

namespace DataModel
{
  public static class SensorOrientation
  {
    public static Orientation GetMain(double x, double y, double z)
    {
      if (x.Equals(0.0) && y.Equals(0.0) && z.Equals(0.0))
        return Orientation.Unknown;

      double[] axes = { Math.Abs(x), Math.Abs(y), Math.Abs(z) };
      // IndexOf returns the first match, so ties favour X over Y over Z; e.g. (2, -2, 1) gives
      // PositiveX and (1, -3, 2) gives NegativeY.
      int index = axes.ToList().IndexOf(axes.Max());
      Orientation mainOrientation;
      switch (index)
      {
        case 0:
          mainOrientation = x >= 0.0 ? Orientation.PositiveX : Orientation.NegativeX;
          break;
        case 1:
          mainOrientation = y >= 0.0 ? Orientation.PositiveY : Orientation.NegativeY;
          break;
        case 2:
          mainOrientation = z >= 0.0 ? Orientation.PositiveZ : Orientation.NegativeZ;
          break;
        default:
          mainOrientation = Orientation.Unknown;
          break;
      }
      return mainOrientation;
    }
  }
}
