/*
 * Turns one logged shock event into display data: a curve of ShockDetailsPoint per axis, a
 * converted timestamp and EN60721 exceedance flags. The constructor first sets SamplingInterval
 * from the data rate, then builds the X, Y and Z curves with a local function that reads it. Last,
 * it derives the flags from the bits of PeakIndex when a classification is in use.
 */
using System.Collections.Generic;
using System.Linq;
using DataModel.Enums;
using DataModel.Extension;
using DataModel.Glog;
using DataModel.Json;

namespace DataModel
{
  internal static class GlogEventDetailHelper
  {
    /// <summary>
    /// With a zero flag the test is always true, since any value masked with zero equals zero.
    /// </summary>
    internal static bool IsFlagSet(this EN60721ResultFlags flags, EN60721ResultFlags flag) => (flags & flag) == flag;
  }

  public class ShockEventDetails
  {
    public ShockEventDetails(LogShockEventDetails shockEventDetails, bool limitShockValuesTo16, int shockDatarate, EN60721Class classification)
    {
      PeakIndex = shockEventDetails.peakIndex;
      Timestamp = shockEventDetails.timeStamp.GetBelmetecUtcTime();
      Value = shockEventDetails.value;
      // Must be set before the curves are built below, because the local function adds it to the
      // time of each point.
      SamplingInterval = shockDatarate.SamplingInterval();

      List<ShockDetailsPoint> GetShockDetailsPoints(IReadOnlyCollection<double> shockEventDetailValues)
      {
        var shockDetailsPoints = new List<ShockDetailsPoint>();
        double samplingTime = 0;
        // A null axis array yields an empty list rather than null.
        if (shockEventDetailValues != null)
        {
          // Select runs lazily inside foreach, so each point takes samplingTime after the previous
          // increment; with an interval of 0.5, three values get the times 0, 0.5 and 1.0.
          foreach (ShockDetailsPoint shockDetailsPoint in shockEventDetailValues.Select(value => new ShockDetailsPoint(samplingTime, ShockConverter.GetVisibleShockValue(value, limitShockValuesTo16))))
          {
            shockDetailsPoints.Add(shockDetailsPoint);
            samplingTime = samplingTime + SamplingInterval;
          }
        }

        return shockDetailsPoints;
      }

      ShockDetailsX = GetShockDetailsPoints(shockEventDetails.x);
      ShockDetailsY = GetShockDetailsPoints(shockEventDetails.y);
      ShockDetailsZ = GetShockDetailsPoints(shockEventDetails.z);

      EN60721Classification = classification;
      ShowEN60721Events = classification != EN60721Class.ClassificationNone;

      // PeakIndex is read as EN60721ResultFlags; with ClassificationNone all three axis flags stay
      // false whatever its bits are.
      EN60721ClassExceededXAxis = ShowEN60721Events && ((EN60721ResultFlags)PeakIndex).IsFlagSet(EN60721ResultFlags.ExceededXAxis);
      EN60721ClassExceededYAxis = ShowEN60721Events && ((EN60721ResultFlags)PeakIndex).IsFlagSet(EN60721ResultFlags.ExceededYAxis);
      EN60721ClassExceededZAxis = ShowEN60721Events && ((EN60721ResultFlags)PeakIndex).IsFlagSet(EN60721ResultFlags.ExceededZAxis);

      EN60721ClassExceeded = EN60721ClassExceededXAxis || EN60721ClassExceededYAxis || EN60721ClassExceededZAxis;
    }

    public bool ShowEN60721Events { get; }
    public EN60721Class EN60721Classification { get; }

    public bool EN60721ClassExceeded { get; }
    public bool EN60721ClassExceededXAxis { get; }
    public bool EN60721ClassExceededYAxis { get; }
    public bool EN60721ClassExceededZAxis { get; }

    public List<ShockDetailsPoint> ShockDetailsX { get; }
    public List<ShockDetailsPoint> ShockDetailsY { get; }
    public List<ShockDetailsPoint> ShockDetailsZ { get; }
    public int PeakIndex { get; }
    public System.DateTime Timestamp { get; }
    public double Value { get; }
    public double SamplingInterval { get; }

    public override string ToString()
    {
      string composition = $"Timestamp: {Timestamp}";
      if (ShowEN60721Events)
      {
        // Exceeded axes are marked with '#' and the others with a space, e.g. x[#] y[ ] z[ ].
        composition += $", EN60721.{EN60721Classification}: x[{(EN60721ClassExceededXAxis ? "#" : " ")}] y[{(EN60721ClassExceededYAxis ? "#" : " ")}] z[{(EN60721ClassExceededZAxis ? "#" : " ")}]";
      }

      composition += $", Value:{Value}, PeakIndex: {PeakIndex}";

      return composition;
    }
  }
}
