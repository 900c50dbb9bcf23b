/*
 * Enumerates the reasons a scan ends, including finding a sensor.
 */
namespace EldaDor.Services
{
    public enum ScanEndReason
    {
        Cancellation,
        Error,
        Timeout,
        SensorFound,
    }
}
