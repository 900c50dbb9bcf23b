namespace DataModel
{
  using System;
  using Glog;

  public static class ShockConverter
  {
    /// <summary>
    /// A stored value 0..255 is a signed byte of 1/128 of GlogShock.Scale g; with the limit the
    /// result is cut to ±16 g.
    /// </summary>
    public static double GetVisibleShockValue(double raw, bool limitShockValuesTo16)
    {
      double value = unchecked((sbyte)(byte)(int)Math.Round(raw)) * GlogShock.Scale / 128.0;
      return limitShockValuesTo16 ? Math.Max(-16.0, Math.Min(16.0, value)) : value;
    }
  }
}
