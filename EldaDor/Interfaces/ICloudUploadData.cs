/*
 * The location fix and sensor type that go with each file passed to an ICloudService upload.
 */
using DataModel;

namespace EldaDor.Interfaces
{
    public interface ICloudUploadData
    {
        float LocationAccuracy { get; }
        double LocationAltitude { get; }
        double LocationLatitude { get; }
        double LocationLongitude { get; }
        SensorType SensorType { get; }
    }
}
