/*
 * Records one orientation reading as a time span plus its dominant axis, which
 * SensorOrientation.GetMain computes once, and maps that axis to an image resource path.
 */
using System;

namespace DataModel
{
  public class OrientationItem
  {
    public OrientationItem(DateTime timestampFrom, double x, double y, double z)
    {
      TimestampFrom = timestampFrom;
      // The span starts as a single instant; only TimestampTo can be set afterwards.
      TimestampTo = timestampFrom;
      MainOrientation = SensorOrientation.GetMain(x, y, z);
    }

    public DateTime TimestampFrom { get; }
    public DateTime TimestampTo { get; set; }
    public Orientation MainOrientation { get; }

    public string OrientationImage
    {
      get
      {
        string fileName = ImageFileName(MainOrientation);
        // An orientation without a file name, such as an undefined enum value, yields an empty
        // string rather than a bare folder path.
        return string.IsNullOrEmpty(fileName) ? string.Empty : "../Resources/" + fileName;
      }
    }

    /// <summary>
    /// Orientation.Unknown has its own image; only values outside the listed cases give null.
    /// </summary>
    public static string ImageFileName(Orientation orientation)
    {
      string fileName;
      switch (orientation)
      {
        case Orientation.PositiveX:
          fileName = "ActivityPositiveX.png";
          break;
        case Orientation.NegativeX:
          fileName = "ActivityNegativeX.png";
          break;
        case Orientation.PositiveY:
          fileName = "ActivityPositiveY.png";
          break;
        case Orientation.NegativeY:
          fileName = "ActivityNegativeY.png";
          break;
        case Orientation.PositiveZ:
          fileName = "ActivityPositiveZ.png";
          break;
        case Orientation.NegativeZ:
          fileName = "ActivityNegativeZ.png";
          break;
        case Orientation.Unknown:
          fileName = "ActivityUnknown.png";
          break;
        default:
          fileName = null;
          break;
      }

      return fileName;
    }
  }
}
